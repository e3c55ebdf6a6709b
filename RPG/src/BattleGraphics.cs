/*
 * Screen offsets for drawing one battler: pointer, face, shadow centre and shadow scale. They come
 * from a text row or a binary stream, and binary_write and binary_read move the name and eight
 * numbers in the same order.
 */
using System;
using Microsoft.Xna.Framework;

namespace RPG {
	public class BattleGraphics: IBinarizable {
		public string name;
		public Point PointerPosition = Point.Zero;
		public Point FacePosition = new Point(15,12);
		public Point ShadowCenter = new Point(-2,-5);
		public Vector2 ShadowScale = new Vector2(1f,1f);

		public BattleGraphics(){}
		/// <summary>
		/// Needs at least five cells. An empty cell keeps the field's default; otherwise "x;y" is
		/// split, so "4;-2" gives PointerPosition (4,-2).
		/// </summary>
		public BattleGraphics(string[] data) {
			name = data[0];
			if(data[1] != "") {
				string[] xy = data[1].Split(';');
				PointerPosition = new Point(Int32.Parse(xy[0]), Int32.Parse(xy[1]));
			}
			if(data[2] != "") {
				string[] xy = data[2].Split(';');
				FacePosition = new Point(Int32.Parse(xy[0]), Int32.Parse(xy[1]));
			}
			if(data[3] != "") {
				string[] xy = data[3].Split(';');
				ShadowCenter = new Point(Int32.Parse(xy[0]), Int32.Parse(xy[1]));
			}
			if(data[4] != "") {
				string[] x_y = data[4].Split(';');
				// Scale uses the invariant culture, so "1.5;0.5" parses whatever the device
				// locale.
				ShadowScale = new Vector2(Single.Parse(x_y[0], System.Globalization.CultureInfo.InvariantCulture), Single.Parse(x_y[1], System.Globalization.CultureInfo.InvariantCulture));
			}

		}
		/// <summary>
		/// name must be set first; the parameterless constructor leaves it null, which BinaryWriter
		/// rejects.
		/// </summary>
		public void binary_write(global::System.IO.BinaryWriter bw) {
			bw.Write(name);
			bw.Write(PointerPosition.X);
			bw.Write(PointerPosition.Y);
			bw.Write(FacePosition.X);
			bw.Write(FacePosition.Y);
			bw.Write(ShadowCenter.X);
			bw.Write(ShadowCenter.Y);
			bw.Write(ShadowScale.X);
			bw.Write(ShadowScale.Y);
		}
		public void binary_read(global::System.IO.BinaryReader br) {
			name = br.ReadString();
			Int32 PointerX = br.ReadInt32();
			Int32 PointerY = br.ReadInt32();
			PointerPosition = new Point(PointerX, PointerY);
			Int32 FaceX = br.ReadInt32();
			Int32 FaceY = br.ReadInt32();
			FacePosition = new Point(FaceX, FaceY);
			Int32 ShadowCenterX = br.ReadInt32();
			Int32 ShadowCenterY = br.ReadInt32();
			ShadowCenter = new Point(ShadowCenterX, ShadowCenterY);
			Single ShadowScaleX = br.ReadSingle();
			Single ShadowScaleY = br.ReadSingle();
			ShadowScale = new Vector2(ShadowScaleX, ShadowScaleY);
		}
	}
}
