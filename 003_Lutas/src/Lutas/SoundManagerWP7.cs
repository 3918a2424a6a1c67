/*
 * Plays music through MediaPlayer and sound effects through SoundEffectInstances, loading each
 * asset into a dictionary keyed by its name. Music may start only when MediaPlayer.GameHasControl
 * reports that the game owns playback; otherwise PromptGameHasControl is raised. currentSong holds
 * the track the game wants. Update, polling once every PollDelay seconds, and the Activated
 * handler reconcile the player with it: they start or resume that track, or stop the player when
 * currentSong is null. A track the player refuses is dropped and PlaybackFailed is raised.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;

namespace Lutas
{
    public class SoundManagerWP7 : GameComponent, ISoundManager
    {
        public bool MusicEnabled { get; set; }
        public bool SFXEnabled { get; set; }

        private Dictionary<string, Song> dictSongs;
        private Dictionary<string, SoundEffect> dictSFX;
        private float gameHasControlTimer = 0;
        private const float PollDelay = 1;
        private bool gameHasControl;
        private Song currentSong;

        public event EventHandler<EventArgs> PromptGameHasControl;
        public event EventHandler<EventArgs> PlaybackFailed;

        public void AddSong(string file)
        {
            // Assigning through the indexer replaces an earlier song with the same name rather
            // than throwing.
            dictSongs[file] = Game.Content.Load<Song>(file);
        }

        public void AddSoundEffect(string file)
        {
            dictSFX[file] = Game.Content.Load<SoundEffect>(file);
        }

        private List<SoundEffectInstance> instances = new List<SoundEffectInstance>();
        public void PlaySound(string wave)
        {
            if (!SFXEnabled)
                return;

            // Caps held instances at 15: when 15 are already held, the oldest is stopped and
            // dropped before the new one is added. Instances that end on their own stay in the
            // list until they are evicted this way.
            if (instances.Count > 14)
            {
                instances[0].Stop();
                instances.RemoveAt(0);
            }

            // An unregistered name throws KeyNotFoundException from the dictionary.
            SoundEffectInstance instance = dictSFX[wave].CreateInstance();
            instance.Play();
            instances.Add(instance);
        }

        public bool IsMusicPlaying()
        {
            return IsGameMusicPlaying;
        }

        public void PlayMusic(string music)
        {
            if (!MusicEnabled)
                return;
            
            if (dictSongs[music] != null)
                Play(dictSongs[music]);
        }

        public void StopMusic()
        {
            Stop();
        }

        public SoundManagerWP7(Microsoft.Xna.Framework.Game game) : base(game)
        {
            gameHasControl = MediaPlayer.GameHasControl;
            game.Activated += game_Activated;
            dictSongs = new Dictionary<string, Song>();
            dictSFX = new Dictionary<string, SoundEffect>();
        }

        void game_Activated(object sender, EventArgs e)
        {
            gameHasControl = MediaPlayer.GameHasControl;

            if (gameHasControl && currentSong != null)
            {
                // Restarts the wanted track on return to the foreground without waiting for the
                // next poll. Unlike the poll, this plays a paused track from the start.
                if (MediaPlayer.State != MediaState.Playing)
                {
                    PlaySongSafe();
                }
            }
        }

        private void Play(Song song)
        {
            currentSong = song;

            // The song is stored even without control, so a later poll or reactivation starts it
            // once control returns.
            if (gameHasControl)
            {
                PlaySongSafe();
            }
            else
            {
                // Pass control to Non-XNA music player.
                if (PromptGameHasControl != null)
                    PromptGameHasControl(this, EventArgs.Empty);
            }
        }

        public void Stop()
        {
            // Clearing currentSong also keeps the next poll from restarting the track.
            currentSong = null;
            if (gameHasControl)
            {
                MediaPlayer.Stop();
            }
        }

        /// <summary>
        /// Refreshed only by the poll in Update, so it can lag real playback by up to PollDelay.
        /// </summary>
        public bool IsGameMusicPlaying { get; private set; }

        public override void Update(GameTime gameTime)
        {
            gameHasControlTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (gameHasControlTimer >= PollDelay)
            {
                gameHasControlTimer = 0;
                gameHasControl = MediaPlayer.GameHasControl;
                var state = MediaPlayer.State;
                var activeSong = MediaPlayer.Queue.ActiveSong;

                if (gameHasControl)
                {
                    if (currentSong != null)
                    {
                        if (state != MediaState.Playing)
                        {
                            // A paused track resumes where it stopped; any other state that is not
                            // Playing restarts it from the beginning.
                            if (state == MediaState.Paused)
                            {
                                ResumeSongSafe();
                            }
                            else
                            {

                                PlaySongSafe();
                            }
                        }
                    }
                    else
                    {
                        // When no song is wanted, anything still playing under the game's control
                        // is stopped.
                        if (state != MediaState.Stopped)
                        {
                            MediaPlayer.Stop();
                        }
                    }
                }

                IsGameMusicPlaying = state == MediaState.Playing && gameHasControl;
            }
        }

        private void PlaySongSafe()
        {
            if (currentSong == null) return;

            try
            {
                MediaPlayer.Play(currentSong);
            }
            catch (InvalidOperationException)
            {
                // XNA will not play the specific song. Most likely because we have another track playing.
                currentSong = null;
                // currentSong is already cleared at this point, so the poll will not retry the
                // track every second.
                if (PlaybackFailed != null)
                    PlaybackFailed(this, EventArgs.Empty);
            }
        }

        private void ResumeSongSafe()
        {
            try
            {
                MediaPlayer.Resume();
            }
            catch (InvalidOperationException)
            {
                // XNA will not play the specific song. Most likely because we have another track playing.
                currentSong = null;
                if (PlaybackFailed != null)
                    PlaybackFailed(this, EventArgs.Empty);
            }
        }
    }
}
