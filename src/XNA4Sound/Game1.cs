#region Using statements
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace XNA4Sound
{
    /// <summary>
    /// Moves and turns one model from input and drives sound playback; the camera stays at
    /// cameraPosition looking at the origin.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont font;

        static XNA4.InputHandler inputs;
        static XNA4.FpsCounter fpsCounter;
        static XNA4.SoundNodeHandler soundHandler; //사운드 핸들러

        Model myModel;
        float aspectRatio;

        Vector3 modelPosition = Vector3.Zero; // position of the oblect(model)

        float modelRotation = 0; // angle of rotation
        float modelRotationPitch = 0; // angle of rotation for pitch
        Vector3 modelVelocity = Vector3.Zero; // force direction and strength

        // When the model is closer to the screen(camera), its size becomes larger.
        Vector3 cameraPosition = new Vector3(0f, 50f, 5000f); // position of the camera

        List<XNA4.SoundNode<SoundEffect>> sounds = new List<XNA4.SoundNode<SoundEffect>>(); // a list of sounds
        List<XNA4.SoundNode<Song>> songs = new List<XNA4.SoundNode<Song>>(); // a list of songs

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            inputs = new XNA4.InputHandler(this);
            Components.Add(inputs);

            fpsCounter = new XNA4.FpsCounter(this);
            Components.Add(fpsCounter);

            //사운드핸들러 객체생성 - 백그라운? 뮤직 루프 플레이
            soundHandler = new XNA4.SoundNodeHandler(this);
            Components.Add(soundHandler);

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // load a font for strings
            font = Content.Load<SpriteFont>("Arial");

            myModel = Content.Load<Model>(@"Model\p1_wedge");

            sounds.Add(new XNA4.SoundNode<SoundEffect>(this, @"Sound\engine_2", 1));
            sounds.Add(new XNA4.SoundNode<SoundEffect>(this, @"Sound\hyperspace_activate", 3));
            songs.Add(new XNA4.SoundNode<Song>(this, @"Sound\Love is", 1));
            songs.Add(new XNA4.SoundNode<Song>(this, @"Sound\회상", 2));
            // Starts MediaPlayer directly; SoundNodeHandler moves through its own list only after
            // MediaPlayer reports Stopped, so this song plays to its end first.
            songs[0].Play(false, 0.2f); // the first index means MP3. 배경음 노래 .mp3

            soundHandler.Add(@"Sound\아빠와 슈만(대사와 연주)", 1);
            soundHandler.Add(@"Sound\Love is", 2);
            soundHandler.Add(@"Sound\회상", 3);
            // Names ending in .wav go to the handler's sound-effect list with the extension
            // stripped; ids 4 to 6 are what its Play looks up.
            soundHandler.Add(@"Sound\engine_2.wav", 4);
            soundHandler.Add(@"Sound\kaboom.wav", 5);
            soundHandler.Add(@"Sound\hyperspace_activate.wav", 6);

            // assign aspect aspect ratio
            aspectRatio = (float)graphics.GraphicsDevice.Viewport.Width / graphics.GraphicsDevice.Viewport.Height;
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // Back held exits here on every frame, besides the edge-triggered check in
            // UpdateInput.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                Exit();

            // Runs before base.Update, which is where the components, InputHandler included,
            // update; so the states read here were captured during the previous frame.
            UpdateInput();

            // Update the position of the oblect (model)
            modelPosition += modelVelocity;

            // Gradually reduce the velocity of the oblect, just add some friction here. 0.95 = 95%
            modelVelocity *= 0.95f;

            base.Update(gameTime);
        }

        protected void UpdateInput()
        {
            float amt = 50f;
            float step = 0.1f;
            
            if (inputs.PauseGame)
            {
                Exit();
            }

            // The else-if chain handles at most one of these keys per frame, in this order.
            if (inputs.IsKeyPressed(Keys.Up))
            {
                soundHandler.VolumeUp(0.1f);
                modelPosition += Vector3.Up * amt;
                Trace.WriteLine("modelPosition=" + modelPosition);
            }
            else if (inputs.IsKeyPressed(Keys.Down))
            {
                soundHandler.VolumeDown(0.1f);
                modelPosition += Vector3.Down * amt;
                Trace.WriteLine("modelPosition=" + modelPosition);
            }
            else if (inputs.IsKeyPressed(Keys.Right))
            {
                soundHandler.Play(4);
                modelPosition += Vector3.Right * amt;
                Trace.WriteLine("modelPosition=" + modelPosition);
            }
            else if (inputs.IsKeyPressed(Keys.Left))
            {
                soundHandler.Play(5);
                modelPosition += Vector3.Left * amt;
                Trace.WriteLine("modelPosition=" + modelPosition);
            }
            else if (inputs.IsKeyPressed(Keys.Space))
            {
                // Restarts the first song at volume 0.5 through MediaPlayer, replacing whatever
                // the handler's list was playing.
                songs[0].Play(false, 0.5f);

                // Reset the position when the space key is pressed
                modelPosition = Vector3.Zero;
                modelVelocity = Vector3.Zero;
                modelRotation = 0f;
                modelRotationPitch = 0f;
            }

            // Allow the user to spin the object
            if (inputs.IsKeyDown(Keys.A))
            {
                // Held keys turn 0.1 radian per frame; while A, D, W or S is down, the L, P and O
                // branches below are not checked.
                modelRotation += step;
            }
            else if (inputs.IsKeyDown(Keys.D))
            {
                modelRotation -= step;
            }
            //step Y axis
            else if (inputs.IsKeyDown(Keys.W))
            {
                modelRotationPitch += step;
            }
            else if (inputs.IsKeyDown(Keys.S))
            {
                modelRotationPitch -= step;
            }
            else if (inputs.IsKeyPressed(Keys.L)) // play the first index of a sound
            {
                sounds[0].Play(false, 0.5f);
            }
            else if (inputs.IsKeyPressed(Keys.P)) // play the second index of a sound
            {
                // Each press starts another looping instance; O stops only the one started last.
                sounds[1].Play(true, 0.3f);
            }
            else if (inputs.IsKeyPressed(Keys.O)) // stop the second index of a sound
            {
                sounds[1].Stop();
            }

            // support a mouse movement
            modelRotation -= inputs.MouseMoved.X * step;
            // MouseMoved is previous minus current, so moving 10 pixels right adds 1 radian of yaw
            // (10 × 0.1).
            modelRotationPitch -= inputs.MouseMoved.Y * step;

            // Process movement.
            GamePadState gamePadState = inputs.CurrentGamePadState;
            if (gamePadState.IsConnected)
            {
                modelRotation -= gamePadState.ThumbSticks.Left.X * step;

                Vector3 thrust = Vector3.Zero;
                // Unit vector (-sin r, 0, -cos r): at rotation 0 it points along -Z, away from the
                // camera at z = 5000.
                thrust.X = -(float)Math.Sin(modelRotation);
                thrust.Z = -(float)Math.Cos(modelRotation);
                // The right trigger (0 to 1) sets how much thrust is added this frame and, below,
                // the vibration strength.
                thrust *= gamePadState.Triggers.Right;

                modelVelocity += thrust;

                GamePad.SetVibration(PlayerIndex.One,
                    gamePadState.Triggers.Right,
                    gamePadState.Triggers.Right);

                if (gamePadState.Buttons.A == ButtonState.Pressed)
                {
                    // Reset the position when the A button is pressed
                    modelPosition = Vector3.Zero;
                    modelVelocity = Vector3.Zero;
                    // Unlike Space, the A button leaves pitch unchanged.
                    modelRotation = 0f;
                }
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.CornflowerBlue);

            // Copy any parent transforms.
            Matrix[] transforms = new Matrix[myModel.Bones.Count];
            myModel.CopyAbsoluteBoneTransformsTo(transforms);

            // Draw the model. A model can have multiple meshes, so loop.
            foreach (ModelMesh mesh in myModel.Meshes)
            {
                // This is where the mesh orientation is set, as well 
                // as our camera and projection.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    // XNA multiplies row vectors left to right: the bone transform first, then yaw
                    // about Y, then pitch about the world X axis, then the move to modelPosition.
                    effect.World = transforms[mesh.ParentBone.Index] *
                        Matrix.CreateRotationY(modelRotation) *
                        Matrix.CreateRotationX(modelRotationPitch) *
                        Matrix.CreateTranslation(modelPosition);
                    effect.View = Matrix.CreateLookAt(cameraPosition, Vector3.Zero,
                        Vector3.Up);
                    // Depth range 1 to 10000; with the camera 5000 units from the origin, anything
                    // more than 10000 units in front of it is clipped.
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                        MathHelper.ToRadians(45.0f), aspectRatio,
                        1.0f, 10000.0f);
                }
                // Draw the mesh, using the effects set above.
                mesh.Draw();
            }

            base.Draw(gameTime);
        }
    }
}
