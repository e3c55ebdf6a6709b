/*
 * Holds one account's number, slot, credentials and display name. binary_write starts with the
 * marker 1000; binary_read takes a first integer of 1000 or more as that marker, and any smaller
 * first integer as the account number of a record without a slot id.
 */
using System;

namespace RPG{
public class AccountData: IBinarizable
{
	public Int32 account_number{ get; internal set;}
	public Boolean plus_mode = false;
	public Boolean file_exists = true;

	public Int32 slot_id;


	public Boolean isPlaying = false;

	public string username;
	public string password;
	public string displayname;

	public Int32 game_id;

	public AccountData(Int32 i) {account_number = i;}
	public AccountData(global::System.IO.BinaryReader br) {binary_read(br);}
	/// <summary>
	/// Example: account 3 with an empty username and plus_mode set gives "Guest_3+"; with
	/// file_exists false the result is "Empty" whatever else is set.
	/// </summary>
	public override string ToString (){
		if(!file_exists)
			return "Empty";

		string n;
		if(string.IsNullOrEmpty(username))
			n = string.Format("Guest_{0}",account_number);
		else
			n = username;

		return plus_mode? n+"+" : n;
	}
	public void binary_write(global::System.IO.BinaryWriter bw){
		bw.Write(1000);
		bw.Write(account_number);
		bw.Write(slot_id);
		bw.Write(username);
		bw.Write(password);
		bw.Write(displayname);
	}
	public void binary_read(global::System.IO.BinaryReader br){
		account_number = br.ReadInt32();
		if (account_number >= 1000)
		{
			account_number = br.ReadInt32();
			slot_id = br.ReadInt32();
		}
		username = br.ReadString().ToLowerInvariant(); // fix for username typos
		password = br.ReadString();
		displayname = br.ReadString();
	}
}

}
