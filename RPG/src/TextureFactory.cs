/*
 * Creates textures and render targets. Each factory method calls MC.preRegister before creating
 * the object, names it after the from string, and passes it to MC.register. Requests for Dxt5
 * whose sides are not both powers of two are created with the Color format instead.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RPG
{
	/// <summary>
	/// Texture factory that registers created textures and falls back to Color format for non-pow2 Dxt5 textures
	/// </summary>
	public static class TextureFactory
	{
		/// <summary>
		/// Checks for a power of two by testing that log2 has no fractional part. 256 gives 8 and
		/// passes, 300 gives about 8.23 and fails, and 0 gives NaN and fails.
		/// </summary>
		public static bool is_pow2(int width, int height)
		{
			if (Math.Log(width, 2) % 1 != 0) return false;
			else if (Math.Log(height, 2) % 1 != 0) return false;
			else return true;
		}

		public static Texture2D MakeTexture(GraphicsDevice graphicsDevice, int width, int height, String from)
		{
			MC.preRegister();
			var t = new Texture2D(graphicsDevice, width, height);
			t.Name = from;
			MC.register(t, from);
			return t;
		}

		public static Texture2D MakeTexture(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, String from)
		{
			// Dxt5 needs power-of-two sides here, so a 300x256 request falls back to Color.
			if (preferredFormat == SurfaceFormat.Dxt5) if (!is_pow2(width, height)) preferredFormat = SurfaceFormat.Color;
			MC.preRegister();
			var t = new Texture2D(graphicsDevice, width, height, mipMap, preferredFormat);
			t.Name = from;
			MC.register(t, from);
			return t;
		}

		/// <summary>Make a rendertarget with dimensions no greater than 2048</summary>
		public static RenderTarget2D MakeRenderTarget(GraphicsDevice graphicsDevice, int width, int height, String from)
		{
			MC.preRegister();
			// Each side is capped at 2048, so a 4096x1000 request gives 2048x1000.
			var t = new RenderTarget2D(graphicsDevice,
				Math.Min(width, 2048), Math.Min(height, 2048));
			t.Name = from;
			MC.register(t, from);
			return t;
		}

		public static RenderTarget2D MakeRenderTarget(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat, String from)
		{
			if (preferredFormat == SurfaceFormat.Dxt5) if (!is_pow2(width, height)) preferredFormat = SurfaceFormat.Color;
			MC.preRegister();
			var t = new RenderTarget2D(graphicsDevice, width, height, mipMap, preferredFormat, preferredDepthFormat);
			t.Name = from;
			MC.register(t, from);
			return t;
		}

		public static RenderTarget2D MakeRenderTarget(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat, int preferredMultiSampleCount, RenderTargetUsage usage, String from)
		{
			if (preferredFormat == SurfaceFormat.Dxt5) if (!is_pow2(width, height)) preferredFormat = SurfaceFormat.Color;
			// A requested sample count of 1 is passed on as 0, so a single sample is created as no
			// multisampling.
			if (preferredMultiSampleCount == 1) preferredMultiSampleCount = 0;
			MC.preRegister();
			var t = new RenderTarget2D(graphicsDevice, width, height, mipMap, preferredFormat, preferredDepthFormat, preferredMultiSampleCount, usage);
			t.Name = from;
			MC.register(t, from);
			return t;
		}
	}

}
