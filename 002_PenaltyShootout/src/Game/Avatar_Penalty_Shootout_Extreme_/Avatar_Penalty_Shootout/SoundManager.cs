/*
 * Plays named sound cues from one shared audio engine, which has an in-game pair and a music pair
 * of wave and sound banks loaded when the static instance is created. PlaySound keeps the latest
 * cue for each name so that StopSound can stop it. Menu music comes from the in-game bank and
 * level music from the music bank, and PlayLevelMusic switches from one to the other. Update pumps
 * the engine and has to be called regularly.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;


namespace PenaltyShootout
{
    public class SoundManager
    {
        /// <summary>
        /// Built by the static initialiser, so the audio content loads the first time the class is
        /// used.
        /// </summary>
        public static SoundManager instance = new SoundManager();

        AudioEngine audio;
        WaveBank wavInGame;
        WaveBank wavMusic;
        SoundBank sndInGame;
        SoundBank sndMusic;

        Cue menuMusic;
        Cue curMusic;
        /// <summary>
        /// Latest cue per name; playing the same name again replaces the entry, so StopSound
        /// reaches only the newest.
        /// </summary>
        Dictionary<string, Cue> playedCues = new Dictionary<string, Cue>();

        /// <summary>
        /// Checked only by PlaySound; the music methods ignore it.
        /// </summary>
        bool enabled;
      

        public static SoundManager Get()
        {
            return instance;
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;

            }
        }

        private SoundManager()
        {
            Enabled = true;

            audio = new AudioEngine(@"Content\PenaltyShootout.xgs");
            wavInGame = new WaveBank(audio, @"Content\sfx.xwb");
            sndInGame = new SoundBank(audio, @"Content\sounds.xsb");
            wavMusic = new WaveBank(audio, @"Content\music.xwb");
            sndMusic = new SoundBank(audio, @"Content\music.xsb");
        }

        ~SoundManager()
        {
        }

        public void PlaySound(string wave)
        {
            if (enabled)
            {
                // GetCue hands out a new cue on each call, so plays of one sound can overlap.
                Cue cue = sndInGame.GetCue(wave);
                cue.Play();
                playedCues[wave] = cue;
            }
        }
        public void StopSound(string wave)
        {
            Cue cue;
            if (playedCues.TryGetValue(wave, out cue))
            {
                cue.Stop(AudioStopOptions.AsAuthored);
            }
        }


        public bool IsMusicPlaying()
        {
            return (menuMusic != null && menuMusic.IsPlaying);
        }

        /// <summary>
        /// The menu cue is created once and started only when it is not already playing; StopMusic
        /// clears it, so the next call fetches a new one.
        /// </summary>
        public void PlayMenuMusic()
        {
            if (menuMusic == null)
            {
                menuMusic = sndInGame.GetCue("music");
            }

            if (!menuMusic.IsPlaying)
            {
                menuMusic.Play();
            }
        }


        /// <summary>
        /// Menu music stops either way, but level music starts only when the saved setting allows
        /// it.
        /// </summary>
        public void PlayLevelMusic()
        {
            if (menuMusic != null && menuMusic.IsPlaying)
            {
                menuMusic.Stop(AudioStopOptions.AsAuthored);
            }

            if (SaveData.data.musicOn)
            {
                curMusic = sndMusic.GetCue("LevelMusic");
                curMusic.Play();
            }
        }

        /// <summary>
        /// Acts only while the in-game bank is in use: level music stops as authored, menu music
        /// stops at once, and both references are cleared.
        /// </summary>
        public void StopMusic()
        {
            if (sndInGame.IsInUse)
            {
                if (curMusic != null)
                {
                    curMusic.Stop(AudioStopOptions.AsAuthored);
                    curMusic = null;
                }

                if (menuMusic != null)
                {
                    menuMusic.Stop(AudioStopOptions.Immediate);
                    menuMusic = null;
                }
            }
        }

        public void Update()
        {
            audio.Update();
        }
    }
}
