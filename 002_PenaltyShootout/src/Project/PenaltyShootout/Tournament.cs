/*
 * Defines a team, with its name, flag texture, controller index and player-control setting. Also
 * defines a single match that pairs two teams under randomly chosen, different flags loaded from
 * the Flags content folder.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Tournament
{
    public class Team
    {
        public string Name;
        public Texture2D FlagTexture;
        public int AssignedController = -1;
        public bool PlayerControlled = true;

        public Team(string name, Texture2D flagTexture)
        {
            Name = name;
            FlagTexture = flagTexture;
        }
    }

    public class Match
    {
        static readonly string[] Flags = { "England", "France", "Germany", "Spain" };
        /// <summary>
        /// One Random shared by all matches, so matches made in quick succession draw from a single
        /// sequence.
        /// </summary>
        static Random rnd = new Random();

        public Team Home;
        public Team Away;
        public bool Tournament;

        /// <summary>
        /// A single match (not a tournament): each side gets a different flag.
        /// </summary>
        public Match(ContentManager content, string homeName, string awayName)
        {
            int homeFlag = rnd.Next(Flags.Length);
            // Adding 1 to 3 to homeFlag modulo 4 can never land back on it: homeFlag 2 gives 3, 0
            // or 1.
            int awayFlag = (homeFlag + 1 + rnd.Next(Flags.Length - 1)) % Flags.Length;

            Home = new Team(homeName, content.Load<Texture2D>(@"Flags\" + Flags[homeFlag]));
            Away = new Team(awayName, content.Load<Texture2D>(@"Flags\" + Flags[awayFlag]));
        }
    }
}
