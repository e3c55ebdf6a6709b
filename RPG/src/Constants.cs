/*
 * Holds device and feature settings as static fields and persists them to DeviceSettings.bin
 * through FileTools.Saves. Load reads the file if it can and then derives the four public feature
 * booleans from the EnabledFeatures flags; Save does the reverse, rebuilding the flags from those
 * booleans before writing. ToggleFeature changes one flag and, outside a Save, refreshes the
 * booleans and saves at once.
 */
using Common;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace RPG
{
	/// <summary>
	/// Platform-specific constants and features.
	/// </summary>
	public static class Constants
	{
	
		public static bool developer_mode_enabled = false;


		public static bool respect_tilesafe = false;

		/// <summary>
		/// HARDWARE
		/// The device supports HW scaling. 
		/// </summary>
		public static bool DeviceHasHWScaling = false;
		
		/// <summary>
		/// Disables advertising banners also on mobile version.
		/// </summary>
		public static bool disable_advertising_banners = false;
		

		/// <summary>
		/// MEMORY
		/// Some tradeoffs to reduce memory use.
		/// </summary>
		public static bool PreferMemoryOverPerformance = true;
		public static bool _lowMemory = false;
		
		public static int beta_content = 0;

		/// <summary>
		/// Bit flags behind FrameBufferScaling, MenuBack, Lighting and MaxiTiles; only the low
		/// eight bits are written to disk.
		/// </summary>
		private static Features EnabledFeatures = Features.All;
		
		public static bool FrameBufferScaling;
		public static bool MenuBack;
		public static bool Lighting;
		public static bool MaxiTiles;
		
		public static bool IsLowMemory
		{
			get { return _lowMemory; }
			set { _lowMemory = value; }
		}
		
		public static int current_endpoint_index = 0;
		
		public static string[] web_endpoints = new string[0];
		private static string default_web_endpoint = "endpoint.example";
		
		public static bool FileAccessPermitted = false;
		
		public static void reset()
		{
			beta_content = 0;
			developer_mode_enabled = false;
			DeviceHasHWScaling = false;
			PreferMemoryOverPerformance = true; 
			IsLowMemory = false; 
			EnabledFeatures = Features.MenuBack | Features.FrameBufferScaling | Features.MaxiTiles;
		}
		
		public static void binary_write(BinaryWriter bw)
		{
			// Layout: feature byte widened to int, two booleans, beta_content, endpoint index,
			// endpoint count, then each endpoint string; binary_read expects the same order.
			bw.Write((int)((byte)EnabledFeatures));
			
			bw.Write(PreferMemoryOverPerformance);
			bw.Write(IsLowMemory);
			bw.Write(beta_content);
			
			bw.Write(current_endpoint_index);
			bw.Write(web_endpoints.Length);
			foreach (string st in web_endpoints)
				bw.Write(st);
		}
		public static void binary_read(BinaryReader br)
		{
			EnabledFeatures = (Features) (byte) br.ReadInt32();
			
			PreferMemoryOverPerformance = br.ReadBoolean();
			_lowMemory = br.ReadBoolean();
			beta_content = br.ReadInt32();			
			// Endpoint fields are read under a try, so a file that ends after beta_content still
			// yields the settings before it.
			try
			{
			current_endpoint_index = br.ReadInt32();
			web_endpoints = new string[br.ReadInt32()];
			for (int j=0;j<web_endpoints.Length;j++)
				web_endpoints[j] = br.ReadString();	
			}
			catch {}
		}
		
		public static string current_endpoint
		{
			get
			{
				// Any index outside web_endpoints, including any index when the array is empty,
				// gives default_web_endpoint.
				if (current_endpoint_index >= 0 && current_endpoint_index < web_endpoints.Length)
					return web_endpoints[current_endpoint_index];
				else
					return default_web_endpoint;
			}
		}
		
		public static void ToggleFeature(Features feature, bool enable)
		{
			if (enable) EnabledFeatures |= feature;
			else
			EnabledFeatures &= Features.All ^ feature;
			
			// Save calls back into this method with saving set, which skips the nested update and
			// Save.
			if (!saving)
			{
				update_constants();
				Save();
			}
		}
		static bool saving = false;
		
		public static void Load()
		{
			try
			{
				using (BinaryReader br = FileTools.Saves.OpenStreamBinaryRead("DeviceSettings.bin"))
				{
					binary_read(br);
				}
			}
			catch
			{ }
			// Runs even when reading fails, so the booleans reflect EnabledFeatures either way.
			update_constants();
		}
		private static void update_constants()
		{
			FrameBufferScaling = EnabledFeatures.HasFlag(Features.FrameBufferScaling);
			MenuBack = EnabledFeatures.HasFlag(Features.MenuBack);
			Lighting = EnabledFeatures.HasFlag(Features.Lighting);
			MaxiTiles = EnabledFeatures.HasFlag(Features.MaxiTiles);
		}
		
		public static void Save()
		{
			saving = true;
			// Here the public booleans are the source: each call copies one into EnabledFeatures.
			ToggleFeature(Features.FrameBufferScaling, FrameBufferScaling);
			ToggleFeature(Features.MenuBack, MenuBack);
			ToggleFeature(Features.Lighting, Lighting);
			ToggleFeature(Features.MaxiTiles, MaxiTiles);
			
			try
			{
				using (Stream stream = FileTools.Saves.CreateFile("DeviceSettings.bin"))
				{
					BinaryWriter bw = new BinaryWriter(stream);
					binary_write(bw);
					
					bw.Dispose();
				}
			}
			catch
			{ }
			
			saving = false;
		}
		
		public static InputMode EnabledInputs = InputMode.All;
		
		public const SurfaceFormat favoriteSurfaceFormat = SurfaceFormat.Color;
	}
}
