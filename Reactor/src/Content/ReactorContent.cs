/*
 * Loads game assets through one shared content manager and caches each one by asset name, with a
 * separate cache for each asset type. A repeat request returns the stored object without loading
 * it again. Initialize must run first, because it stores the content manager that every load
 * method calls and clears the profiler's content log. Each first load of a name is logged with the
 * profiler, so the log lists each asset once per type.
 */
#region Using Statements
using System.Collections.Generic;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using Reactor.Managers;

#endregion

namespace Reactor.Content
{
    /// <summary>
    /// This class is used for content loading. Each asset is loaded
    /// once and cached by its asset name.
    /// </summary>
    public static class ReactorContent
    {
        // This is where we actually load the content
        private static ContentManager contentManager;

        // Loaded assets by asset name
        private static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
        /// <summary>
        /// Because each asset type has its own dictionary, one name can be cached in several of
        /// them at once, each holding a different loaded type.
        /// </summary>
        private static Dictionary<string, SoundEffect> soundEffects = new Dictionary<string, SoundEffect>();
        private static Dictionary<string, Song> songs = new Dictionary<string, Song>();
        private static Dictionary<string, SpriteFont> fonts = new Dictionary<string, SpriteFont>();
        private static Dictionary<string, Model> models = new Dictionary<string, Model>();
        private static Dictionary<string, Effect> effects = new Dictionary<string, Effect>();

        /// <summary>
        /// Calling this again swaps the manager but leaves the caches alone, so assets loaded
        /// earlier stay cached and are still returned.
        /// </summary>
        public static void Initialize( ContentManager content )
        {
            contentManager = content;
            // clears content load log dictionary
            Profiler.ClearContentLog();
        }

        /// <summary>
        /// If Initialize has not run, contentManager is null and the first load of a name that is
        /// not cached throws.
        /// </summary>
        public static Texture2D LoadTexture( string asset )
        {
            if ( !textures.ContainsKey( asset ) )
            {
                // The load runs before Add, so a failed load caches nothing and the next call for
                // that name tries again.
                textures.Add( asset, contentManager.Load<Texture2D>( asset ) );

                // Logging happens only when the name is not yet cached, so later requests for the
                // same name add nothing to the log.
                Profiler.LogContentLoad( asset );
            }

            // Both first and repeat requests read from the dictionary, so every caller shares one
            // instance per name.
            return textures[ asset ];
        }

        public static SoundEffect LoadSoundEffect( string asset )
        {
            if ( !soundEffects.ContainsKey( asset ) )
            {
                soundEffects.Add( asset, contentManager.Load<SoundEffect>( asset ) );

                Profiler.LogContentLoad( asset );
            }

            return soundEffects[ asset ];
        }

        public static Song LoadSong( string asset )
        {
            if ( !songs.ContainsKey( asset ) )
            {
                songs.Add( asset, contentManager.Load<Song>( asset ) );

                Profiler.LogContentLoad( asset );
            }

            return songs[ asset ];
        }

        public static SpriteFont LoadFont( string asset )
        {
            if ( !fonts.ContainsKey( asset ) )
            {
                fonts.Add( asset, contentManager.Load<SpriteFont>( asset ) );

                Profiler.LogContentLoad( asset );
            }

            return fonts[ asset ];
        }

        public static Model LoadModel( string asset )
        {
            if ( !models.ContainsKey( asset ) )
            {
                models.Add( asset, contentManager.Load<Model>( asset ) );

                Profiler.LogContentLoad( asset );
            }

            return models[ asset ];
        }

        /// <summary>
        /// This follows the same steps as the other loaders: check the cache, load and log on a
        /// miss, then return the cached effect.
        /// </summary>
        public static Effect LoadEffect( string asset )
        {
            if ( !effects.ContainsKey( asset ) )
            {
                effects.Add( asset, contentManager.Load<Effect>( asset ) );

                Profiler.LogContentLoad( asset );
            }

            return effects[ asset ];
        }
    }
}
