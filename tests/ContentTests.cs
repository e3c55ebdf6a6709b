using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using RPG;
using Xunit;

namespace Tests
{
	/// <summary>The real start, run for one frame on a fresh device folder: a GraphicsDevice, Cache, sound and storage as the game wires them.</summary>
	public class GameFixture
	{
		public RPGGame Game;

		public GameFixture()
		{
			Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", TempDir.Make());
			UiThread.Run(() =>
			{
				ExceptionSupport.Activity = new Android.App.Activity();
				Game = new RPGGame("127.0.0.1:" + ServerFixture.FreePort());
				Game.RunOneFrame();
				UiThread.Keep(Game);
			});
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count; i++)
				Game.RunOneFrame();
		}
	}

	public class ContentTests : IClassFixture<GameFixture>
	{
		readonly GameFixture fixture;
		public ContentTests(GameFixture fixture) { this.fixture = fixture; }

		static readonly Color[] pattern = { Color.Red, Color.Lime, Color.Blue, Color.Transparent };

		/// <summary>Places a file in the downloaded-content folder, where MyContentManager looks for raw assets.</summary>
		static void Download(string asset, byte[] data)
		{
			using (var s = FileTools.Content.CreateFile(Path.Combine(".Content", asset)))
				s.Write(data);
		}

		static byte[] Png()
		{
			var t = new Texture2D(Cache.Device, 2, 2);
			t.SetData(pattern);
			using (var ms = new MemoryStream())
			{
				t.SaveAsPng(ms, 2, 2);
				return ms.ToArray();
			}
		}

		/// <summary>A tenth of a second of 16-bit mono PCM.</summary>
		static byte[] Wav()
		{
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			short[] samples = Enumerable.Range(0, 2205).Select(i => (short)(8000 * Math.Sin(i * 0.125))).ToArray();
			w.Write("RIFF".ToCharArray()); w.Write(36 + samples.Length * 2); w.Write("WAVEfmt ".ToCharArray());
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(22050); w.Write(44100); w.Write((short)2); w.Write((short)16);
			w.Write("data".ToCharArray()); w.Write(samples.Length * 2);
			foreach (var s in samples) w.Write(s);
			return ms.ToArray();
		}

		/// <summary>The half second of tone that the tests keep in data/.</summary>
		static byte[] Ogg()
		{
			return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", "tone.ogg"));
		}

		static Color[] Pixels(Texture2D t)
		{
			var c = new Color[t.Width * t.Height];
			t.GetData(c);
			return c;
		}

		[Fact]
		public void DownloadedAndShippedContentLoadThroughTheCache()
		{
			UiThread.Run(() =>
			{
				Download("Graphics/System/dot.png", Png());
				Download("Audio/SE/beep.wav", Wav());
				Download("Audio/BGM/tone.ogg", Ogg());
				var dot = Cache.System("dot");
				Assert.Equal(new[] { 2, 2 }, new[] { dot.Width, dot.Height });
				Assert.Equal(pattern, Pixels(dot));
				Assert.Same(dot, Cache.System("dot"));
				Assert.Equal(2205, (int)(Cache.SE("Audio/SE/beep").Duration.TotalSeconds * 22050 + 0.5));
				Assert.True(Cache.BGM("Audio/BGM/tone").Duration > TimeSpan.Zero);
				Assert.Null(Cache.BGM("Audio/BGM/none"));
				Download("Audio/SE/chime.ogg", Ogg());
				Assert.Equal(0.5, Cache.SE("Audio/SE/chime").Duration.TotalSeconds, 2);

				// XNB from the title container
				var eve = Cache.Content.Load<Texture2D>("Graphics/eve");
				Assert.Equal(new Color[] { Color.Transparent }, Pixels(eve));
				// a downloaded XNB wins over the shipped one, unless local content is put first
				var xnb = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Content", "Graphics", "eve.xnb"));
				File.WriteAllBytes(Path.Combine(AppContext.BaseDirectory, "Content", "Graphics", "shipped.xnb"), xnb);
				xnb[xnb.Length - 4] = xnb[xnb.Length - 1] = 255;
				using (var s = FileTools.Content.CreateFile("Content/Graphics/shipped.xnb"))
					s.Write(xnb);
				Assert.Equal(Color.Red, Pixels(Cache.Content.Load<Texture2D>("Graphics/shipped"))[0]);
				Cache.PrioritizeLocalContent = true;
				Assert.Equal(Color.Transparent, Pixels(Cache.Content.Load<Texture2D>("Graphics/shipped"))[0]);
				Cache.PrioritizeLocalContent = false;
				// a missing picture falls back to the missing texture, a missing battler to Scheletro_01
				Assert.Same(Cache.TextureMissing, Cache.Picture("nothing"));
				Assert.Contains("Graphics/Pictures/nothing", Cache.MissingFiles);
				Download("Graphics/Battlers/Scheletro_01.png", Png());
				Assert.Equal(pattern, Pixels(Cache.Battler("nobody", 0)));
				// a character found only among the battlers, a missing face shown as the "Missing" one
				Assert.Same(Cache.Battler("Scheletro_01", 0), Cache.Character("Scheletro_01", out bool fromBattlers));
				Assert.True(fromBattlers);
				Download("Graphics/Faces/Missing.png", Png());
				Assert.Equal(pattern, Pixels(Cache.Face("nobody")));
				Assert.Null(Cache.Font("nofont"));
			});
		}

		[Fact]
		public void MapsAndDictionariesLoadFromContentFiles()
		{
			UiThread.Run(() =>
			{
				var map = new RPG.Map(3, 2) { bgm = new BGM("", 100, 100), bgs = new BGS("", 100, 100), map_id = 7 };
				using (var s = FileTools.Content.CreateFile(".Content/Maps/0/Map007.bin"))
					map.binary_write(new BinaryWriter(s));
				var loaded = Cache.Map(7);
				Assert.Equal(new[] { 7, 3, 2 }, new[] { loaded.map_id, loaded.width, loaded.height });
				Assert.Null(Cache.Map(8));
				Assert.Equal(new[] { 16, 512 }, new[] { Cache.Map(1000).width, Cache.Map(1000).height });
				Assert.Equal(new RPG.Map(5).width, Cache.Map(1005).width);

				// a dictionary downloaded wins; a missing one falls back to the shipped one in the title container
				var dict = new LocalDictionary { { "hello", new[] { "ciao" } } };
				FileTools.Content.writeToFile(".Content/ita.bin", dict);
				Assert.Equal("ciao", Cache.LoadDictionary("ita")["hello"][0]);
				string shipped = Path.Combine(AppContext.BaseDirectory, "Content", "eng.bin");
				using (var s = File.Create(shipped))
					new LocalDictionary { { "hello", new[] { "hello" } } }.binary_write(new BinaryWriter(s));
				Assert.Equal("hello", Cache.LoadDictionary("spa", "eng")["hello"][0]);
				Assert.Equal("hello", XnaExtensions.Content_Load_Binary1<LocalDictionary>("eng")["hello"][0]);
				Assert.ThrowsAny<Exception>(() => Cache.LoadDictionary("spa"));

				using (var s = File.Create(Path.Combine(AppContext.BaseDirectory, "Content", "maps.bin")))
				{
					var w = new BinaryWriter(s);
					w.Write(2); w.Write(false); w.Write(true); map.binary_write(w);
				}
				var maps = Cache.Content.Load_BinaryA<RPG.Map>("", "maps");
				Assert.Null(maps[0]);
				Assert.Equal(7, maps[1].map_id);
			});
		}

		[Fact]
		public void ImagesAreHueShiftedFlashedSavedAndReleased()
		{
			UiThread.Run(() =>
			{
				Download("Graphics/Battlers/slime.png", Png());
				// at 120 degrees the first column of ModifyHue's matrix is (0.004, 0.196, 1.001): red becomes (1, 49, 255)
				var shifted = Pixels(Cache.Battler("slime", 120));
				Assert.Equal(new Color(1, 49, 255, 255), shifted[0]);
				Assert.Equal(pattern[3].A, shifted[3].A);
				Assert.Equal(pattern, Pixels(Cache.Battler("slime", 0)));

				var flash = Pixels(Cache.Flash(Cache.Battler("slime", 0)));
				Assert.Equal(new[] { Color.White, Color.White, Color.White, Color.Transparent }, flash);
				// the HSV path wraps a hue pushed below 0: red at -120 degrees is blue
				var target = new RenderTarget2D(Cache.Device, 2, 2);
				ImageTools.ModifyHue_Cpu(-120, Cache.Battler("slime", 0), ref target);
				Assert.Equal(Color.Blue, Pixels(target)[0]);

				var big = TextureFactory.MakeTexture(Cache.Device, 8, 8, "test");
				big.SetData(Enumerable.Repeat(Color.Orange, 64).ToArray());
				XnaExtensions.SavePng(FileTools.Saves, "shot", big);
				var small = XnaExtensions.LoadPng(FileTools.Saves, "shot", Cache.Device);
				Assert.Equal(new[] { 2, 2 }, new[] { small.Width, small.Height });
				Assert.All(Pixels(small), c => Assert.Equal(Color.Orange, c));
				Assert.Null(XnaExtensions.LoadPng(FileTools.Saves, "none", Cache.Device));

				// released and stepped resources leave the cache
				var slime = Cache.Battler("slime", 0);
				Download("Graphics/Battlers/slime10.png", Png());
				var slime10 = Cache.Battler("slime10", 0);
				Cache.ReleaseFile("Graphics/Battlers", "slime");
				Assert.True(slime.IsDisposed);
				Assert.False(slime10.IsDisposed);

				// a resumed game refills a downloaded texture from its file
				foreach (var cached in new[] { Cache.Faces, Cache.Characters, Cache.Pictures, Cache.Systems, Cache.Animations, Cache.Battlers, Cache.Parallaxes, Cache.Fonts })
					cached.Clear();
				slime10 = Cache.Battler("slime10", 0);
				slime10.SetData(new Color[4]);
				Cache.OnGameResumed();
				Assert.Equal(pattern, Pixels(slime10));
				Cache.System("dot2");
				Assert.True(Cache.Systems.ContainsKey("dot2_0"));
				Cache.ClearSystem();
				Cache.ClearSystem();
				Assert.False(Cache.Systems.ContainsKey("dot2_0"));
				Cache.Picture("p");
				var hued = Cache.Battler("slime10", 60);
				var flashed = Cache.Flash(slime10);
				Cache.Step();
				Assert.True(Cache.Pictures.ContainsKey("p_0"));
				Cache.Step();
				Assert.False(Cache.Pictures.ContainsKey("p_0"));
				// the textures the cache made itself are disposed as they leave it
				Assert.True(hued.IsDisposed && flashed.IsDisposed);
				Assert.False(slime10.IsDisposed);
				// a resource kept from disposal is collected without ending the process
				Unkept();
				GC.Collect();
				GC.WaitForPendingFinalizers();

				// MC disposes queued textures one per update
				MC.Dispose(big, false);
				Assert.False(big.IsDisposed);
				fixture.Frames(1);
				Assert.True(big.IsDisposed);
			});
		}

		[Fact]
		public void CuesPlayThroughTheSoundManager()
		{
			UiThread.Run(() =>
			{
				Download("Audio/SE/Cursor.wav", Wav());
				Download("Audio/BGM/song.ogg", Ogg());
				Download("Audio/ME/fanfare.ogg", Ogg());
				var sound = AudioFile.Sound;
				sound.MusicVolume_100 = 100;
				sound.SoundVolume_100 = 100;

				sound.play_cursor();
				Assert.True(Cache.SElist.ContainsKey("Cursor"));
				Download("Audio/SE/bell.ogg", Ogg());
				new SE(new BinaryReader(new MemoryStream(Cue("bell")))).play();
				Assert.True(Cache.SElist.ContainsKey("bell"));
				Assert.Equal(SoundState.Playing, Playing(sound, "SE").State);

				var bgm = new BGM("song", 100, 100);
				bgm.play();
				fixture.Frames(1);
				Assert.Equal(MediaState.Playing, MediaPlayer.State);
				var song = MediaPlayer.Queue.ActiveSong;
				Assert.Same(bgm, sound.LastBGM);
				new BGM("song", 100, 100).play();
				Assert.Same(bgm, sound.LastBGM);

				// an ME interrupts the BGM, which comes back once the ME has ended
				new ME(new BinaryReader(new MemoryStream(Cue("fanfare")))).play();
				Assert.NotSame(song, MediaPlayer.Queue.ActiveSong);
				for (int i = 0; i < 200 && MediaPlayer.Queue.ActiveSong != song; i++)
					fixture.Frames(1);
				Assert.Same(song, MediaPlayer.Queue.ActiveSong);
				Assert.Equal(MediaState.Playing, MediaPlayer.State);

				BGM.Pause();
				Assert.Equal(MediaState.Paused, MediaPlayer.State);
				BGM.Unpause();
				Assert.Equal(MediaState.Playing, MediaPlayer.State);

				// volumes follow the exponential curve; muting stops the music, unmuting restarts it
				sound.MusicVolume_100 = 50;
				Assert.Equal((Math.Pow(2, -2.5) - 0.03) * 1.03, MediaPlayer.Volume, 3);
				Preferences.IsMuted = true;
				fixture.Frames(1);
				Assert.Equal(0, sound.MusicVolume_100);
				Assert.Equal(MediaState.Stopped, MediaPlayer.State);
				Preferences.IsMuted = false;
				fixture.Frames(1);
				Assert.Equal(MediaState.Playing, MediaPlayer.State);

				// a fade lowers the volume frame by frame, then stops the BGM
				sound.MusicVolume_100 = 100;
				float before = MediaPlayer.Volume;
				BGM.fade(160);
				Assert.Null(sound.LastBGM);
				fixture.Frames(3);
				Assert.True(MediaPlayer.Volume < before);
				fixture.Frames(10);
				Assert.False(sound.BGMfading);
				Assert.Equal(MediaState.Stopped, MediaPlayer.State);

				// a BGS fade runs its factor from 1 to 0: volume 50 at half the fade time is calc_exp(0.5 * 0.5)
				Download("Audio/BGS/wind.wav", Wav());
				new BGS(new BinaryReader(new MemoryStream(Cue("wind")))) { volume = 50 }.play();
				Assert.Equal((Math.Pow(2, -2.5) - 0.03) * 1.03, Playing(sound, "BGS").Volume, 3);
				BGS.fade(32);
				fixture.Frames(1);
				Assert.Equal((Math.Pow(2, -3.75) - 0.03) * 1.03, Playing(sound, "BGS").Volume, 3);
				// at volume 0 the fade ends too
				new BGS(new BinaryReader(new MemoryStream(Cue("wind")))) { volume = 0 }.play();
				BGS.fade(32);
				fixture.Frames(3);
				Assert.Null(Playing(sound, "BGS"));

				// clearing the memory empties every cache, fonts included, before the content is unloaded
				Cache.Font("nofont");
				Cache.MEMCLR();
				Assert.Empty(Cache.SElist);
				Assert.Empty(Cache.Fonts);
			});
		}

		static void Unkept()
		{
			new Resource("kept", "Pictures", null) { Disposable = false };
		}

		static SoundEffectInstance Playing(SoundManager sound, string cue)
		{
			return (SoundEffectInstance)typeof(SoundManager).GetField(cue, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sound);
		}

		static byte[] Cue(string name)
		{
			var ms = new MemoryStream();
			new AudioFile(name, 100, 100).binary_write(new BinaryWriter(ms));
			return ms.ToArray();
		}
	}
}
