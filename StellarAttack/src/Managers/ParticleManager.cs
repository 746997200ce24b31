/*
 * Holds every live explosion in three lists, one per kind, and moves instances between those lists
 * and their per-type pools. Each Spawn method plays a sound and takes an instance from the pool.
 * It then loads the sprite, sets the chain flag and owner, and adds the instance to its list.
 * Update advances every particle and sends invisible ones back through Recycle, and Draw and
 * DrawAdditive render the lists. InstaKill in BaseFloater and the BossWinScene update both call
 * SpawnEnemyExplosion.
 */
namespace StellarAttack.Managers
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using StellarAttack.Actors;
    using Reactor.Audio;

    public static class ParticleManager
    {
        /// <summary>
        /// This sets only the initial list capacity; the lists still grow past 500 if more are
        /// spawned.
        /// </summary>
        private static int MaxExplosionParticles = 500;

        public static List<EnemyExplosion> EnemyExplosions = new List<EnemyExplosion>(MaxExplosionParticles);
        public static List<Explosion> explosions = new List<Explosion>(MaxExplosionParticles);
        public static List<LightningExplosion> LightningExplosions = new List<LightningExplosion>(MaxExplosionParticles);

        public static void LoadContent()
        {
            // Preload particles
            for (int n = 0; n < 75; n++)
            {
                // Takes 75 of each of these two kinds out through Get and straight back through
                // Recycle before play; lightning explosions are not preloaded.
                BaseParticleT<EnemyExplosion>.Recycle(BaseParticleT<EnemyExplosion>.Get());
                BaseParticleT<Explosion>.Recycle(BaseParticleT<Explosion>.Get());
            }
        }

        public static void SpawnLightingExplosion(Vector3 Position, Player owner, bool bCauseChain, bool bCausePlayerDamage)
        {
            AudioManager.PlaySoundEffect("Sound/MediumExplode", .1f, 0, 0);
            

            LightningExplosion explosion = BaseParticleT<LightningExplosion>.Get();
            // LoadContent comes before Spawn because Spawn uses the sprite it creates; on a reused
            // instance the existing sprite is kept.
            explosion.LoadContent();
            explosion.bCausesChain = bCauseChain;
            explosion.Spawn(Position);
            explosion.owner = owner;

            LightningExplosions.Add(explosion);
        }

        public static void SpawnEnemyExplosion(Vector3 Position, Player owner, bool bCauseChain, bool bCausePlayerDamage)
        {
            AudioManager.PlaySoundEffect("Sound/MediumExplode", .1f, 0, 0);

            EnemyExplosion explosion = BaseParticleT<EnemyExplosion>.Get();
            explosion.LoadContent();
            explosion.bCausesChain = bCauseChain;
            explosion.Spawn(Position);
            explosion.owner = owner;

            EnemyExplosions.Add(explosion);
        }

        public static void SpawnExplosion(Vector3 Position, Player owner, bool bCauseChain)
        {
            AudioManager.PlaySoundEffect("Sound/QuickBoom", .1f, 0, 0);

            Explosion explosion = BaseParticleT<Explosion>.Get();
            explosion.LoadContent();
            explosion.bCausesChain = bCauseChain;
            explosion.Spawn(Position);
            explosion.owner = owner;
            // The explosion is tinted with the owner's colour, so owner must not be null here,
            // unlike in the other two spawn methods.
            explosion.SetDrawColor(owner.PlayerDrawColor);
            explosions.Add(explosion);
        }

        public static void Update(float dt)
        {
            // The loop runs backwards so RemoveAt does not shift unvisited items past the index.
            for (int n = explosions.Count - 1; n >= 0; n--)
            {
                explosions[n].Update(dt);
                if (!explosions[n].bIsVisible)
                {
                    BaseParticleT<Explosion>.Recycle(explosions[n]);
                    explosions.RemoveAt(n);
                }
            }

            for (int n = EnemyExplosions.Count - 1; n >= 0; n--)
            {
                EnemyExplosions[n].Update(dt);
                if (!EnemyExplosions[n].bIsVisible)
                {
                    BaseParticleT<EnemyExplosion>.Recycle(EnemyExplosions[n]);
                    EnemyExplosions.RemoveAt(n);
                }
            }

            for (int n = LightningExplosions.Count - 1; n >= 0; n--)
            {
                LightningExplosions[n].Update(dt);
                if (!LightningExplosions[n].bIsVisible)
                {
                    BaseParticleT<LightningExplosion>.Recycle(LightningExplosions[n]);
                    LightningExplosions.RemoveAt(n);
                }
            }
        }

        public static void Draw()
        {
            // Lightning explosions are drawn only in the additive pass.
            foreach (Explosion explosion in explosions)
            {
                explosion.Draw();
            }

            foreach (BaseParticle explosion in EnemyExplosions)
            {
                explosion.Draw();
            }
        }

        public static void DrawAdditive()
        {
            foreach (Explosion explosion in explosions)
            {
                explosion.DrawAdditive();
            }

            foreach (BaseParticle explosion in EnemyExplosions)
            {
                explosion.DrawAdditive();
            }

            foreach (BaseParticle explosion in LightningExplosions)
            {
                explosion.DrawAdditive();
            }
        }
    }
}
