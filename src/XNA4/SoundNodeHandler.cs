using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;

namespace XNA4
{
    /// <summary>
    /// This lets you more easier to play songs or sounds.
    /// This class includes 2 lis. One is for sounds and the other is for songs.
    /// </summary>
    public class SoundNodeHandler : GameComponent
    {
        Game game;
        Random rand;

        // Create the list of sounds
        List<SoundNode<SoundEffect>> sounds = new List<SoundNode<SoundEffect>>();
        // Create the list of songs
        List<SoundNode<Song>> songs = new List<SoundNode<Song>>();

        /// <summary>
        /// Starts at -1 so the first Update that sees MediaPlayer stopped moves to index 0; until
        /// then VolumeUp and VolumeDown do nothing.
        /// </summary>
        int currentSongIndex = -1; // default is -1
        int currentSoundIndex = -1; // default is -1

        public SoundNodeHandler(Game game) : base(game)
        {
            this.game = game;
            this.rand = new Random();
        }

        public void Add(string soundAssetName, int id)
        {
            // With no dot, LastIndexOf gives -1, the whole name is taken as the extension, and the
            // asset is added as a song.
            int dotIndex = soundAssetName.LastIndexOf('.');
            string extention = soundAssetName.Substring(dotIndex + 1);
            if (extention == "wav")
            {
                // Content.Load takes asset names without the file extension.
                string name = soundAssetName.Substring(0, dotIndex);
                sounds.Add(new SoundNode<SoundEffect>(game, name, id));
                currentSoundIndex++; // increment if a new item added
            }
            else
            {
                songs.Add(new SoundNode<Song>(game, soundAssetName, id));
            }
        }

        /// <summary>
        /// For Songs
        /// </summary>
        /// <param name="amount"></param>
        public void VolumeUp(float amount)
        {
            if (currentSongIndex >= 0 && currentSongIndex < songs.Count)
                songs[currentSongIndex].VolumeUp(amount); 
        }

        /// <summary>
        /// For Songs
        /// </summary>
        /// <param name="amount"></param>
        public void VolumeDown(float amount)
        {
            if (currentSongIndex >= 0 && currentSongIndex < songs.Count)
                songs[currentSongIndex].VolumeDown(amount);
        }

        /// <summary>
        /// Play a sound effect for one time.
        /// </summary>
        /// <param name="id">this id needs to be pecified</param>
        public void Play(int id)
        {
            // An id that was never added gives -1, and indexing the list with it throws
            // ArgumentOutOfRangeException.
            this.currentSoundIndex = sounds.FindIndex(se => se.id == id);
            Trace.WriteLine("PLAY currentSoundIndex=" + currentSoundIndex);
            sounds[this.currentSoundIndex].Play(false, 1);
        }

        /// <summary>
        /// Stop a sound effect currently playing.
        /// </summary>
        /// <param name="id">this id needs to be pecified</param>
        public void Stop(int id)
        {
            this.currentSoundIndex = sounds.FindIndex(se => se.id == id);
            Trace.WriteLine("STOP currentSoundIndex=" + currentSoundIndex);
            sounds[this.currentSoundIndex].Stop();
        }

        public override void Update(GameTime gameTime)
        {
            if (MediaPlayer.State == MediaState.Stopped)
            {
                // this is kinda loop
                currentSongIndex = (currentSongIndex + 1) % songs.Count;

                // parameter: isLoop, volume
                songs[currentSongIndex].Play(false, 0.2f);
            }

            base.Update(gameTime);
        }
    }
}
