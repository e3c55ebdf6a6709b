/*
 * Plain holder for the graphics device, its manager, sprite batch and content manager;
 * Cache.initialize reads the device and content manager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Common;

namespace RPG
{
	public class GameServices
	{
        public GraphicsDevice GraphicsDevice;
        public GraphicsDeviceManager graphics;
        public object spriteBatch;
        public ContentManager contentManager;
	}
}
