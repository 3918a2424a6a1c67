/*
 * Named integer layer values, rising from Background at 1 to PulseButton at 200, then FPS and
 * Transition at 1000. FPS and Transition share the same value, so they do not tell the two apart.
 */
namespace Lutas
{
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
