/*
 * A game component that keeps a fixed pool of particles, all created up front, and recycles them
 * instead of allocating new ones. AddParticle takes a particle from the free queue and does
 * nothing once all MaxParticles are in use. Update advances every active particle by the elapsed
 * seconds and gathers expired ones in a separate list. Only after that walk are they moved back to
 * the free queue, because the active list cannot change while ForEach iterates it. Draw renders
 * active particles relative to the camera, fading each by its remaining life.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Lutas
{
    public class Particles : DrawableGameComponent
    {
        public int MaxParticles { get; private set; }
        public bool RotationEnabled { get; set; }

        float minLife;
        float maxLife;

        List<Particle> activeParticles = new List<Particle>();
        Queue<Particle> freeParticles = new Queue<Particle>();
        List<Particle> deadParticles = new List<Particle>();

        SpriteBatch spriteBatch;
        Texture2D tex;
        ICamera2D camera;
        Random random = new Random();

        private class Particle
        {
            public Vector2 pos;
            public Vector2 velocity;
            public Vector2 acceleration;
            public float rotation;
            public float stopPos;
            public float lifeTime;
            public float startLifeTime;
            public float rotationVelocity;
            public bool alive;

            public bool Update(float time)
            {
                // Once the life runs out this returns false without moving the particle, which
                // tells the caller to recycle it.
                lifeTime -= time;
                if (lifeTime <= 0)
                {
                    lifeTime = 0;
                    return false;
                }

                velocity += acceleration * time;

                // stopPos is a floor the particle may not sink below, since larger Y is lower.
                // Crossing it snaps Y back and sets vertical velocity to a quarter of the
                // acceleration, pointing upward, whatever the incoming speed; e.g. acceleration.Y
                // 400 gives -100. The check runs before the move, so a particle can sit past the
                // floor for one step.
                if (pos.Y > stopPos)
                {
                    velocity.Y = -0.25f * acceleration.Y;
                    pos.Y = stopPos;
                }

                pos += velocity * time;
                return true;
            }

            public bool UpdateWithRotation(float time)
            {
                rotation += rotationVelocity * time * 5;
                return Update(time);
            }
        }

        public Particles(Game game, ICamera2D cam, Texture2D texParticle, float minLifeTime, float maxLifeTime, int maxParticles)
            : base(game)
        {
            camera = cam;
            tex = texParticle;
            MaxParticles = maxParticles;
            minLife = minLifeTime;
            maxLife = maxLifeTime;

            for (int i = 0; i != maxParticles; ++i)
            {
                freeParticles.Enqueue(new Particle());
            }
        }

        public override void Initialize()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            base.Initialize();
        }

        public void AddParticle(Vector2 pos, Vector2 velocity, Vector2 acceleration, GameTime gameTime, float stopPos)
        {
            if (freeParticles.Count > 0)
            {
                Particle p = freeParticles.Dequeue();

                p.pos = pos;
                p.velocity = velocity;
                p.acceleration = acceleration;
                p.stopPos = stopPos;
                // Lifetime is uniform in [minLife, maxLife) and is kept in startLifeTime so Draw
                // can fade by the fraction left.
                p.lifeTime = p.startLifeTime = minLife + (float)random.NextDouble() * (maxLife - minLife);
                // Spin speed is uniform in [-π/4, π/4) radians per second, before the factor of 5
                // applied in UpdateWithRotation.
                p.rotationVelocity = ((float)random.NextDouble()) * MathHelper.PiOver2 - MathHelper.PiOver4;
                p.alive = true;

                activeParticles.Add(p);
            }
        }

        public override void Update(GameTime gameTime)
        {
            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (RotationEnabled)
            {
                activeParticles.ForEach(p =>
                {
                    if (!p.UpdateWithRotation(time))
                        deadParticles.Add(p);
                });
            }
            else
            {
                activeParticles.ForEach(p =>
                {
                    if (!p.Update(time))
                        deadParticles.Add(p);
                });
            }
        
            foreach (var p in deadParticles)
            {
                activeParticles.Remove(p);
                freeParticles.Enqueue(p);
            }
            deadParticles.Clear();
            
            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            activeParticles.Clear();
            freeParticles.Clear();
            spriteBatch.Dispose();
            base.Dispose(disposing);
        }

        public override void Draw(GameTime gameTime)
        {
            int camX = camera.GetX();
            int camY = camera.GetY();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            Vector2 offsetLoc = Vector2.Zero;
            activeParticles.ForEach(p =>
            {
                // Alpha falls linearly from 1 at spawn to 0 at expiry. With the non-premultiplied
                // blend state it fades the white-tinted texture.
                float timeOn = p.lifeTime / p.startLifeTime;
                offsetLoc.X = p.pos.X - camX;
                offsetLoc.Y = p.pos.Y - camY;

                // The origin is Vector2.Zero, so sprites rotate about the texture's top-left
                // corner.
                spriteBatch.Draw(tex, offsetLoc, null, new Color(1f, 1f, 1f, timeOn),
                    p.rotation, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
            });

            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
