/*
 * Holds four float tone channels, 1 by default, saved and loaded in a fixed binary order, and
 * turns them, as signed amounts on a 0–255 scale, into MonoGame vectors and colours for drawing.
 */
using System;
using System.IO;

namespace RPG
{
	[Serializable, Android.Runtime.Preserve(AllMembers=true)]
	public class MyTone: IBinarizable
	{
		/// <summary>
		/// binary_read expects these four singles in this same order.
		/// </summary>
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(red);
			bw.Write(green);
			bw.Write(blue);
			bw.Write(gray);
		}
		public float red = 1f;
		public float green = 1f;
		public float blue = 1f;
		public float gray = 1f;

		public MyTone() {}

		public MyTone(float red, float green, float blue, float gray)
		{
			this.red = red;
			this.green = green;
			this.blue = blue;
			this.gray = gray;
		}

		public MyTone(BinaryReader br) { binary_read(br);}

		public void binary_read(BinaryReader br)
		{
			red = br.ReadSingle();
			green = br.ReadSingle();
			blue = br.ReadSingle();
			gray = br.ReadSingle();
		}
		
		public override bool Equals (object target) {
			if(target != null && target.GetType () == typeof(MyTone)){
				MyTone t2 = (MyTone)target;
				return t2.red == red && t2.green == green && t2.blue == blue && t2.gray == gray;
			}
			return false;
		}
		public void copy(MyTone tone) {
			blue = tone.blue;
			red = tone.red;
			gray = tone.gray;
			green = tone.green;
		}
		/// <summary>
		/// True only when all four channels are zero; the field defaults of 1 do not count.
		/// </summary>
		public bool isDefault {
			get {
				if(red != 0) return false;
				if(green != 0) return false;
				if(blue != 0) return false;
				if(gray != 0) return false;
				return true;
			}
		}


		public override int GetHashCode ()
		{
			return HashCode.Combine (red, green, blue, gray);
		}
		public Microsoft.Xna.Framework.Vector4 ToVector4()
		{
			// Gray becomes W, and every component is divided by 255, so 255 maps to 1.
			return new Microsoft.Xna.Framework.Vector4(red,green,blue,gray) / 255.0f;
		}
		public void toColors(out Microsoft.Xna.Framework.Color colorPlus, out Microsoft.Xna.Framework.Color colorMinus){

			// Positive channels feed colorPlus and negative magnitudes feed colorMinus, with gray
			// unused; alpha is 255 only if some channel is nonzero, so red -51 gives an opaque
			// colorMinus with red 0.2.
			colorPlus = new Microsoft.Xna.Framework.Color(red>0 ? red / 255.0f : 0, green>0 ? green / 255.0f : 0, blue>0 ? blue / 255.0f : 0, 0);
			if(colorPlus.ToVector3().Length() > 0f) colorPlus.A = 255;
			colorMinus = new Microsoft.Xna.Framework.Color(red<0 ? -red / 255.0f : 0, green<0 ? -green / 255.0f : 0, blue<0 ? -blue / 255.0f : 0, 0);
			if(colorMinus.ToVector3().Length() > 0f) colorMinus.A = 255;
		}
		public Microsoft.Xna.Framework.Vector4 toAlphaMultiplyColor(){
			Microsoft.Xna.Framework.Vector4 col = Microsoft.Xna.Framework.Vector4.One;
			//долго-нудно следим за знаками
			if(red == green && red == blue) {
				if( red > 0) {
					return col;
				}
				else{
					col.X = 1f + red / 256f;
					col.Y = 1f + red / 256f;
					col.Z = 1f + red / 256f;				
				}
				
			}else if( red > green && red > blue) {
				if (red < 0) {
					col.X = 1f + red / 256f;
					col.Y = 1f + green / 256f;
					col.Z = 1f + blue / 256f;
				}else{
					col.X = 1f; 
					col.Y = 1f - (red - green) / 256f;
					col.Z = 1f - (red - blue) / 256f;
				}

			}else if(green > blue){
				if(green < 0) {
					col.X = 1f + red / 256f;
					col.Y = 1f + green / 256f;
					col.Z = 1f + blue / 256f;
				}else{
					col.X = 1f - (green - red) / 256f;
					col.Y = 1f;
					col.Z = 1f - (green - blue) / 256f;
				}
			}else{
				if(blue < 0) {
					col.X = 1f + red / 256f;
					col.Y = 1f + green / 256f;
					col.Z = 1f + blue  / 256f;
				}else{
					col.X = 1f - (blue - red) / 256f;
					col.Y = 1f - (blue - green) / 256f;
					col.Z = 1f;
				}
			}
			return col;


		}
	}
}
