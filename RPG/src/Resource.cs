/*
 * Wraps one loaded asset together with the file and folder it came from, plus a counter.
 * IncreaseCounter bumps the counter and every GetAs call resets it to 0, so it counts increments
 * since the asset was last fetched. Disposal hands textures other than Cache.TextureMissing to MC.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace RPG
{
	public class Resource
	{
        bool isDisposed = false;
        internal object resource;
        private int counter;

        public bool Disposable = true;

        public Resource(string filename, string dirname, object resource)
        {
            this.filename = filename;
            this.dirname = dirname;
            this.counter = 0;
            this.resource = resource;
        }

		~Resource ()
		{
			if (!isDisposed && Disposable)
				Dispose();
		}

		

        internal void IncreaseCounter()
        {
            counter++;
        }


        /// <summary>
        /// Returns null when the asset is not a Texture2D; the other GetAs methods behave the same
        /// for their types.
        /// </summary>
        internal Texture2D GetAsTexture()
        {
            counter = 0;
            return resource as Texture2D;

        }
        internal SoundEffect GetAsSoundEffect()
        {
            counter = 0;
            return resource as SoundEffect;

        }

        internal Song GetAsSong()
        {
            counter = 0;
            return resource as Song;
        }

        internal SpriteFont GetAsFont()
        {
            counter = 0;
            return resource as SpriteFont;
        }

        public int Counter
        {
            get { return counter; }
        }

        /// <summary>
        /// Throws when Disposable is false. Assets that are not textures are only dereferenced
        /// here, never disposed.
        /// </summary>
        public void Dispose()
        {
            if (!Disposable)
                throw new NotImplementedException();
            if (resource is Texture2D && resource != Cache.TextureMissing)
                MC.Dispose(resource as IDisposable);
            isDisposed = true;
            resource = null;         
        }

        public string filename { get; set; }
        public string dirname { get; set; }
        public int hue;
    }
}
