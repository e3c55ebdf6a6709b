using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using System.Linq;
using Microsoft.Xna.Framework.Input.Touch;

namespace RPG
{
	/// <summary>
	/// MC = memory_context
	/// </summary>
	public static class MC
	{
		static Queue<IDisposable> disposeOnNextUpdate = new Queue<IDisposable>();

		static long memtick = 0;

		public static void preRegister ()
		{
		}

		public static void register (object obj, String text)
		{
		}

		public static void Dispose (IDisposable texture)
		{
			Dispose (texture, true);
		}

		/// <summary>
		/// Dispose the specified texture.
		/// </summary>
		/// <param name="texture">Texture.</param>
		/// <param name="immediate">If the disposal should take place and complete now. If false, then the disposal will be completed upon the next cycle. This can help to prevent nasty errors that crash the game.</param>
		public static void Dispose (IDisposable texture, bool immediate)
		{
			if (texture != null) {
				if (immediate) {
					DoDispose (texture);
				} else {
					if (!disposeOnNextUpdate.Contains (texture))
						disposeOnNextUpdate.Enqueue (texture);
				}
			}
		}

		public static void Update ()
		{
			if (disposeOnNextUpdate.Count > 0) {
				IDisposable tex = disposeOnNextUpdate.Dequeue ();
				DoDispose (tex);
			}
		}

		public static void DoDispose (IDisposable obj)
		{
			obj.Dispose ();
		}

		/// <summary>
		/// Returns the approximate size of the allocation of a given object.
		/// 
		/// This must be run on the main thread!!
		/// </summary>
		/// <param name="obj">Object.</param>
		static int CalcSize (object obj)
		{
			if (obj is Texture2D) {
				Texture2D tex = (obj as Texture2D);
				return tex.Width * tex.Height * 32 / 1024;
			}
			
			if (obj is SpriteFont) {
				return 1 / 1024;
			}
			
			if (obj is SoundEffect) {
				return 0;
			}
			
			if (obj is Song) {
				return 0;
			}

			return 0;
		}

		public static void MemoryTick ()
		{
			memtick = GC.GetTotalMemory (false);
		}

		public static void MemoryTock (String message)
		{
			long memtock = memtick;
			memtick = GC.GetTotalMemory (false);
			
			if (memtick - memtock > 0) {
			}
		}
	}
}
