/*
 * A drawable game component that keeps a list of short-lived sprite particles. Each particle gets
 * a random lifetime when it is added. Every update ages each particle, moves it using its velocity
 * and acceleration, and bounces it at its floor value. Each draw fades a particle by the share of
 * its life it has left. Initialize must run before Draw, because it creates the sprite batch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PenaltyShootout
{
    public class Particles : DrawableGameComponent
    {
        private float minLife;
        private float maxLife;
        private SpriteBatch spriteBatch;
        private Texture2D tex;
        private Camera camera;

        /// <summary>
        /// Particles whose lifetime has run out are gathered here during the update loop and
        /// removed after it, so that the index-based loop over particles never changes the list
        /// while it walks it.
        /// </summary>
        List<Particle> particles = new List<Particle>();
        List<Particle> particlesToRemove = new List<Particle>();
        Random random = new Random();

        public Particles(Game game, Camera cam, Texture2D texParticle, float minLifeTime, float maxLifeTime)
            : base(game)
        {
            this.camera = cam;
            this.DrawOrder = ZOrder.Particles;
            tex = texParticle;
            minLife = minLifeTime;
            maxLife = maxLifeTime;
        }

        public override void Initialize()
        {
            particles.Clear();
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            base.Initialize();
        }

        public void AddParticle(Vector2 pos, Vector2 velocity, Vector2 acceleration, GameTime gameTime, float stopPos)
        {
            Particle particle = new Particle();
            particle.pos = pos;
            particle.velocity = velocity;
            particle.acceleration = acceleration;
            particle.stopPos = stopPos;
            // The lifetime is drawn evenly from the range min up to max. For example, with min 1,
            // max 3 and a random value of 0.5, the lifetime is 1 + 0.5 * 2 = 2 seconds.
            particle.startLifeTime = particle.lifeTime = minLife + (float)random.NextDouble() * (maxLife - minLife);
            particles.Add(particle);
        }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                Particle p = particles[i];
                float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                p.lifeTime -= elapsedTime; 
                if (p.lifeTime <= 0)
                {
                    particlesToRemove.Add(p);                   
                   
                }
                else
                {
                                  
                    p.velocity += p.acceleration * elapsedTime;
                     // Once a particle passes its floor Y, it is clamped to the floor and given an
                     // upward push of a quarter of its Y acceleration. With acceleration.Y = 400,
                     // velocity.Y becomes -100, whatever speed it hit with.
                     if (p.pos.Y > p.stopPos)
                    {
                        p.velocity.Y = -0.25f * p.acceleration.Y;
                        p.pos.Y = p.stopPos;
                    }
                    p.pos += p.velocity * elapsedTime;
                }
            }

            if (particlesToRemove.Count != 0)
            {
                foreach (Particle p in particlesToRemove)
                {
                    particles.Remove(p);
                }
                particlesToRemove.Clear();
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            
            foreach (Particle p in particles)
            {
                // Alpha is the fraction of life left, so it falls from 1 toward 0. A particle with
                // 0.5 of 2 seconds left is drawn at 0.25.
                float alpha = p.lifeTime / p.startLifeTime;                
                Vector2 pos = Vector2.Zero;
                pos.X = p.pos.X;
                pos.Y = p.pos.Y;
                spriteBatch.Draw(tex, pos, new Color(1f, 1f, 1f, alpha));
            }
            spriteBatch.End();
            
            base.Draw(gameTime);
        }

        /// <summary>
        /// Particle is a class rather than a struct, so changes made through the local p in Update
        /// stay on the stored particle.
        /// </summary>
        private class Particle
        {
            public Vector2 pos;
            public Vector2 velocity;
            public Vector2 acceleration;
            public float stopPos;
            public float lifeTime;
            public float startLifeTime;
        }
    }

}
