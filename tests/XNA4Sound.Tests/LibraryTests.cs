/*
 * Calls the components' public members directly, on new FpsCounter, SoundNodeHandler and SoundNode
 * objects bound to the shared game, and on the game's own InputHandler. FpsCounter is fed a fixed
 * 0.25 s frame to check its averaging, its carry-over and the window title. The handler tests
 * check routing by extension, lookup by id and volume changes gated on the playlist.
 * SoundEffect.MasterVolume, MediaPlayer and the input states are shared by the whole process, so
 * each test puts them back as it found them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XNA4;
using Xunit;
using static GameFixture;

// The components' public calls as a caller makes them, on the running game.
[Collection("Game")]
public class LibraryTests
{
    readonly GameFixture f;
    public LibraryTests(GameFixture fixture) { f = fixture; }

    [Fact]
    public void FpsCounterAveragesJustOverASecondCarriesTheRestAndTitlesTheWindow()
    {
        // The game's own counter has titled the window already during the fixture's frames.
        Assert.StartsWith("FPS: ", f.Game.Window.Title);
        var counter = new FpsCounter(f.Game);
        int updates = 0;
        counter.Updated += (s, e) => updates++;
        // Each Update call reports 0.25 s elapsed.
        var frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.25));
        for (int i = 0; i < 4; i++)
            counter.Update(frame);
        Assert.Equal(0, updates); // 1 s is not past the interval
        counter.Update(frame);
        Assert.Equal((1, 4f), (updates, counter.FPS)); // 5 frames in 1.25 s
        for (int i = 0; i < 4; i++)
            counter.Update(frame);
        Assert.Equal((2, 3.2f), (updates, counter.FPS)); // 4 frames over the carried 0.25 s + 1 s
        // Draw copies the last average into the window title.
        counter.Draw(frame);
        Assert.Equal("FPS: 3.2", f.Game.Window.Title);
    }

    [Fact]
    public void HandlerAddRoutesWavToEffectsAndPlaysAndStopsById()
    {
        var handler = new SoundNodeHandler(f.Game);
        // A ".wav" extension routes the file to the effects list, and the loaded asset's name
        // drops the extension.
        handler.Add(@"Sound\kaboom.wav", 7);
        handler.Add(@"Sound\회상", 8); // no dot: a song
        SoundNode<SoundEffect> effect = Assert.Single(Get<List<SoundNode<SoundEffect>>>(handler, "sounds"));
        Assert.Equal(@"Sound\kaboom", effect.Source.Name);
        // The song's name is the file name without its folder.
        Assert.Equal("회상", Assert.Single(Get<List<SoundNode<Song>>>(handler, "songs")).Source.Name);
        handler.Play(7);
        SoundEffectInstance instance = Get<SoundEffectInstance>(effect, "sei");
        Assert.Equal((SoundState.Playing, 1f, false), (instance.State, instance.Volume, instance.IsLooped));
        handler.Stop(7);
        Assert.Equal(SoundState.Stopped, instance.State);
        // An unknown id throws from Play and from Stop alike.
        Assert.Throws<ArgumentOutOfRangeException>(() => handler.Play(9));
        Assert.Throws<ArgumentOutOfRangeException>(() => handler.Stop(9));
    }

    [Fact]
    public void HandlerVolumeWaitsForItsPlaylist()
    {
        var handler = new SoundNodeHandler(f.Game);
        handler.Add(@"Sound\회상", 1);
        MediaPlayer.Volume = 0.5f;
        handler.VolumeUp(0.1f);
        handler.VolumeDown(0.3f);
        // The handler's playlist has not started, so neither call changed the volume.
        Assert.Equal(0.5f, MediaPlayer.Volume, 3);
        MediaPlayer.Stop();
        // The stopped player lets this Update start the handler's song.
        handler.Update(new GameTime());
        handler.VolumeUp(0.3f);
        // This matches the started song's 0.2 plus 0.3.
        Assert.Equal(0.5f, MediaPlayer.Volume, 3);
        handler.VolumeDown(0.1f);
        Assert.Equal(0.4f, MediaPlayer.Volume, 3);
    }

    [Fact]
    public void SoundNodesSetVolumeLoopAndStopAndDoNothingWithoutAName()
    {
        var effect = new SoundNode<SoundEffect>(f.Game, @"Sound\kaboom", 1);
        effect.VolumeDown(0.5f); // every effect's volume
        // The change lands on the process-wide master volume: 1 - 0.5.
        Assert.Equal(0.5f, SoundEffect.MasterVolume);
        effect.VolumeUp(0.5f);
        Assert.Equal(1f, SoundEffect.MasterVolume);

        var song = new SoundNode<Song>(f.Game, @"Sound\Love is", 1);
        // Passing true as the first argument turns on MediaPlayer's repeat.
        song.Play(true, 0.4f);
        Assert.Equal((MediaState.Playing, true), (MediaPlayer.State, MediaPlayer.IsRepeating));
        song.Stop();
        Assert.Equal(MediaState.Stopped, MediaPlayer.State);
        // Put back by hand because MediaPlayer is shared with the other tests.
        MediaPlayer.IsRepeating = false;

        // With an empty name, Play, VolumeDown and Stop leave everything as it was: no instance is
        // created and the master volume stays at 1.
        var none = new SoundNode<SoundEffect>(f.Game, "", 2);
        none.Play(false, 1);
        none.VolumeDown(0.5f);
        none.Stop();
        Assert.Null(Get<SoundEffectInstance>(none, "sei"));
        Assert.Equal(1f, SoundEffect.MasterVolume);
        // A song node with an empty name starts nothing, so the player stays stopped from the Stop
        // above.
        new SoundNode<Song>(f.Game, "", 2).Play(false, 1);
        Assert.Equal(MediaState.Stopped, MediaPlayer.State);
    }

    [Fact]
    public void InputHandlerCountsKeysAndPauseButtonsOnTheFrameTheyGoDown()
    {
        InputHandler inputs = f.Inputs;
        inputs.CurrentKeyboardState = new KeyboardState(Keys.Up, Keys.Escape);
        // A new Escape press counts as a pause.
        Assert.True(inputs.IsKeyPressed(Keys.Up) && inputs.PauseGame);
        inputs.PrevKeyboardState = inputs.CurrentKeyboardState; // held
        Assert.False(inputs.IsKeyPressed(Keys.Up) || inputs.PauseGame);
        Assert.True(inputs.IsKeyDown(Keys.Up));
        // Back and Start each count only on the frame they go down.
        foreach (Buttons button in new[] { Buttons.Back, Buttons.Start })
        {
            inputs.CurrentGamePadState = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button);
            Assert.True(inputs.PauseGame);
            inputs.PrevGamePadState = inputs.CurrentGamePadState;
            Assert.False(inputs.PauseGame);
        }
        // Cleared so that later frames start with no pad buttons or keys held over from here.
        inputs.CurrentGamePadState = inputs.PrevGamePadState = default;
        inputs.CurrentKeyboardState = inputs.PrevKeyboardState = default;
    }
}
