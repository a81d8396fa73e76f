using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XNA4;
using XNA4Sound;
using Xunit;

// MonoGame runs one Game a process: the tests share this one, run frame by frame.
public class GameFixture
{
    public readonly Game1 Game = new Game1();
    public readonly string FirstSong;
    public readonly float FirstVolume, FirstYaw, FirstPitch;
    public readonly Color Corner, Centre;

    public GameFixture()
    {
        Game.IsFixedTimeStep = false; // one Update a frame
        for (int i = 0; i < 3; i++)
            Game.RunOneFrame();
        FirstSong = MediaPlayer.Queue.ActiveSong.Name;
        FirstVolume = MediaPlayer.Volume;
        FirstYaw = Get<float>(Game, "modelRotation");
        FirstPitch = Get<float>(Game, "modelRotationPitch");
        var pixels = new Color[800 * 480];
        Game.GraphicsDevice.GetBackBufferData(pixels);
        Corner = pixels[0];
        Centre = pixels[240 * 800 + 400];
    }

    public static T Get<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(owner);

    public InputHandler Inputs => Get<InputHandler>(Game, "inputs");
    public SoundNodeHandler Handler => Get<SoundNodeHandler>(Game, "soundHandler");

    /// <summary>Runs one frame in which the keys go down (or, held, were down the frame before too).</summary>
    public void Frame(bool held, params Keys[] keys)
    {
        Inputs.PrevKeyboardState = new KeyboardState(held ? keys : new Keys[0]);
        Inputs.CurrentKeyboardState = new KeyboardState(keys);
        Game.RunOneFrame();
    }

    public void Frame(params Keys[] keys) => Frame(false, keys);

    public void Pad(GamePadState pad)
    {
        Inputs.CurrentGamePadState = pad;
        Game.RunOneFrame();
    }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }
