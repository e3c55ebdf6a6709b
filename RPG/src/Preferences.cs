/*
 * Static front for the current AccountPreferences held in instance. Most members read or write its
 * fields directly, so Load, SetToDefault or an outside assignment must set instance first. Load
 * reads Options.rvdata, then passes the stored scale and opacity values back through their setters
 * so they are clamped and the derived values recomputed; on any failure it falls back to defaults.
 * Save writes identical bytes to Options.rvdata and to a per-account file. The class also keeps
 * broadcast message ids with expiry times, the language choice and a table of screen sizes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RPG
{
	public static class Preferences
	{		
		private static float _baseInputScale = 1;
		/// <summary>
		/// Setting this recomputes inputScale from the current inputScaleX. For example,
		/// inputScaleX 12 with base 1.5 gives 1.2 * 1.5 = 1.8.
		/// </summary>
		public static float baseInputScale
		{
			get{ return _baseInputScale; }
			set{ _baseInputScale = value;
				instance.inputScale = (instance._inputScaleX / 10.0f) * _baseInputScale;
			}
		}

		public static bool run = false;
		public static int changeLog_last_timestamp = 0;

		#region User Account
		/// <summary>
		/// This is the current user id passed from the server.
		/// </summary>
		public static string user_id
		{
			get{
				return instance._user_id;
			}
		}
		#endregion

		/// <summary>
		/// Determine the right language OPTION. returns ENG or ITA.
		/// </summary>
		/// <returns>The to supported culture.</returns>
		public static String CultureToSupportedCulture()
		{
			string cult = CultureInfo.CurrentCulture.Name;
			// Any culture name starting with it, such as it-IT, maps to ita, and every other
			// culture maps to eng; both results are lowercase.
			if(cult.StartsWith("it")) return "ita";
			return "eng"; // eng is our default language.
		}

		#region All Languages
		/// <summary>
		/// all_languages, all_locales and all_language_names are parallel arrays read with the same
		/// index.
		/// </summary>
		public static string[] all_languages = new string[]{ "eng",  "ita",  "spa"};
		public static string[] all_locales   = new string[]{ "en",   "it",   "es"};
		public static string[] all_language_names = new string[]{ "English",  "Italian",  "Spanish"};
		public static string[] all_languages_beta = new string[]{ "none", "eng", "ita", "ger", "rus", "spa", "por", "fra", "chz", "pol"};
		public static string[] all_languages_beta_enabled = new string[]{ "none", "ger", "rus", "spa", "por", "fra", "pol"};
		public static string[] all_language_names_beta = new string[]{ "none", "English", "Italian", "German", "Russian", "Spanish", "Portoguese", "French", "Chinese", "Polish"};
		/// <summary>
		/// One more than the language count, to leave room for option 0, which follows the system
		/// culture.
		/// </summary>
		public static int max_languages = all_languages.Length + 1;

		public static string active_language_string
		{
			get{
				// A nonzero favored_language is 1-based into all_languages: 2 selects
				// all_languages[1], ita. Valid values run from 0 to 3.
				if(instance.favored_language == 0){
					return CultureToSupportedCulture();
				} else {
					return all_languages[instance.favored_language-1];
				}
			}
		}
		#endregion
		
		public static List<Point> resolutions = new List<Point>(new Point[]{
			// 0:mini
			new Point(768, 480),
			// 1:vga
			new Point(768, 448),
			// 2:wvga
			new Point(768, 480),
			// 3:hd
			new Point(1920, 1080),
			// 4
			new Point(1366, 768),
			// 5
			new Point(1280, 1024),
			// 6
			new Point(1680, 1050),
			// 7
			new Point(1600, 900),
			// 8
			new Point(1440, 900),
			// 9
			new Point(1024, 768),
			// 10
			new Point(1280, 800),
			// 11
			new Point(1920, 1200),
			// 12
			new Point(1360, 768),
			// 13
			new Point(1280, 720),
			// 14
			new Point(1152, 864),
			// 15
			new Point(2560, 1140),
			// 16
			new Point(1280, 768),
			// 17
			new Point(1280, 960),
			// 18
			new Point(1600, 1200),
			// 19:apple
			new Point(1024, 600),
			// 20
			new Point(800, 600),
			// 21
			new Point(640, 480),
			// 22:gameboy advance
			new Point(544, 416),
			// 23: Apple iPhone first gen
			new Point(480, 320)
		});

		public static AccountPreferences instance {get; set;}
		/// <summary>
		/// Replaces the whole ignore list, including any * entry, and saves at once.
		/// </summary>
		public static void clear_ignore_messages()
		{
			instance.broadcast_message_ignore = new SDictionary<string, DateTime>();
			Save ();
		}

		/// <summary>
		/// Each entry's DateTime marks when ignoring ends. A * entry silences every message until
		/// its time. Expired entries, whether * or the given id, are removed and saved as they are
		/// found. For example, * until 5 pm checked at 6 pm is removed, and the id's own entry is
		/// checked next.
		/// </summary>
		public static bool is_ignore_message(string message_id)
		{
			DateTime dt;
			
			if(instance.broadcast_message_ignore != null && instance.broadcast_message_ignore.TryGetValue("*", out dt)){
				if(DateTime.Now > dt) {
					remove_ignore ("*");
				} else {
					return true;
				}
			}
			
			if(instance.broadcast_message_ignore != null && instance.broadcast_message_ignore.TryGetValue(message_id, out dt))
			{
				if(DateTime.Now > dt) {
					remove_ignore (message_id);
				} else {
					return true;
				}
			}			
			return false;			
		}
		
		static void remove_ignore(string message_id)
		{
			instance.broadcast_message_ignore.Remove (message_id);
			Save ();
		}
		
		public static void ignore_message(string message_id, DateTime time)
		{
			// The list is created on first use, and the file is saved after each addition.
			if (instance.broadcast_message_ignore == null)
				instance.broadcast_message_ignore = new SDictionary<string, DateTime>();
						
			instance.broadcast_message_ignore.Add(message_id, time);
			
			Save ();
		}

		public static bool IsMuted {
				get{return instance._isMuted;}
				set{instance._isMuted = value; }
		}

		public static int DefaultKKeysCount {
			get{ return AccountPreferences.DefaultKKeys.Count; }
		}
		public static int DefaultBtnsCount {
			get{ return AccountPreferences.DefaultBtns.Count; }
		}

		#region Account IO
		const string ext = "rvdata";
		public static int account_number {
			get{return instance.account.account_number;}
			set{instance.account.account_number = value;}
		}
		public static string username {
			get{return instance.account.username;}
			set {instance.account.username=value;}
		}
		public static string password {
			get{return instance.account.password;}
			set {instance.account.password=value;}
		}
		public static string displayname {
			get{return instance.account.displayname;}
			set {instance.account.displayname=value;}
		}
		#endregion

		public static float overscanSizePercent {
			get{return instance.overscan_ratio;}
			set{instance.overscan_ratio = value;}
		}

		internal static void SetToDefault()
		{
			// Keeps an existing instance and resets its fields instead of replacing it, so an
			// instance left partly read by a failed load is reset in place.
			instance = instance ?? new AccountPreferences(0);
			instance.setToDefault();
			IsMuted = false;
		}
		
		/// <summary>
		/// Call this at the very beginning of the startup sequence in the Game class.
		/// </summary>
		public static bool Load()
		{
			try {
				try_load_options();

				// overwrite android size preferences
				instance.stretch = true;
				return true;
			} catch (System.Exception e){
				// Create an account just quick so that we can reload our preferences.
				SetToDefault();
				instance.stretch = true;				
				return false;
			}
		}
		
		/// <summary>
		/// Call this at the very end of the de-init sequence.
		/// </summary>
		public static void Save()
		{
			try {
				// Nothing is written while Btns is null. Any exception, including one from a null
				// instance, is swallowed, so a failed save gives no signal.
				if(instance.Btns != null) {
					try_save_options();
				}					
			} catch (System.Exception e) {
			} 
		}

		/// <summary>
		/// Avoids overwriting old options
		/// </summary>
		/// <value>The account folder.</value>
		public static string account_folder
		{
			get{
				// For example, account 3 gives Save_3.
				return String.Format("Save_{0}", account_number);
			}
		}
		
		/// <summary>
		/// Saves the options to options.ext.
		/// </summary>
		public static void try_save_options ()
		{
			// The shared Options file and the per-account copy get identical contents;
			// try_load_options reads back only the shared one.
			string[] opts = { "Options", "Options_" + account_number};
			foreach (String opt_name in opts) {
				string filename = String.Format("{0}.{1}",opt_name,ext);
				FileTools.Saves.DeleteFile (filename);
				
				// IO.File.OpenRead/IO.File.OpenWrite fails under Android.
				using (var stream = FileTools.Saves.CreateFile(filename)) {
					using (var writer = new BinaryWriter (stream)) {
						instance.binary_write (writer);
					}
				}
			}
		}

		internal static void try_load_options ()
		{
			string filename = String.Format("{0}.{1}","Options",ext);
			using (var reader = FileTools.Saves.OpenStreamBinaryRead(filename)) {
				// A fresh object is assigned before reading, so if binary_read throws, instance is
				// left partly filled rather than holding the old preferences.
				instance = new AccountPreferences(0);

				instance.binary_read (reader);
				// IsMuted is a plain self-assignment. The two setters below do the real work: they
				// clamp the read values and recompute inputScale and touchOpacity.
				IsMuted = instance._isMuted;
				inputScaleX = instance._inputScaleX;
				touchOpacityX = instance._touchOpacityX;
			}
		}
		
		public static int inputScaleX
		{
			get{ return instance._inputScaleX; }
			// Clamped to 5..15, so the scale factor is 0.5 to 1.5 times baseInputScale; a value of
			// 20 is stored as 15.
			set{ instance._inputScaleX = Math.Max(Math.Min(15,value),5);
				instance.inputScale = (instance._inputScaleX / 10.0f) * _baseInputScale;
			}
		}
		public static int touchOpacityX
		{
			get{ return instance._touchOpacityX; }
			set{ instance._touchOpacityX = Math.Max(Math.Min(10,value),3);
				// Clamped to 3..10, then mapped to a byte with integer math: 7 gives 1785 / 10 =
				// 178, 10 gives 255 and 3 gives 76.
				instance.touchOpacity = (byte)Math.Min(Math.Max(0,instance._touchOpacityX * 255/ 10),255);
			}
		}
	}
}
