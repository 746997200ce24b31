/*
 * Caches sound effects, songs and looping sound instances by asset name in static dictionaries,
 * and loads each asset through ReactorContent the first time a play call asks for it. One-shot
 * effects play straight from the cached SoundEffect. Each looping asset gets a single
 * SoundEffectInstance, which is reused by the play, pause, stop and volume calls. Songs go through
 * MediaPlayer one at a time. The engine's disable flags for sound effects or music make the
 * matching play calls return early, and OnClose stops the media player and nulls the cached effect
 * and song entries at shutdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;


using Reactor.Managers;
using Reactor.Content;


namespace Reactor.Audio
{
    public static class AudioManager
    {
        // Private
        static Dictionary<string, SoundEffect> soundEffects = new Dictionary<string, SoundEffect>();
        static Dictionary<string, Song> songs = new Dictionary<string, Song>();
        /// <summary>
        /// Holds at most one instance per asset name. PlayLoopingSound adds entries and nothing
        /// here removes them, so a stopped loop can still be started again by SetLoopingSoundVolume
        /// or PlayLoopingSound.
        /// </summary>
        static Dictionary<string, SoundEffectInstance> loopingEffects = new Dictionary<string, SoundEffectInstance>();

        
        #region OnClose
        /// <summary>
        /// The keys are copied with ToList before each loop because writing through the indexer
        /// while enumerating the live Keys collection can invalidate the enumerator. The entries
        /// stay in the dictionaries with null values. Looping instances are not touched here.
        /// </summary>
        public static void OnClose()
        {
            try
            {
                MediaPlayer.Stop();

                foreach (string key in soundEffects.Keys.ToList())
                {
                    soundEffects[key] = null;
                }

                foreach (string key in songs.Keys.ToList())
                {
                    songs[key] = null;
                }

            }
            catch (Exception)
            {
                // Ignore when audio not available
            }
        }

        #endregion

        #region Loader
        public static void LoadSoundEffect(string asset)
        {
            // Replaces any entry already cached under this name with whatever ReactorContent
            // returns.
            soundEffects[asset] = ReactorContent.LoadSoundEffect(asset);
        }

        public static void LoadSong(string asset)
        {
            songs[asset] = ReactorContent.LoadSong(asset);
        }
        #endregion

        #region Effects
        public static void PlaySoundEffect(string asset)
        {
            PlaySoundEffect(asset, 1.0f, 0.0f, 0.0f);
        }

        public static void PlaySoundEffect(string asset, float volume)
        {
            PlaySoundEffect(asset, volume, 0.0f, 0.0f);
        }

        public static void PlaySoundEffect(string asset, float volume, float pitch)
        {
            PlaySoundEffect(asset, volume, pitch, 0.0f);
        }

        /// <summary>
        /// Volume, pitch and pan go straight to SoundEffect.Play. The shorter overloads fill in
        /// full volume, no pitch shift and centred pan.
        /// </summary>
        public static void PlaySoundEffect(string asset, float volume, float pitch, float pan)
        {
            if (SettingsManager.EngineSettings.bDisableSFX) return;

            // Load new sound if not in dictionary
            if (!soundEffects.ContainsKey(asset))
            {
                LoadSoundEffect(asset);
            }

            soundEffects[asset].Play(volume, pitch, pan);
        }

        /// <summary>
        /// This also restarts a loop: one stopped by StopLoopingSound is played again here. A
        /// paused loop stays paused and only its volume changes.
        /// </summary>
        public static void SetLoopingSoundVolume(string asset, float volume)
        {
            if (SettingsManager.EngineSettings.bDisableSFX) return;
            
            // Ignore calls to stopped effect
            if (!loopingEffects.ContainsKey(asset)) return;

            // Restart stopped sounds
            if (loopingEffects[asset].State == SoundState.Stopped) loopingEffects[asset].Play();
            loopingEffects[asset].Volume = volume;
        }

        public static void PlayLoopingSound(string asset, float volume)
        {
            PlayLoopingSound(asset, volume, 0.0f, 0.0f);
        }

        /// <summary>
        /// Reuses the instance made on the first call, so repeated calls update volume, pan and
        /// pitch in place rather than layering extra copies. A paused loop resumes where it
        /// stopped; in any other state Play is called.
        /// </summary>
        public static void PlayLoopingSound(string asset, float volume, float pitch, float pan)
        {
            if (SettingsManager.EngineSettings.bDisableSFX) return;

            // Load new sound if not in dictionary
            if (!soundEffects.ContainsKey(asset))
            {
                LoadSoundEffect(asset);
            }

            SoundEffectInstance effect;

            if (!loopingEffects.ContainsKey(asset))
            {
                effect = soundEffects[asset].CreateInstance();
                // IsLooped is set before the instance is first played, because XNA does not allow
                // changing it once the instance has started.
                effect.IsLooped = true;

                loopingEffects.Add(asset, effect);
            }
            else
            {
                effect = loopingEffects[asset];
            }

            loopingEffects[asset].Volume = volume;
            loopingEffects[asset].Pan = pan;
            loopingEffects[asset].Pitch = pitch;

            // resume paused sounds
            if (loopingEffects[asset].State == SoundState.Paused)
            {
                loopingEffects[asset].Resume();
            }
            else
            {
                loopingEffects[asset].Play();
            }
        }

        /// <summary>
        /// Only a playing loop is stopped; a paused one is left paused. The instance stays in the
        /// dictionary for later restarts.
        /// </summary>
        public static void StopLoopingSound(string asset)
        {
            // Ignore calls to stopped effect
            if (!loopingEffects.ContainsKey(asset)) return;

            if (loopingEffects[asset].State == SoundState.Playing)
            {
                loopingEffects[asset].Stop();
            }
        }

        /// <summary>
        /// A paused loop continues from the same point on the next PlayLoopingSound call.
        /// </summary>
        public static void PauseLoopingSound(string asset)
        {
            // Ignore calls to stopped effect
            if (!loopingEffects.ContainsKey(asset)) return;

            if (loopingEffects[asset].State == SoundState.Playing)
            {
                loopingEffects[asset].Pause();
            }
        }
        #endregion

        #region MediaPlayer

        /// <summary>
        /// MediaPlayer.Play switches to this song and replaces any song that is already playing.
        /// </summary>
        public static void PlaySong(string asset)
        {
            // Don't play player if media is diabled
            if (SettingsManager.EngineSettings.bDisableMusic) return;

            // Load new sound if not in dictionary
            if (!songs.ContainsKey(asset))
            {
                LoadSong(asset);
            }

            MediaPlayer.Play(songs[asset]);
        }

        /// <summary>
        /// Returns false while a song is paused as well as when it is stopped.
        /// </summary>
        public static bool IsSongPlaying()
        {
            return (MediaPlayer.State == MediaState.Playing);
        }

        public static void StopSong()
        {
            MediaPlayer.Stop();
        }
        #endregion

    }
}
