using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace RPG
{
	/// <summary>
	/// Two modifications were added to the XNA ST ContentManager class:
	/// 
	/// 1) Allow us to limit the disposal of images by our Cache class.
	/// 2) Allow us to modify images by loading them dynamically.
	/// </summary>
	public class MyContentManager : ContentManager
	{
		bool disposed = false;
		bool preferCloudSync;

		public bool PrioritizeLocalContent = false;

		const string contentPrefix = ".";

		public MyContentManager (IServiceProvider serviceProvider, bool prefer_cloudsync) : base (serviceProvider)
		{
			this.preferCloudSync = prefer_cloudsync;
		}

		public MyContentManager (IServiceProvider serviceProvider, string rootDirectory, bool prefer_cloudsync) : base (serviceProvider, rootDirectory)
		{
			this.preferCloudSync = prefer_cloudsync;
		}

		/// <summary>
		/// Destructor... could be useful for text anayzing for memory leaks without having to step into or
		/// breakpoint.
		/// </summary>
		~MyContentManager ()
		{
			if (!disposed)
				Dispose (false);
		}

		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
			disposed = true;
		}

		public override T Load<T> (string assetName)
		{
			MC.preRegister ();
			string tocheck = RawAssetFile<T> (assetName);
			if (tocheck != null) {
				T raw = ReadRawAsset<T> (tocheck);
				MC.register (raw, tocheck);
				return raw;
			}

			T p = ReadAsset<T> (assetName, IgnoreDisposableAsset);
			MC.register (p, assetName);
			return p;
		}

		/// <summary>
		/// The downloaded .ogg/.wav or .png/.jpg file that stands for the asset, or null.
		/// </summary>
		string RawAssetFile<T> (string assetName)
		{
			String[] extensions;

			if (typeof(T) == typeof(Song) || typeof(T) == typeof(SoundEffect)) { // Song
				extensions = new string[]{".ogg", ".wav"};
			} else {
				if (typeof(T) == typeof(Texture2D))
					extensions = new string[]{ ".png", ".jpg" };
				else
					extensions = new string[]{ };
			}

			foreach (string extension in extensions) {
				string tocheck = Path.Combine (contentPrefix + RootDirectory, Path.GetDirectoryName (assetName), Path.GetFileNameWithoutExtension (assetName) + extension);
				if (FileTools.Content.FileExists (tocheck))
					return tocheck;
			}
			return null;
		}

		/// <summary>
		/// Reads a downloaded .png/.jpg, .wav or .ogg with MonoGame's own readers, since ReadAsset
		/// reads only XNB; an .ogg sound effect is decoded by NVorbis, as SoundEffect reads only WAV.
		/// </summary>
		T ReadRawAsset<T> (string fileName)
		{
			if (typeof(T) == typeof(Song))
				return (T)(object)Song.FromUri (fileName, new Uri (FileTools.Content.getWinPath (fileName)));
			using (Stream stream = FileTools.Content.OpenStreamRead (fileName)) {
				if (typeof(T) == typeof(SoundEffect))
					return (T)(object)(fileName.EndsWith (".ogg") ? ReadOgg (stream) : SoundEffect.FromStream (stream));
				var device = ((IGraphicsDeviceService)ServiceProvider.GetService (typeof(IGraphicsDeviceService))).GraphicsDevice;
				return (T)(object)Texture2D.FromStream (device, stream);
			}
		}

		static SoundEffect ReadOgg (Stream stream)
		{
			using (var vorbis = new NVorbis.VorbisReader (stream, false)) {
				float[] samples = new float[vorbis.TotalSamples * vorbis.Channels];
				int count = vorbis.ReadSamples (samples, 0, samples.Length);
				byte[] pcm = new byte[count * 2];
				for (int i = 0; i < count; i++) {
					short sample = (short)(MathHelper.Clamp (samples[i], -1f, 1f) * short.MaxValue);
					pcm[2 * i] = (byte)sample;
					pcm[2 * i + 1] = (byte)(sample >> 8);
				}
				return new SoundEffect (pcm, vorbis.SampleRate, (AudioChannels)vorbis.Channels);
			}
		}

		public T Load_Binary<T>(String folder, String assetName) where T : IBinarizable, new()
		{
			MC.preRegister ();
			
			assetName = Path.Combine (folder, assetName);
			
			T p;
			string preferredFilename = Path.Combine (contentPrefix + RootDirectory, assetName + ".bin");
			if (preferCloudSync && FileTools.Content.FileExists (preferredFilename))
				p = Load_Roaming_Binary<T>(preferredFilename);
			else
				p = XnaExtensions.Content_Load_Binary1<T> (assetName);
			MC.register (p, assetName);
			return p;
		}

		public T[] Load_BinaryA<T>(String folder, String assetName) where T : IBinarizable, new()
		{
			MC.preRegister ();
			assetName = Path.Combine (folder, assetName);

			T[] p;
			string preferredFilename = Path.Combine (contentPrefix + RootDirectory, assetName + ".bin");
			if (preferCloudSync && FileTools.Content.FileExists (preferredFilename))
				p = Load_Roaming_BinaryA<T>(preferredFilename);
			else
				p = XnaExtensions.Content_Load_Binary_D2<T> (assetName);
			MC.register (p, assetName);
			return p;
		}

		public static T Load_Roaming_Binary<T>(String filename) where T : IBinarizable, new()
		{
			using (System.IO.BinaryReader bytes = FileTools.Content.OpenStreamBinaryReadMemory(filename)) {
				T p = new T();
				p.binary_read(bytes);
				return p;
			}
		}

		public static T[] Load_Roaming_BinaryA<T>(String filename) where T : IBinarizable, new()
		{
			using (System.IO.BinaryReader bytes = FileTools.Content.OpenStreamBinaryReadMemory(filename)) {
				int length = bytes.ReadInt32 ();
				T[] p = new T[length];

				for (int i = 0; i < length; i++) {
					if (bytes.ReadBoolean()) {
						p[i] = new T();
						p[i].binary_read(bytes);
					}
				}
				return p;
			}
		}

		protected override System.IO.Stream OpenStream (string assetName)
		{
			string fileName = assetName;
			string assetName_noxnb = assetName;
			if (Path.HasExtension (assetName)) {
				assetName_noxnb = Path.ChangeExtension (assetName, null);
				if (assetName_noxnb.StartsWith (contentPrefix))
					assetName_noxnb = assetName_noxnb.Substring (1);
			} else {
				fileName = Path.Combine (RootDirectory, assetName + ".xnb");
			}
			
			if (PrioritizeLocalContent) {
				// only try to load from "Content/..." if the file can be loaded that way
				try {
					string pathToCheck = fileName;
					if (pathToCheck.StartsWith (contentPrefix)) {
						pathToCheck = pathToCheck.Substring (1);
					}
					if (pathToCheck.StartsWith (RootDirectory))
						pathToCheck = pathToCheck.Substring (RootDirectory.Length + 1);
					return base.OpenStream (Path.ChangeExtension (pathToCheck, null));
				} catch (Microsoft.Xna.Framework.Content.ContentLoadException) {
					// no modification? sure, fine.
				}
			}

			if (preferCloudSync && FileTools.Content.FileExists (fileName))
				return FileTools.Content.OpenStreamRead (fileName);
			else {
				return base.OpenStream (assetName_noxnb);
			}
		}

		/// <summary>
		/// This was MODIFED to check if the file is story in our binary container instead (and return
		/// an "invalid" filename).
		/// </summary>
		/// <returns>The path rooted.</returns>
		/// <param name="originalAssetName">Original asset name.</param>
		public string MakePathRooted (string originalAssetName)
		{
			if (FileTools.Content.FileExists (originalAssetName))
				return FileTools.Content.getWinPath (originalAssetName);
			else
				return Path.Combine (RootDirectory, originalAssetName);
		}

		/// <summary>
		/// This was MODIFIED to add an optional ignore function.
		/// </summary>
		/// <param name="disposable">Disposable.</param>
		void IgnoreDisposableAsset (IDisposable disposable) // originally DisposeAsset (makeThreadSafe = false)
		{
		}

		/// <summary>
		/// This was MODIFIED to make it accessible, and allow externals to provide their own
		/// Asset instead of calling ReadAsset. A downloaded texture is refilled from its own file,
		/// which MonoGame's ReloadAsset (XNB only) does not read.
		/// </summary>
		internal new void ReloadAsset<T> (string path, T asset)
		{
			string raw = RawAssetFile<T> (path);
			if (raw != null && asset is Texture2D texture) {
				using (Texture2D read = ReadRawAsset<Texture2D> (raw)) {
					Color[] pixels = new Color[read.Width * read.Height];
					read.GetData (pixels);
					texture.SetData (pixels);
				}
			} else
				base.ReloadAsset<T> (path, asset);
		}

		internal Song LoadSong(string path)
		{
			return this.Load<Song> (path);
		}
		
	}
}
