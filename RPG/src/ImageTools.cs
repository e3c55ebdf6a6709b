/*
 * Shifts the hue of textures on the CPU. ModifyHue allocates a render target the size of the
 * source. ModifyHue_Cpu2 then reads the pixels as packed uints, runs each one through a 3x3 matrix
 * built from the shift angle, and writes the result to that target. Any exception on that path
 * clears a shared support flag, so every later ModifyHue call returns its input unchanged. A
 * second, HSV-based path (ModifyHue_Cpu) converts pixels to hue, saturation and value, caches them
 * per texture, and rebuilds RGB from them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RPG
{

	/// <summary>
	/// Special image transformations.
	/// </summary>
	public static class ImageTools
	{
		/// <summary>
		/// The hue matrix is M1 + cos(angle)*M2 + sin(angle)*M3. M1 + M2 is the identity, so a zero
		/// shift (cos 1, sin 0) leaves every color unchanged.
		/// </summary>
		private static mat3 M1 = new mat3( 0.213f, 0.213f, 0.213f, 0.715f, 0.715f, 0.715f, 0.072f, 0.072f, 0.072f);
		private static mat3 M2 = new mat3( 0.787f, -0.213f, -0.213f, -0.715f, 0.285f, -0.715f, -0.072f, -0.072f, 0.928f);
		private static mat3 M3 = new mat3(-0.213f, 0.143f, -0.787f, -0.715f, 0.14f, 0.715f, 0.928f, -0.283f, 0.072f);


		/// <summary>
		/// Both flags must stay true for ModifyHue to do any work. A failure in ModifyHue clears
		/// the first one, and nothing here sets it back.
		/// </summary>
		public static bool isTextureGetDataSupported = true;
		public static bool isTextureSetDataSupported = true;
		public static bool isModifyHueSupported
		{
			get{ return isTextureGetDataSupported && isTextureSetDataSupported; }
		}

		/// <summary>
		/// Used only by ModifyHue_Cpu and keyed by texture instance. One map holds the HSV of each
		/// pixel, the other a Color buffer reused as that texture's output. Both are added
		/// together, so a key exists in both maps or in neither.
		/// </summary>
		static System.Collections.Generic.Dictionary<Texture2D, vec3[]> tex2HSVmap = new System.Collections.Generic.Dictionary<Texture2D, vec3[]> ();
		static System.Collections.Generic.Dictionary<Texture2D, Color[]> tex2emptydata = new System.Collections.Generic.Dictionary<Texture2D, Color[]> ();

		/// <summary>
		/// Returns a new render target holding the shifted image, or the same texture when shifting
		/// is unsupported or fails. Comparing the result with the input tells which happened.
		/// </summary>
		public static Texture2D ModifyHue(int delta, Texture2D immagine)
		{
			if (!isModifyHueSupported)
				return immagine;

			RenderTarget2D output = null;
			try{
				// PreserveContents keeps the data written by SetData instead of letting it be
				// discarded when render targets change.
				output = new RenderTarget2D (Cache.Device, immagine.Width, immagine.Height, false, SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.PreserveContents);
				ModifyHue_Cpu2 (delta, immagine, ref output);
				return output;
			}catch{
				if (output != null)
					output.Dispose ();
				isTextureGetDataSupported = false;
				return immagine;
			}
		}

		public static void init ()
		{
		}

		/// <summary>
		/// Builds a pixel-space orthographic projection (origin top-left, y down) for the effect's
		/// MatrixTransform parameter.
		/// </summary>
		static void SetTransform(Effect effect, int Width, int Height)
		{
			EffectParameter	effectParameter = effect.Parameters["MatrixTransform"];
			Matrix projection;

			Matrix.CreateOrthographicOffCenter (0, Width, Height, 0f, 0f, 1f, out projection);
			// M11 is 2/Width, so subtracting 0.5*M11 moves x by half a pixel in clip space; M22
			// does the same for y. For example, Width 256 shifts x by 1/256.
			projection.M41 += -0.5f * projection.M11;
			projection.M42 += -0.5f * projection.M22;
			// Multiplying by the identity leaves the projection as it is.
			Matrix halfPixelOffset = Matrix.Identity;
			Matrix.Multiply(ref halfPixelOffset, ref projection, out projection);
			effectParameter.SetValue(projection);
		}

		/// <summary>
		/// Expects output to match immagine in size, as ModifyHue creates it, since all
		/// Width*Height pixels go out in one SetData call.
		/// </summary>
		public static void ModifyHue_Cpu2(int delta, Texture2D immagine, ref RenderTarget2D output)
		{
			// The angle fed to cos and sin is -delta degrees. For example, delta 90 gives cos 0
			// and sin -1, so the matrix becomes M1 - M3.
			float rad_shift = MathHelper.ToRadians (-delta);
			mat3 final_matrix = M1 + M2.Multiply ((float)System.Math.Cos (rad_shift)) + M3.Multiply ((float)System.Math.Sin (rad_shift));

			uint[] packed_data = new uint[immagine.Width * immagine.Height];

			immagine.GetData (packed_data);

			// PreMultiply also turns any pixel with alpha under one half into transparent zero.
			for (int i = 0; i < packed_data.Length; i++) {
				packed_data [i] = final_matrix.PreMultiply (packed_data [i]);
			}
			output.SetData (packed_data);
		}


		/// <summary>
		/// Keeps an HSV copy of each texture, so repeated calls on one texture shift from its
		/// first-read hue instead of compounding. Two calls with delta 30 both give +30, not +60.
		/// </summary>
		public static void ModifyHue_Cpu(int delta, Texture2D immagine, ref RenderTarget2D output)
		{
			vec3[] immagineData;
			Color[] emptydata;
			
			// The first call for a texture reads its pixels once. That array then doubles as the
			// output buffer, which keeps each pixel's original alpha.
			if (!tex2HSVmap.ContainsKey (immagine)) {
				emptydata = new Color[immagine.Width * immagine.Height];
				immagineData = new vec3[immagine.Width * immagine.Height];
				
				immagine.GetData (emptydata);
				
				for (int i = 0; i < emptydata.Length; i++) {
					immagineData [i] = RGBtoHSV (ref emptydata [i]);
				}

				tex2HSVmap.Add (immagine, immagineData);
				tex2emptydata.Add (immagine, emptydata);
			} else {
				immagineData = tex2HSVmap[immagine];
				emptydata = tex2emptydata[immagine];
			}
			
			for (int i = 0; i < immagineData.Length; i++) {
				// Hue can exceed 360 or go negative here; HSVtoRGB wraps it.
				vec3 hsv = new vec3(immagineData [i].X + delta, immagineData [i].Y, immagineData [i].Z);
				float[] rgb = HSVtoRGB (hsv);
				emptydata [i] = new Color (rgb [0], rgb [1], rgb [2], emptydata [i].A / 255f);
			}
			
			output.SetData (emptydata);
		}

		static float[] HSVtoRGB(vec3 HSV)
		{
			// Wraps any hue, negatives included, into sextant 0..5. For -30: floor(-0.5) = -1, and
			// (-1 % 6 + 6) % 6 = 5. For 400: floor gives 6, which wraps to 0.
			int   i = ((int)Math.Floor(HSV.X / 60f) % 6 + 6) % 6;
			// f is the fraction within the sextant; for -30 it is -0.5 - (-1) = 0.5.
			float f = (HSV.X / 60f) - (float)Math.Floor(HSV.X / 60f);
			
			float p = HSV.Z * (1 - HSV.Y);
			float q = HSV.Z * (1 - f * HSV.Y);
			float t = HSV.Z * (1 - (1 - f) * HSV.Y);
			
			switch (i)
			{
			case 0:
				return new float[] { HSV.Z, t, p };
			case 1:
				return new float[] { q, HSV.Z, p };
			case 2:
				return new float[] { p, HSV.Z, t };
			case 3:
				return new float[] { p, q, HSV.Z };
			case 4:
				return new float[] { t, p, HSV.Z };
			case 5:
			default:
				return new float[] { HSV.Z, p, q };
			}
		}

		/// <summary>
		/// Returns hue in degrees in [0, 360), with saturation and value in [0, 1].
		/// </summary>
		static vec3 RGBtoHSV (ref Color color)
		{
			float r = color.R / 255f;
			float g = color.G / 255f;
			float b = color.B / 255f;
			
			float v_max = Math.Max (Math.Max (r, g), b); // value
			float v_min = Math.Min (Math.Min (r, g), b);
			float C = v_max - v_min; // chroma
			
			float H; // hue
			// Grey pixels, whose chroma is near zero, have no hue and get 0.
			if (C < 1e-19) {
				H = 0; // undefined (set to 0)
			} else if (r == v_max) {
				// Adding 360 before the modulo keeps the hue positive when blue exceeds green. For
				// r=1, g=0, b=0.5: -30 + 360 = 330.
				H = (60 * (g - b) / C + 360) % 360;
			} else if (g == v_max) {
				H = 60 * (b - r) / C + 120;
			} else {
				H = 60 * (r - g) / C + 240;
			}

			float S; // saturation
			// Black has v_max 0, so saturation is set to 0 instead of dividing by zero.
			if (v_max == 0) {
				S = 0;
			} else {
				S = 1 - (v_min / v_max);
			}
			
			float V = v_max;

			if (float.IsNaN (H))
				H = 0;
			return new vec3(H, S, V);
		}
	}

	/// <summary>
	/// Three floats. The HSV code stores hue in X, saturation in Y and value in Z.
	/// </summary>
	public struct vec3
	{
		public readonly float X;
		public readonly float Y;
		public readonly float Z;
		
		public vec3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}

	/// <summary>
	/// Immutable 3x3 float matrix, with fields named a{row}{column}.
	/// </summary>
	public struct mat3
	{
		public readonly float a11;
		public readonly float a12;
		public readonly float a13;
		public readonly float a21;
		public readonly float a22;
		public readonly float a23;
		public readonly float a31;
		public readonly float a32;
		public readonly float a33;

		public mat3(float a11, float a12, float a13, float a21, float a22, float a23, float a31, float a32, float a33)
		{
			this.a11 = a11;
			this.a12 = a12;
			this.a13 = a13;
			this.a21 = a21;
			this.a22 = a22;
			this.a23 = a23;
			this.a31 = a31;
			this.a32 = a32;
			this.a33 = a33;
		}
		
		public static mat3 operator + (mat3 a, mat3 b)
		{
			return new mat3 (a.a11 + b.a11, a.a12 + b.a12, a.a13 + b.a13, a.a21 + b.a21, a.a22 + b.a22, a.a23 + b.a23, a.a31 + b.a31, a.a32 + b.a32, a.a33 + b.a33);
		}

		public mat3 Multiply(float rhs)
		{
			return new mat3(a11 * rhs, a12 * rhs, a13 * rhs, a21 * rhs, a22 * rhs, a23 * rhs, a31 *rhs, a32 * rhs, a33 * rhs);
		}

		/// <summary>
		/// Treats rhs as a column vector. PreMultiply instead treats a color as a row vector and
		/// uses the matrix's columns.
		/// </summary>
		public vec3 Multiply(vec3 rhs)
		{
			return new vec3 (a11 * rhs.X + a12 * rhs.Y + a13 * rhs.Z,
			                 a21 * rhs.X + a22 * rhs.Y + a23 * rhs.Z,
			                 a31 * rhs.X + a32 * rhs.Y + a33 * rhs.Z);
		}

		/// <summary>
		/// Modifies the supplied packed_color value by PreMultiply it with the
		/// current matrix.
		/// </summary>
		/// <returns>The packed_color with the same alpha value, but with the RGB premultiplied.</returns>
		/// <param name="packed_color">Packed color.</param>
		internal uint PreMultiply (uint packed_color)
		{
			// Pixels whose alpha byte is 127 or less return 0, which is fully transparent black.
			float a = (byte)(packed_color >> 24) / 255f;
			if (a < 0.5f)
				return 0;
			// Color packs red in the low byte and blue in the third.
			byte r = (byte)(packed_color >> 0);
			byte g = (byte)(packed_color >> 8);
			byte b = (byte)(packed_color >> 16);

			// Each output channel takes one column; red is a11*r + a21*g + a31*b. With the
			// identity matrix a pixel keeps its channels. Alpha is rebuilt from a.
			packed_color =  clamp(a11 * r + a21 * g + a31 * b)
						  | clamp(a12 * r + a22 * g + a32 * b) << 8
						  | clamp(a13 * r + a23 * g + a33 * b) << 16
						  | clamp(a * 0xff) << 24;
			return packed_color;
		}

		/// <summary>
		/// Truncates toward zero, then limits the result to 0..255. A negative int cast to uint
		/// exceeds 255, so one unsigned test covers both ends: -3.7 becomes 0 and 300.2 becomes
		/// 255.
		/// </summary>
		uint clamp(float f)
		{
			int i = (int)f;
			
			if (((uint)i) <= 255)
				return (uint)i;
			return (uint)(i < 0 ? 0 : 255);
		}

		/// <summary>
		/// Ordinary matrix product, this * rhs.
		/// </summary>
		public mat3 Multiply(mat3 rhs)
		{
			return new mat3 (a11 * rhs.a11 + a12 * rhs.a21 + a13 * rhs.a31,
			                 a11 * rhs.a12 + a12 * rhs.a22 + a13 * rhs.a32,
			                 a11 * rhs.a13 + a12 * rhs.a23 + a13 * rhs.a33,

			                 a21 * rhs.a11 + a22 * rhs.a21 + a23 * rhs.a31,
			                 a21 * rhs.a12 + a22 * rhs.a22 + a23 * rhs.a32,
			                 a21 * rhs.a13 + a22 * rhs.a23 + a23 * rhs.a33,
			                 
			                 a31 * rhs.a11 + a32 * rhs.a21 + a33 * rhs.a31,
			                 a31 * rhs.a12 + a32 * rhs.a22 + a33 * rhs.a32,
			                 a31 * rhs.a13 + a32 * rhs.a23 + a33 * rhs.a33
			                 );
		}
	}
}
