/*
 * Contract for registering songs and sound effects by file, playing them, and switching music and
 * effects on or off separately.
 */
namespace Lutas
{
    public interface ISoundManager
    {
        void AddSong(string file);
        void AddSoundEffect(string file);
        void PlaySound(string wave);
        bool IsMusicPlaying();
        void PlayMusic(string music);
        void StopMusic();

        bool MusicEnabled { get; set; }
        bool SFXEnabled { get; set; }
    }
}
