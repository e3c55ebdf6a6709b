/*
 * Holds per-account display, sound, language, touch and control settings together with their
 * AccountData, and keeps them in one binary layout. binary_write and binary_read walk the same
 * fields in the same order, with the account record embedded midway. The last four fields are read
 * only while bytes remain, so shorter files still load. Key and button maps are stored as bare
 * values and rebuilt against the static default tables, so the maps must be filled by setToDefault
 * or binary_read before any write.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace RPG{
public class AccountPreferences: IBinarizable
{
	public Boolean check_online_messages = true;
	public Boolean stretch = true;
	public Int32 favored_language = 0;
	/// <summary>
	/// Starts null; binary_write needs a value, which setToDefault and the recovery path of
	/// binary_read supply.
	/// </summary>
	public string _user_id = default;
	public Int32 resolution = 0;
	public Int32 resX = 768;
	public Int32 resY = 480;
	public Boolean CutWidth = true;
	public Boolean prompt_register_request = true;
	public global::System.DateTime last_daily_register_request = System.DateTime.MinValue;
	
	public Single overscan_ratio;
	public Int32 _inputScaleX = 10;
	public Int32 _touchOpacityX = 10;
	/// <summary>
	/// touchOpacity and inputScale are outside the stored layout, so a new object keeps their
	/// initializers.
	/// </summary>
	public byte touchOpacity = 255;
	public const Int32 touchModes = 3;
	public TouchMode touchMode = TouchMode.OneFinger;

	public Boolean showChangeLog = true;

	public SDictionary<string,System.DateTime> broadcast_message_ignore;

	public Boolean _isMuted;
	public Boolean fullscreen = false;
	public Single inputScale = 1.0f;
	public Dictionary<string,Keys> KKeys;
	public static Dictionary<string,Keys> DefaultKKeys;
	public Dictionary<string,Buttons> Btns;
	public static Dictionary<string,Buttons> DefaultBtns;
	
	public AccountData account;

	/// <summary>
	/// binary_read walks these keys, consuming one stored integer per entry, so the entry count
	/// here fixes how many values it reads.
	/// </summary>
	static AccountPreferences() {
		DefaultKKeys = new Dictionary<string,Keys>();
		DefaultKKeys.Add("LEFT", Keys.Left);
		DefaultKKeys.Add("RIGHT", Keys.Right);
		DefaultKKeys.Add("UP", Keys.Up);
		DefaultKKeys.Add("DOWN", Keys.Down);
		DefaultKKeys.Add("RUN", Keys.A);
		DefaultKKeys.Add("BACK/MENU", Keys.X);
		DefaultKKeys.Add("ACCEPT", Keys.Z);
		DefaultKKeys.Add("HELP", Keys.F1);
		DefaultKKeys.Add("PAUSE", Keys.Escape);
		DefaultKKeys.Add("CTRL", Keys.LeftControl);
		DefaultKKeys.Add("SPACE", Keys.Space);
		DefaultKKeys.Add("PAGELEFT", Keys.PageUp);
		DefaultKKeys.Add("PAGERIGHT", Keys.PageDown);

		DefaultBtns = new Dictionary<string,Buttons>();
		DefaultBtns.Add("LEFT", Buttons.DPadLeft);
		DefaultBtns.Add("RIGHT", Buttons.DPadRight);
		DefaultBtns.Add("UP", Buttons.DPadUp);
		DefaultBtns.Add("DOWN", Buttons.DPadDown);
		DefaultBtns.Add("RUN", Buttons.X);
		DefaultBtns.Add("BACK/MENU", Buttons.B);
		DefaultBtns.Add("ACCEPT", Buttons.A);
		DefaultBtns.Add("HELP", Buttons.Y);
		DefaultBtns.Add("PAUSE", Buttons.Start);
		DefaultBtns.Add("CTRL", Buttons.LeftTrigger);
		DefaultBtns.Add("SPACE", Buttons.RightTrigger);
		DefaultBtns.Add("PAGELEFT", Buttons.LeftShoulder);
		DefaultBtns.Add("PAGERIGHT", Buttons.RightShoulder);
	}

	/// <summary>
	/// Leaves KKeys and Btns null; binary_write iterates them, so call setToDefault or binary_read
	/// first.
	/// </summary>
	public AccountPreferences(Int32 account_number) {
		account = new AccountData(account_number);
	}
	public void binary_write(global::System.IO.BinaryWriter bw){
			bw.Write(fullscreen);
			bw.Write(stretch);
			bw.Write(resolution);
			bw.Write(favored_language);
			bw.Write(CutWidth);
			bw.Write(_isMuted);
			// Values go out without their names; binary_read pairs them with DefaultKKeys by
			// position, so KKeys needs the default actions in that order.
			foreach(string key in KKeys.Keys)
				bw.Write((Int32)KKeys[key]);

			foreach(string key in Btns.Keys)
				bw.Write((Int32)Btns[key]);


			// A missing ignore list is stored as an empty one: count 0 and no pairs.
			if(broadcast_message_ignore == null) broadcast_message_ignore = new SDictionary<string,global::System.DateTime>();

			bw.Write(broadcast_message_ignore.Keys.Count);
			foreach(string key in broadcast_message_ignore.Keys){
				bw.Write(key);
				bw.Write(broadcast_message_ignore[key].ToBinary());
			}

			bw.Write(check_online_messages);
			bw.Write(_inputScaleX);
			bw.Write(_touchOpacityX);
			// binary_read skips a byte at this same spot; dropping it on one side shifts every
			// later field.
			bw.Write(false); // unused field. do not delete.
			bw.Write(resX);
			bw.Write(resY);

			// binary_read sets account_read only after this record, which decides whether a later
			// failure is tolerated.
			account.binary_write(bw);

			bw.Write(prompt_register_request);
			bw.Write(last_daily_register_request.Ticks);
			bw.Write(_user_id);

			bw.Write(overscan_ratio);
			bw.Write((Int32)touchMode);
			bw.Write(showChangeLog);
			bw.Write(Preferences.changeLog_last_timestamp);
			bw.Flush();
	}
	public void binary_read(global::System.IO.BinaryReader br){
		Boolean account_read = false;
		try {
			Int32 i;
			fullscreen = br.ReadBoolean();
			stretch = br.ReadBoolean();
			resolution = br.ReadInt32();
			favored_language = br.ReadInt32();
			CutWidth = br.ReadBoolean();
			_isMuted = br.ReadBoolean();
			KKeys = new Dictionary<string,Keys>();
			foreach(string key in DefaultKKeys.Keys) {
				Keys k = (Keys)br.ReadInt32();
				// A stored 0 (Keys.None) falls back to the default; a zero read for "RUN" yields
				// Keys.A.
				KKeys[key] = k == default(Keys) ? DefaultKKeys[key] : k;
			}

			Btns = new Dictionary<string,Buttons>();
			foreach(string key in DefaultBtns.Keys) {
				Int32 k = br.ReadInt32();
				// Same rule for buttons: 0 means the default, so a zero for "ACCEPT" yields
				// Buttons.A.
				Btns[key] = k != 0 ? (Buttons)k : DefaultBtns[key];
			}

			broadcast_message_ignore = new SDictionary<string,global::System.DateTime>();

				Int32 count = br.ReadInt32();
				for (i = 0; i<count; i++)
				{
					string skey = br.ReadString();
					global::System.DateTime val = global::System.DateTime.FromBinary (br.ReadInt64());
						broadcast_message_ignore[skey] = val;
				}

				this.check_online_messages = br.ReadBoolean();

					this._inputScaleX = br.ReadInt32();
					this._touchOpacityX = br.ReadInt32();
					br.ReadBoolean(); // unused field
					// Restaurar ultima resolução se houver alguma mudança.
					this.resX = br.ReadInt32();
					this.resY = br.ReadInt32();
					this.account = new AccountData(br);
					account_read = true;
				
				this.prompt_register_request = br.ReadBoolean();
				this.last_daily_register_request = new global::System.DateTime(br.ReadInt64());
				this._user_id = br.ReadString();

				// A file ending after _user_id leaves the last four fields at their current
				// values.
				if(!br.IsEOF()) this.overscan_ratio = br.ReadSingle();
				if(!br.IsEOF()) this.touchMode = (TouchMode) br.ReadInt32();

				if(!br.IsEOF()) this.showChangeLog = br.ReadBoolean();
				if(!br.IsEOF()) Preferences.changeLog_last_timestamp = br.ReadInt32();
			
			}
			catch{
				// A file that ends after the account predates the later fields; one cut off
				// earlier is not loaded.
				if (!account_read) throw;
				// Reached only when reading fails after the account record; a missing _user_id
				// gets a fresh GUID so later writes have a value.
				if (_user_id == null) _user_id = global::System.Guid.NewGuid().ToString();
			}
	}
	/// <summary>
	/// Blanks the credentials with empty strings, not null, because binary_write writes them;
	/// language, mute, resX/resY and touch settings keep their values.
	/// </summary>
	public void setToDefault(){
		account = account ?? new AccountData(0);
		account.username = "";
		account.password = "";
		account.displayname = "";
		fullscreen = false;
		CutWidth = true;
		stretch = true;
		resolution = 0;
		restore_key_controls();
		restore_btn_controls();
		if (_user_id == null) _user_id = global::System.Guid.NewGuid().ToString();
	}
	public void restore_key_controls() {
		KKeys = new Dictionary<String,Keys>();
		foreach(string key in DefaultKKeys.Keys) {
			KKeys[key] = DefaultKKeys[key];
		}
	}
	/// <summary>
	/// Copies into a new dictionary, so later edits to temp_commands do not reach KKeys.
	/// </summary>
	public void set_new_key_controls(Dictionary<String, Keys> temp_commands) {
		KKeys = new Dictionary<String,Keys>();
		foreach(string key in temp_commands.Keys) {
			KKeys[key] = temp_commands[key];
		}
	}

	public void restore_btn_controls() {
		Btns = new Dictionary<String, Buttons>();
		foreach(string key in DefaultBtns.Keys) {
			Btns[key] = DefaultBtns[key];
		}
	}
	public void set_new_btn_controls(Dictionary<String, Buttons> temp_commands) {
		Btns = new Dictionary<String,Buttons>();
		foreach(string key in temp_commands.Keys) {
			Btns[key] = temp_commands[key];
		}

	}
}

}
