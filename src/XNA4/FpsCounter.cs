/*
 * Measures frames per second from Update calls. Each call counts one frame and adds its elapsed
 * game time. Once more than one second has gathered, the rate is computed, Updated is raised and
 * the excess time carries over. Draw puts the latest rate in the window title.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XNA4
{
    public class FpsCounter : DrawableGameComponent
    {
        private float updateInterval = 1;
        private float timeSinceLastUpdate = 0;
        private float framecount = 0;
        private float fps = 0;
        public event EventHandler<EventArgs> Updated;

        public float FPS
        {
            get { return this.fps; }
        }

        public FpsCounter(Game game)
            : base(game)
        { this.Enabled = true; }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            framecount++;
            timeSinceLastUpdate += elapsed;

            if (timeSinceLastUpdate > updateInterval)
            {
                // For example, 61 updates over 1.02 seconds give about 59.8, and subtracting
                // afterwards carries 0.02 seconds into the next window.
                fps = framecount / timeSinceLastUpdate;
                framecount = 0;
                timeSinceLastUpdate -= updateInterval;

                if (this.Updated != null)
                    this.Updated(this, new EventArgs());
            }
        }

        public sealed override void Draw(GameTime gameTime)
        {
            base.Game.Window.Title = "FPS: " + fps.ToString();
        }
    }
}
