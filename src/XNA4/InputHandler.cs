/*
 * Polls player one's gamepad, the keyboard and the mouse once per Update, moving each current
 * state into its previous field first so callers can compare two successive frames. IsKeyPressed
 * and PauseGame report only the frame a key or button goes down, and IsKeyDown reports every frame
 * it is held. MouseMoved holds the cursor offset between the two mouse reads, and all queries
 * reflect the most recent Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XNA4
{
    public class InputHandler : GameComponent
    {
        public GamePadState CurrentGamePadState;
        public GamePadState PrevGamePadState;

        public KeyboardState CurrentKeyboardState;
        public KeyboardState PrevKeyboardState;

        public MouseState CurrentMouseState;
        public MouseState PrevMouseState;

        private Point prevMouseLocation;
        private Vector2 mouseMoved;
        public Vector2 MouseMoved
        {
            get { return this.mouseMoved; }
        }

        public InputHandler(Game game)
            : base(game)
        {
            this.Enabled = true;
            // Seeds the mouse state so the first movement is measured from the real cursor
            // position rather than from a default state at (0, 0).
            CurrentMouseState = Mouse.GetState();
        }

        public override void Update(GameTime gameTime)
        {
            PrevGamePadState = CurrentGamePadState;
            CurrentGamePadState = GamePad.GetState(PlayerIndex.One);

            PrevKeyboardState = CurrentKeyboardState;
            CurrentKeyboardState = Keyboard.GetState();

            PrevMouseState = CurrentMouseState;
            CurrentMouseState = Mouse.GetState();

            // Previous minus current: moving the cursor 10 pixels right gives X = -10. On the
            // first update the previous state is the one taken in the constructor, so a mouse that
            // has not moved gives (0, 0).
            this.mouseMoved = new Vector2(PrevMouseState.X - CurrentMouseState.X, PrevMouseState.Y - CurrentMouseState.Y);
            this.prevMouseLocation = new Point(CurrentMouseState.X, CurrentMouseState.Y);
        }

        public bool IsKeyPressed(Keys key)
        {
            // Holding a key for three frames gives true on the first only, since on the later two
            // the previous state also has it down.
            return (CurrentKeyboardState.IsKeyDown(key) &&
                    PrevKeyboardState.IsKeyUp(key));
        }

        public bool IsKeyDown(Keys key)
        {
            return (CurrentKeyboardState.IsKeyDown(key));
        }

        public bool PauseGame
        {
            get
            {
                return (IsKeyPressed(Keys.Escape) ||
                    (CurrentGamePadState.Buttons.Back == ButtonState.Pressed &&
                        PrevGamePadState.Buttons.Back != ButtonState.Pressed) ||
                    (CurrentGamePadState.Buttons.Start == ButtonState.Pressed &&
                        PrevGamePadState.Buttons.Start != ButtonState.Pressed));
            }
        }
    }
}
