/*
 * Drives the one shared Game1 a frame at a time with scripted keyboard, gamepad and mouse states,
 * then reads its private fields by reflection to check pose, camera, sounds and media playback.
 * State carries from test to test, so each test measures against values read at its own start, or
 * first resets with Space or stops MediaPlayer so the playlist starts a fresh song. The helpers
 * below wrap GameFixture.Get for fields of Game1, its sound handler and single sound nodes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XNA4;
using Xunit;
using static GameFixture;

// Each thing the game does, through Game1 as Program starts it; no pad or sound card: the states
// set on its InputHandler stand in for the devices, OpenAL's null driver for the speakers.
[Collection("Game")]
public class GameTests
{
    readonly GameFixture f;
    /// <summary>
    /// xUnit passes the same fixture to every class in the "Game" collection.
    /// </summary>
    public GameTests(GameFixture fixture) { f = fixture; }

    Vector3 Position => Get<Vector3>(f.Game, "modelPosition");
    Vector3 Velocity => Get<Vector3>(f.Game, "modelVelocity");
    float Yaw => Get<float>(f.Game, "modelRotation");
    float Pitch => Get<float>(f.Game, "modelRotationPitch");
    /// <summary>
    /// Reads the node's private "sei" field, the SoundEffectInstance its playback uses.
    /// </summary>
    SoundEffectInstance Instance<T>(SoundNode<T> node) => Get<SoundEffectInstance>(node, "sei");
    /// <summary>
    /// Looks the node up by id in the handler's list; with no match Find returns null and any
    /// member access on it throws.
    /// </summary>
    SoundNode<SoundEffect> Effect(int id) => Get<List<SoundNode<SoundEffect>>>(f.Handler, "sounds").Find(n => n.id == id);
    /// <summary>
    /// Indexes Game1's own sounds list, which is separate from the handler's list.
    /// </summary>
    SoundNode<SoundEffect> GameSound(int index) => Get<List<SoundNode<SoundEffect>>>(f.Game, "sounds")[index];
    /// <summary>
    /// Reads the platform's "_isExiting" counter; the escape test expects each exit request to
    /// raise it by one.
    /// </summary>
    int Exits => Get<int>(Get<object>(f.Game, "Platform"), "_isExiting");

    [Fact]
    public void StartLoadsContentDrawsTheModelAndPlaysTheFirstSong()
    {
        // The fixture's pixel indices assume this size: the centre pixel is at 240 * 800 + 400.
        Assert.Equal(new Rectangle(0, 0, 800, 480), f.Game.GraphicsDevice.Viewport.Bounds);
        Assert.NotNull(Get<SpriteFont>(f.Game, "font"));
        Assert.NotNull(Get<Model>(f.Game, "myModel"));
        Assert.Equal(new Vector3(0, 50, 5000), Get<Vector3>(f.Game, "cameraPosition"));
        Assert.Equal(Color.CornflowerBlue, f.Corner);
        // The clear colour shows in the corner, while the model covers the centre.
        Assert.NotEqual(Color.CornflowerBlue, f.Centre);
        Assert.Equal("Love is", f.FirstSong);
        Assert.Equal(0.2f, f.FirstVolume, 3);
    }

    [Fact]
    public void ModelKeepsItsStartPoseWhileTheMouseRests()
    {
        // The fixture read the pose after three frames with the mouse untouched, so a
        // previous-minus-current turn adds nothing.
        Assert.Equal(0f, f.FirstYaw);
        Assert.Equal(0f, f.FirstPitch);
    }

    [Fact]
    public void PlaylistMovesOnOnlyWhenStoppedAndWraps()
    {
        string[] names = { "아빠와 슈만(대사와 연주)", "Love is", "회상" };
        // A stopped player plus one frame makes the handler start its next song, whose index
        // becomes the starting point.
        MediaPlayer.Stop();
        f.Frame();
        int first = Get<int>(f.Handler, "currentSongIndex");
        f.Frame(); // still playing: no change
        Assert.Equal(first, Get<int>(f.Handler, "currentSongIndex"));
        // Four passes, so the modulo wraps back to the first song: with first = 2 the names run 2,
        // 0, 1, 2.
        for (int i = 0; i <= 3; i++)
        {
            Assert.Equal(names[(first + i) % 3], MediaPlayer.Queue.ActiveSong.Name);
            Assert.Equal(0.2f, MediaPlayer.Volume, 3);
            MediaPlayer.Stop();
            f.Frame();
        }
    }

    [Fact]
    public void UpAndDownMoveOnceAPressAndChangeTheSongVolume()
    {
        MediaPlayer.Stop();
        // This puts the volume at a known value even when earlier tests have changed it.
        f.Frame(); // the playlist starts at 0.2
        Vector3 start = Position;
        // One press raises the model by 50 on Y and the volume by 0.1, from 0.2 to 0.3.
        f.Frame(Keys.Up);
        Assert.Equal(start + new Vector3(0, 50, 0), Position);
        Assert.Equal(0.3f, MediaPlayer.Volume, 3);
        // The previous state holds Up as well, so IsKeyPressed finds no new press.
        f.Frame(true, Keys.Up); // held: no second step
        Assert.Equal(start + new Vector3(0, 50, 0), Position);
        f.Frame(Keys.Down);
        Assert.Equal(start, Position);
        Assert.Equal(0.2f, MediaPlayer.Volume, 3);
    }

    [Fact]
    public void RightAndLeftPlayTheirEffectAndMove()
    {
        Vector3 start = Position;
        f.Frame(Keys.Right);
        Assert.Equal(start + new Vector3(50, 0, 0), Position);
        SoundEffectInstance engine = Instance(Effect(4));
        Assert.Equal(@"Sound\engine_2", Effect(4).Source.Name);
        // The handler plays the effect once at full volume.
        Assert.Equal((SoundState.Playing, 1f, false), (engine.State, engine.Volume, engine.IsLooped));
        f.Frame(Keys.Left);
        Assert.Equal(start, Position);
        Assert.Equal(@"Sound\kaboom", Effect(5).Source.Name);
        Assert.Equal(SoundState.Playing, Instance(Effect(5)).State);
    }

    [Fact]
    public void SpaceRestartsLoveIsAndResetsTheModel()
    {
        // Right trigger at 1 gives the model velocity, held W pitches it and Up moves it, so Space
        // has something to reset.
        f.Pad(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 1, 0));
        f.Frame(true, Keys.W);
        f.Frame(Keys.Up);
        MediaPlayer.Stop();
        f.Frame(Keys.Space);
        Assert.Equal((Vector3.Zero, Vector3.Zero, 0f, 0f), (Position, Velocity, Yaw, Pitch));
        Assert.Equal("Love is", MediaPlayer.Queue.ActiveSong.Name);
        // Space sets 0.5, which differs from the 0.2 a playlist song gets.
        Assert.Equal(0.5f, MediaPlayer.Volume, 3);
    }

    [Fact]
    public void HeldKeysTurnTheModel()
    {
        float yaw = Yaw, pitch = Pitch;
        // Turning keys act on every frame they are down: A adds 0.1 to yaw and D takes it off,
        // while W and S do the same for pitch.
        f.Frame(true, Keys.A);
        Assert.Equal(yaw + 0.1f, Yaw, 4);
        f.Frame(true, Keys.D);
        Assert.Equal(yaw, Yaw, 4);
        f.Frame(true, Keys.W);
        Assert.Equal(pitch + 0.1f, Pitch, 4);
        f.Frame(true, Keys.S);
        Assert.Equal(pitch, Pitch, 4);
    }

    [Fact]
    public void MouseTurnsByPreviousMinusCurrent()
    {
        float yaw = Yaw, pitch = Pitch;
        MouseState now = Mouse.GetState();
        f.Inputs.CurrentMouseState = new MouseState(now.X + 10, now.Y + 5, 0, 0, 0, 0, 0, 0);
        f.Game.RunOneFrame(); // the handler sees the mouse go from there back to where it is
        f.Game.RunOneFrame(); // Game1 acts on it a frame later
        // Previous minus current is (10, 5), and yaw and pitch fall by a tenth of it: 1 and 0.5.
        Assert.Equal(yaw - 1f, Yaw, 4);
        Assert.Equal(pitch - 0.5f, Pitch, 4);
    }

    [Fact]
    public void LPlaysEngineOnceAndPStartsLoopsThatOStopsLastFirst()
    {
        f.Frame(Keys.L);
        SoundEffectInstance engine = Instance(GameSound(0));
        // L plays Game1's first sound once at half volume.
        Assert.Equal((SoundState.Playing, 0.5f, false), (engine.State, engine.Volume, engine.IsLooped));
        f.Frame(Keys.P);
        SoundEffectInstance first = Instance(GameSound(1));
        Assert.Equal((SoundState.Playing, 0.3f, true), (first.State, first.Volume, first.IsLooped));
        // A second P gives sound 1 a new instance, while the first one keeps looping.
        f.Frame(Keys.P);
        SoundEffectInstance second = Instance(GameSound(1));
        f.Frame(Keys.O);
        Assert.Equal(SoundState.Stopped, second.State);
        Assert.Equal(SoundState.Playing, first.State); // each P's loop goes on; O reaches only the last
        // Stopped here so the loop does not run on into later tests.
        first.Stop();
    }

    [Fact]
    public void GamePadTurnsThrustsAndAResetsAllButPitch()
    {
        // Resets the pose so that the pad's effect is measured from zero.
        f.Frame(Keys.Space);
        // Left stick x = 1 turns yaw by -0.1, and right trigger 1 thrusts along the new facing.
        f.Pad(new GamePadState(new Vector2(1, 0), Vector2.Zero, 0, 1, 0));
        Assert.Equal(-0.1f, Yaw, 4);
        // The facing for yaw -0.1 is (-sin, 0, -cos), about (0.0998, 0, -0.995); after one frame
        // the position equals it and the velocity is damped to 0.95 of it.
        Vector3 facing = new Vector3(-(float)Math.Sin(-0.1f), 0, -(float)Math.Cos(-0.1f));
        Assert.Equal(facing, Position);
        Assert.Equal(facing * 0.95f, Velocity);
        // Raises pitch to 0.1 so the test can show that A leaves pitch alone.
        f.Frame(true, Keys.W);
        f.Pad(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A));
        Assert.Equal((Vector3.Zero, Vector3.Zero, 0f), (Position, Velocity, Yaw));
        Assert.Equal(0.1f, Pitch, 4);
    }

    [Fact]
    public void EscapeOrBackEndsTheGame()
    {
        int exits = Exits;
        f.Frame(Keys.Escape);
        Assert.Equal(exits + 1, Exits);
        f.Pad(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.Back));
        Assert.Equal(exits + 2, Exits);
    }

    [Fact]
    public void AtMostOneMoveKeyActsAndTurningKeysHideLPO()
    {
        Vector3 start = Position;
        // With Up, Down and Right all pressed, only Up acts: +50 on Y.
        f.Frame(Keys.Up, Keys.Down, Keys.Right);
        Assert.Equal(start + new Vector3(0, 50, 0), Position);
        f.Frame(Keys.L);
        SoundEffectInstance engine = Instance(GameSound(0));
        // While a turning key is down, L does not replay, so the instance stays the same object.
        f.Frame(Keys.A, Keys.L);
        Assert.Same(engine, Instance(GameSound(0)));
    }
}
