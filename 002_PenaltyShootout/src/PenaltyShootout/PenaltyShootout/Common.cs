using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace PenaltyShootout
{
    public enum Direction
    {
        Down, Left, Right, Up, None
    }

    public enum EnemyDirection
    {
        Up, Right, Down, Left, None
    }

    struct SLevelInfo
    {
        public short startX; // in units of Octile
        public short startY; // in units of Octile
        public short timeLimit; // in seconds
        public short numGems; // number of Gems needed to collect for exit to lock
        public short numEnemies;

        // All levels tiles has to be multiples of 2 in dimension
        // dimension values are in Tiles
        public short numTilesX;
        public short numTilesY;

        public bool isDarkLevel;
    }

    public enum TileType
    {
        Empty, 
        Dirt, 
        Wall, 
        Boulder, 
        Gem, 
        Key, 
        Door, 
        UnlockedDoor, 
        Exit, 
        DirtEdge, 
        ClearingDirt,

        Explosion = 20,
        // Player has to be the last type... Set to 30 just for redundancy...
        Player = 30
    }


    public struct ZOrder
    {
        public const int Background = 1;
        public const int Menu = 3;
        public const int Credits = 5;
        public const int ClearedPiece = 6;
        public const int Enemy = 10;
        public const int Player = 20;
        public const int LevelTiles = 30;
        public const int Particles = 50;
        public const int Explosion = 55;
        public const int CavernLight = 60;
        public const int HUD = 70;
        public const int Fireworks = 80;
        public const int PauseMenu = 100;
        public const int PulseButton = 200;
        public const int FPS = 1000;
        public const int Transition = 1000;
    }

}
