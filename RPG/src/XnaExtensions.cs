/*
 * Extension and helper methods that move XNA colors, textures and binarizable records between
 * memory and binary streams. Colors go through their 32-bit packed value. Textures are stored as a
 * width, a height and raw RGBA bytes; SavePng keeps only every fourth pixel on each axis, so
 * LoadPng rebuilds a quarter-size image. Content files are copied whole into a memory stream
 * before a record or a count-prefixed array is read from it.
 */
using System;

using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public static class XnaExtensions {

	// BINARY READ / WRITE -----
	// Color
	public static Color ReadColor(this BinaryReader br) {
		uint packedValue = br.ReadUInt32();

		// Each shift pair isolates one byte. Shifting left drops the higher bytes and shifting
		// right by 24 drops the lower ones, so R is the lowest byte and A the highest, the layout
		// binary_write stores.
		byte r = (byte)((packedValue << 24) >> 24);
		byte g = (byte)((packedValue << 16) >> 24);
		byte b = (byte)((packedValue << 8) >> 24);
		byte a = (byte)((packedValue) >> 24);
		
		return new Color(r, g, b, a);
	}
	public static void binary_write(this Color col, BinaryWriter bw) {
		bw.Write(col.PackedValue);
	}

	// packed png / Texture2D
	public static Texture2D LoadPng(FileManager fileManager, string name, GraphicsDevice device) {
		Texture2D t = null;

		// A missing file yields null rather than an exception, so callers must check the result.
		if (fileManager.FileExists(name + ".bin")) {
			using(MemoryStream fs = new MemoryStream(1024 * 1024 / 2)) {
				using(Stream source = fileManager.OpenStreamRead(name + ".bin")) {
					source.CopyTo(fs);
					fs.Position = 0;
				}
					
				BinaryReader br = new BinaryReader(fs);
				var w = br.ReadInt32();
				var h = br.ReadInt32();
				t = new Texture2D(device, w, h);
				Color[] colors = new Color[w * h];
				for(int i = 0; i < w * h; i++) {
					colors[i] = new Color(br.ReadByte(), br.ReadByte(), br.ReadByte(), br.ReadByte());
				}

				t.SetData(colors);
			}
		}
		
		return t;
	}
	
	public static void SavePng(FileManager fileManager, string name, Texture2D t) {
		using(MemoryStream fs = new MemoryStream(1024 * 1024 / 2)) {
			BinaryWriter bw = new BinaryWriter(fs);

			// Sizes are rounded up to match the loops below, which step by four: a width of 10
			// gives (10+3)/4 = 3 and samples columns 0, 4 and 8.
			bw.Write((t.Width + 3) / 4);
			bw.Write((t.Height + 3) / 4);
			Color[] TextureData = new Color[t.Width * t.Height];
			t.GetData(TextureData);
			for(int i = 0; i < t.Height; i+=4) {
				for(int j = 0; j < t.Width; j+=4) {
					bw.Write(TextureData[j + i * t.Width].R);
					bw.Write(TextureData[j + i * t.Width].G);
					bw.Write(TextureData[j + i * t.Width].B);
					bw.Write(TextureData[j + i * t.Width].A);
				}
			}

			using(Stream dest = fileManager.OpenStreamWrite(name + ".bin")) {
				fs.Position = 0;
				fs.CopyTo(dest);
			}
		}
	}

	// binary
	public static T Content_Load_Binary1<T>(string filename) where T : IBinarizable, new() {
		using(Stream s = TitleContainer.OpenStream("Content/" + filename + ".bin")) {
			using(MemoryStream ms = new MemoryStream(1024 * 1024 / 2)) {
				s.MyCopyTo(ms);
				ms.Position = 0;
				BinaryReader br = new BinaryReader(ms);
				T newone = new T();
				newone.binary_read(br);
				return newone;
			}
		}
	}
	
	public static T[] Content_Load_Binary_D2<T>(string filename) where T : IBinarizable, new() {
		using(Stream s = TitleContainer.OpenStream("Content/" + filename + ".bin")) {
			using(MemoryStream ms = new MemoryStream(1024 * 1024 / 2)) {
				s.MyCopyTo(ms);
				ms.Position = 0;
				BinaryReader br = new BinaryReader(ms);
				int size = br.ReadInt32();
				T[] value = new T[size];
				for(int i = 0;i < size;i++) {
					// Each slot carries a presence flag, and slots flagged false stay null in the
					// returned array.
					if (br.ReadBoolean()) {
						value[i] = new T();
						value[i].binary_read(br);
					}
				}

				return value;
			}
		}
	}
}
