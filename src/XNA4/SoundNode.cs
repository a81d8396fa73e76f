using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;

namespace XNA4
{
    /// <summary>
    /// This kind of let you to play songs or sounds efficiently by a generic type source asset.
    /// You need to add specific frameworks, Microsoft.Xna.Framework.Audio, Microsoft.Xna.Framework.Media(if you want to play songs).
    /// The program will tell its a song or a sound by firstly creatin instance by itself and then call play method according to
    /// source it loaded.
    /// </summary>
    /// <typeparam name="T">this needs either SoundEffect or Song</typeparam>
    public class SoundNode<T>
    {
        public string Name { get; set; } // sound asset name
        public T Source { get; set; } // sound asset source

        public int id = 0; // id to look up a sound asset

        // a variable to store SoundEffect, to ensure this is memory efficent
        SoundEffect se = null;
        // a variable to store SoundEffectInstance
        SoundEffectInstance sei = null;

        public SoundNode(Game game, string soundAssetName, int id)
        {
            // When Content is null or the name is empty, Source keeps its default value and Play,
            // Stop and the volume methods do nothing, since every type test fails on it.
            if (game.Content != null && soundAssetName != string.Empty)
                Source = game.Content.Load<T>(soundAssetName);

            this.id = id; // assign id
        }

        /// <summary>
        /// Play an asset file
        /// </summary>
        /// <param name="loop">true means playing an asset file again and again. false means play it once.</param>
        /// <param name="volume"> the volume amount from 0-1. </param>
        public void Play(bool loop, float volume)
        {
            if (Source is SoundEffect)
            {
                // T has no constraint, so the cast goes through object; a direct cast from T to
                // SoundEffect does not compile.
                se = (SoundEffect)(object)Source;

                // A new instance per call, so calls overlap; sei keeps only the latest, which is
                // the one Stop can reach.
                sei = se.CreateInstance();
                sei.IsLooped = loop;
                sei.Volume = volume;

                sei.Play();
            }
            else if (Source is Song)
            {
                // MediaPlayer is one shared player: starting a song replaces any song playing, and
                // the repeat and volume settings apply to all songs.
                MediaPlayer.Play((Song)(object)Source);
                MediaPlayer.IsRepeating = loop;
                MediaPlayer.Volume = volume;
            }
        }

        /// <summary>
        /// Stop the playing sound effect or song.
        /// </summary>
        public void Stop()
        {
            if (Source is SoundEffect)
            {
                if (sei != null && sei.State == SoundState.Playing)
                {
                    sei.Stop();
                }
            }
            else if (Source is Song)
            {
                MediaPlayer.Stop();
            }
        }

        public void VolumeUp(float amount)
        {
            if (Source is SoundEffect)
            {
                // MasterVolume scales every sound effect in the game, not only this one.
                SoundEffect.MasterVolume += amount;
            }
            else if (Source is Song)
            {
                MediaPlayer.Volume += amount;
            }
        }

        public void VolumeDown(float amount)
        {
            if (Source is SoundEffect)
            {
                SoundEffect.MasterVolume -= amount;
            }
            else if (Source is Song)
            {
                MediaPlayer.Volume -= amount;
            }
        }
    }
}
