/*
 * Holds event scripts as a tree that is loaded and saved with BinaryReader and BinaryWriter. The
 * tree runs from CommonEvent or Event through Page and EventCommand down to MoveRoute and
 * MoveCommand. Each command keeps its arguments in two forms: the stream form, which is one typed
 * list per ParameterType plus a types array recording the argument order, and the digested form,
 * which is a single ordered object[] parameters. DigestParameters walks the tree building
 * parameters from the lists, and ReverseDigest rebuilds the lists from parameters. binary_write
 * writes only the lists, so edits made to parameters reach the stream only after ReverseDigest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Runtime;

namespace RPG
{
	/// <summary>
	/// Kinds of the parameters that EventCommand and MoveCommand keep in typed lists.
	/// </summary>
	public enum ParameterType
	{
		/// <summary>
		/// The values stored in the types arrays are these members' implicit positions, from ints =
		/// 0 through tones = 12, so reordering or inserting members changes the meaning of saved
		/// data.
		/// </summary>
		ints, int64s, strings, bools, sEs, bGMs, moveCommands, moveRoutes, arrays, mEs, bGSs, colors, tones
	}

	// コモンイベント
	[Preserve(AllMembers=true)]
	public class CommonEvent : IBinarizable
	{
		/// <summary>
		/// A CommonEvent's stream record is id, name, trigger, switch_id, then a count followed by
		/// that many EventCommand records.
		/// </summary>
		public int id = 0;
		public string name = "";
		public int trigger = 0;
		public int switch_id = 1;
		/// <summary>
		/// By default the list holds one EventCommand whose typed lists are all null.
		/// </summary>
		public EventCommand[] list = new EventCommand[]{new EventCommand()};
		public CommonEvent (BinaryReader br)
		{
			this.binary_read (br);
		}
		public void binary_read (BinaryReader br)
		{
			id = br.ReadInt32 ();
			name = br.ReadString ();
			trigger = br.ReadInt32 ();
			switch_id = br.ReadInt32 ();
			// Any length read here, including 0, replaces the default one-command list.
			int length = br.ReadInt32 ();
			list = new EventCommand[length];
			for (int i = 0; i < length; i++) {
				list [i] = new EventCommand (br);
			}
		}
		public CommonEvent ()
		{
		}
		/// <summary>
		/// Reads a count and then that many CommonEvent records back to back.
		/// </summary>
		public static CommonEvent[] LoadArray(BinaryReader br)
		{
			int l = br.ReadInt32 ();
			CommonEvent[] list = new CommonEvent[l];
			for (int i = 0; i < l; i++) {
				list [i] = new CommonEvent (br);
			}
			return list;
		}
		/// <summary>
		/// Mirrors binary_read field for field, so the two methods must change together.
		/// </summary>
		public void binary_write (System.IO.BinaryWriter bw)
		{
			bw.Write (id);
			bw.Write (name);
			bw.Write (trigger);
			bw.Write (switch_id);
			int length = list.Length;
			bw.Write (length);
			for (int i = 0; i < length; i++) {
				list [i].binary_write (bw);
			}
		}
		/// <summary>
		/// Each command builds its parameters array here; its typed lists are left in place.
		/// </summary>
		public void DigestParameters()
		{
			foreach (var e in list)
				e.DigestParameters ();
		}
	}
	/// <summary>
	/// A single script command made up of a code, a nesting indent and its arguments, which are
	/// held in either or both of the forms described at the top.
	/// </summary>
	public class EventCommand : IBinarizable
	{
		public int code = 0;
		public int indent = 0;
		/// <summary>
		/// Stays null until DigestParameters runs, and the digested property reports whether it has
		/// been set.
		/// </summary>
		public object[] parameters;
		public List<int> ints;
		public List<long> int64s;
		public List<string> strings;
		public List<bool> bools;
		public List<SE> sEs;
		public List<BGM> bGMs;
		public List<BGS> bGSs;
		public List<ME> mEs;
		public List<MoveCommand> moveCommands;
		public List<MoveRoute> moveRoutes;
		public List<string[]> arrays;
		public List<MyColor> colors;
		public List<MyTone> tones;
		/// <summary>
		/// The i-th entry names the ParameterType of the i-th argument, so the matching typed list
		/// supplies that argument in turn.
		/// </summary>
		public int[] types;
		public EventCommand ()
		{
		}
		public EventCommand (BinaryReader br)
		{
			binary_read (br);
		}
		/// <summary>
		/// The stream order is ints, int64s, strings, bools, sEs, bGMs, bGSs, mEs, moveCommands,
		/// moveRoutes, arrays, colors, tones, types. Each is a 32-bit count followed by the items.
		/// This order is not the enum order, and binary_write must keep the same one.
		/// </summary>
		public void binary_read (BinaryReader br)
		{
			this.code = br.ReadInt32 ();
			this.indent = br.ReadInt32 ();
			int l = br.ReadInt32 ();
			this.ints = new List<int> ();
			for (int i = 0; i < l; i++)
				this.ints.Add(br.ReadInt32 ());
			l = br.ReadInt32 ();
			int64s = new List<long> ();
			for (int i = 0; i < l; i++)
				int64s.Add(br.ReadInt64 ());
			l = br.ReadInt32 ();
			strings = new List<string> ();
			for (int i = 0; i < l; i++)
				strings.Add(br.ReadString ());
			l = br.ReadInt32 ();
			bools = new List<bool> ();
			for (int i = 0; i < l; i++)
				bools.Add(br.ReadBoolean ());
			l = br.ReadInt32 ();
			sEs = new List<SE> ();
			for (int i = 0; i < l; i++)
				sEs.Add (new SE (br));
			l = br.ReadInt32 ();
			bGMs = new List<BGM> ();
			for (int i = 0; i < l; i++)
				bGMs.Add (new BGM(br));
			l = br.ReadInt32 ();
			bGSs = new List<BGS> ();
			for (int i = 0; i < l; i++)
				bGSs.Add (new BGS (br));
			l = br.ReadInt32 ();
			mEs = new List<ME> ();
			for (int i = 0; i < l; i++)
				mEs.Add (new ME(br));
			l = br.ReadInt32 ();
			moveCommands = new List<MoveCommand> ();
			for (int i = 0; i < l; i++)
				moveCommands.Add (new MoveCommand(br));
			l = br.ReadInt32 ();
			moveRoutes = new List<MoveRoute> ();
			for (int i = 0; i < l; i++)
				moveRoutes.Add (new MoveRoute(br));
			// Each string array is stored as its own count followed by that many strings.
			l = br.ReadInt32 ();
			arrays = new List<string[]> ();
			for (int j = 0; j < l; j++) {
				var l2 = br.ReadInt32 ();
				string[] los = new string[l2];
				for (int i = 0; i < l2; i++) {
					los [i] = br.ReadString ();
				}
				arrays.Add (los);
			}
			l = br.ReadInt32 ();
			colors = new List<MyColor> ();
			for (int i = 0; i < l; i++)
				colors.Add (new MyColor (br));
			l = br.ReadInt32 ();
			tones = new List<MyTone> ();
			for (int i = 0; i < l; i++)
				tones.Add (new MyTone (br));
			// The types array is read last and is not checked against the list counts.
			l = br.ReadInt32 ();
			types = new int[l];
			for (int i = 0; i < types.Length; i++)
				types [i] = br.ReadInt32 ();
		}
		/// <summary>
		/// Every typed list and types must be non-null, as binary_read or ReverseDigest leaves
		/// them. A command built with the parameterless constructor has none of them set.
		/// </summary>
		public void binary_write (BinaryWriter bw)
		{
			bw.Write (code);
			bw.Write (indent);
			bw.Write (ints.Count);
			for (int i = 0; i < ints.Count; i++)
				bw.Write (ints [i]);
			bw.Write (int64s.Count);
			for (int i = 0; i < int64s.Count; i++)
				bw.Write (int64s [i]);
			bw.Write (strings.Count);
			for (int i = 0; i < strings.Count; i++)
				bw.Write (strings [i]);
			bw.Write (bools.Count);
			for (int i = 0; i < bools.Count; i++)
				bw.Write (bools [i]);
			bw.Write (sEs.Count);
			for (int i = 0; i < sEs.Count; i++)
				sEs [i].binary_write (bw);
			bw.Write (bGMs.Count);
			for (int i = 0; i < bGMs.Count; i++)
				bGMs [i].binary_write (bw);
			bw.Write (bGSs.Count);
			for (int i = 0; i < bGSs.Count; i++)
				bGSs [i].binary_write (bw);
			bw.Write (mEs.Count);
			for (int i = 0; i < mEs.Count; i++)
				mEs [i].binary_write (bw);
			bw.Write (moveCommands.Count);
			for (int i = 0; i < moveCommands.Count; i++)
				moveCommands [i].binary_write (bw);
			bw.Write (moveRoutes.Count);
			for (int i = 0; i < moveRoutes.Count; i++)
				moveRoutes [i].binary_write (bw);
			bw.Write (arrays.Count);
			for (int i = 0; i < arrays.Count; i++) {
				bw.Write (arrays [i].Length);
				for (int j = 0; j < arrays [i].Length; j++) {
					bw.Write(arrays [i] [j]);
				}
			}
			bw.Write (colors.Count);
			for (int i = 0; i < colors.Count; i++)
				colors [i].binary_write (bw);
			bw.Write (tones.Count);
			for (int i = 0; i < tones.Count; i++)
				tones [i].binary_write (bw);
			bw.Write (types.Length);
			for (int i = 0; i < types.Length; i++)
				bw.Write (types [i]);
		}
		/// <summary>
		/// Returns the list's first item and moves it to the end. After a kind has been taken Count
		/// times, its list is back in its original order, so the lists can still be written
		/// afterwards. If the list is empty, the List indexer throws ArgumentOutOfRangeException.
		/// The front_to_back argument is not read.
		/// </summary>
		private T rotate<T>(List<T> list, bool front_to_back)
		{
			T front = list [0];
			list.RemoveAt (0);
			list.Add (front);
			return front;
		}
		/// <summary>
		/// Builds parameters by walking types in order and taking the next item from the matching
		/// list. For example, types [0,2,0] with ints [5,7] and strings ["a"] gives [5,"a",7], and
		/// ints ends as [7,5] and then [5,7] again. If a kind appears in types more often than its
		/// list has items, the items repeat cyclically.
		/// </summary>
		public void DigestParameters()
		{
			List<object> list = new List<object> ();
			// When types is null, the loop is skipped and parameters becomes an empty array, which
			// still counts as digested.
			if(types != null)
			for(int i=0; i < types.Length ; i++)
			{
				switch (types [i]) {
				case (int)ParameterType.ints:
					list.Add (rotate(ints, true));
					break;
				case (int)ParameterType.int64s:
					list.Add (rotate(int64s, true));
					break;
				case (int)ParameterType.strings:
					list.Add (rotate(strings, true));
					break;
				case (int)ParameterType.bools:
					list.Add (rotate(bools, true));
					break;
				case (int)ParameterType.sEs:
					list.Add (rotate(sEs, true));
					break;
				case (int)ParameterType.bGMs:
					list.Add (rotate(bGMs, true));
					break;
				case (int)ParameterType.moveCommands:
					list.Add (rotate(moveCommands, true));
					break;
				case (int)ParameterType.moveRoutes:
					// A nested move route is digested as well, so its own commands get parameters.
					var route=rotate(moveRoutes, true);
					route.DigestParameters ();
					list.Add (route);
					break;
				case (int)ParameterType.arrays:
					list.Add (rotate(arrays, true));
					break;
				case (int)ParameterType.mEs:
					list.Add (rotate(mEs, true));
					break;
				case (int)ParameterType.bGSs:
					list.Add (rotate(bGSs, true));
					break;
				case (int)ParameterType.colors:
					list.Add (rotate(colors, true));
					break;
				case (int)ParameterType.tones:
					list.Add (rotate(tones, true));
					break;
				}
			}
			// Type codes that match no case add nothing, so parameters can end up shorter than
			// types.
			parameters = list.ToArray ();
		}
		/// <summary>
		/// Rebuilds fresh typed lists and types from parameters, in the reverse direction of
		/// DigestParameters. For example, [5,"a",7] gives ints [5,7], strings ["a"] and types
		/// [0,2,0]. parameters must be non-null, and it is itself left unchanged.
		/// </summary>
		public void ReverseDigest()
		{
			types = new int[parameters.Length];
			ints = new List<int>() ;
			int64s = new List<long>() ;
			strings = new List<string>() ;
			bools = new List<bool>() ;
			sEs = new List<SE>() ;
			bGMs = new List<BGM>() ;
			moveCommands = new List<MoveCommand>() ;
			moveRoutes = new List<MoveRoute>() ;
			arrays = new List<string[]>() ;
			mEs = new List<ME>() ;
			bGSs = new List<BGS>() ;
			colors = new List<MyColor>() ;
			tones = new List<MyTone>() ;
			int i = 0;
			// The types index i advances once per element, so types[i] always describes
			// parameters[i]. Nested MoveRoute arguments are reverse-digested before they are
			// stored.
			foreach (var obj in parameters) {
				if (obj is int) {
					ints.Add ((int)obj);
					types [i] = (int)ParameterType.ints;
				} else if (obj is long) {
					int64s.Add ((long)obj);
					types [i] = (int)ParameterType.int64s;
				} else if (obj is string) {
					strings.Add ((string)obj);
					types [i] = (int)ParameterType.strings;
				} else if (obj is string[]) {
					arrays.Add ((string[])obj);
					types [i] = (int)ParameterType.arrays;
				} else if (obj is bool) {
					bools.Add ((bool)obj);
					types [i] = (int)ParameterType.bools;
				} else if (obj is SE) {
					sEs.Add ((SE)obj);
					types [i] = (int)ParameterType.sEs;
				} else if (obj is BGM) {
					bGMs.Add ((BGM)obj);
					types [i] = (int)ParameterType.bGMs;
				} else if (obj is MoveCommand) {
					moveCommands.Add ((MoveCommand)obj);
					types [i] = (int)ParameterType.moveCommands;
				} else if (obj is MoveRoute) {
					((MoveRoute)obj).ReverseDigest ();
					moveRoutes.Add ((MoveRoute)obj);
					types [i] = (int)ParameterType.moveRoutes;
				} else if (obj is ME) {
					mEs.Add ((ME)obj);
					types [i] = (int)ParameterType.mEs;
				} else if (obj is BGS) {
					bGSs.Add ((BGS)obj);
					types [i] = (int)ParameterType.bGSs;
				} else if (obj is MyColor) {
					colors.Add ((MyColor)obj);
					types [i] = (int)ParameterType.colors;
				} else if (obj is MyTone) {
					tones.Add ((MyTone)obj);
					types [i] = (int)ParameterType.tones;
				} else {
					// A null element also ends here, because no is-test matches null.
					throw new NotSupportedException("Unsupported parameter type");
				}
				i++;
			}
		}
		/// <summary>
		/// True once parameters has been assigned, even if it is empty.
		/// </summary>
		public bool digested {
			get{
				return parameters != null;
			}
		}
	}
	/// <summary>
	/// A single move instruction. It uses the same two-form argument scheme as EventCommand but has
	/// only the first eight parameter kinds and no indent.
	/// </summary>
	[Serializable]
	public class MoveCommand : IBinarizable
	{
		public int code = 0;
		/// <summary>
		/// Unlike EventCommand, this starts as an empty array rather than null.
		/// </summary>
		public object[] parameters = new object[0];
		
		public List<int> ints;
		public List<long> int64s;
		public List<string> strings;
		public List<bool> bools;
		public List<SE> sEs;
		public List<BGM> bGMs;
		
		public List<MoveCommand> moveCommands;
		public List<MoveRoute> moveRoutes;
		
		public int[] types;
		
		public MoveCommand (BinaryReader br)
		{
			binary_read (br);
		}
		
		/// <summary>
		/// The stream order is code, ints, int64s, strings, bools, sEs, bGMs, moveCommands,
		/// moveRoutes, types. binary_write follows the same order.
		/// </summary>
		public void binary_read (BinaryReader br)
		{
			this.code = br.ReadInt32 ();
			int l = br.ReadInt32 ();
			this.ints = new List<int>();
			for(int i=0; i < l; i++)
				this.ints.Add(br.ReadInt32 ());
			
			l = br.ReadInt32 ();
			int64s = new List<long>();
			for(int i=0; i < l; i++)
				int64s.Add(br.ReadInt64 ());

			l = br.ReadInt32 ();
			strings = new List<string>();
			for(int i=0; i < l; i++)
				strings.Add(br.ReadString ());

			l = br.ReadInt32 ();
			bools = new List<bool>();
			for(int i=0; i < l; i++)
				bools.Add(br.ReadBoolean ());

			l = br.ReadInt32 ();
			sEs = new List<SE>();
			for(int i=0; i < l; i++)
				sEs.Add (new SE(br));
		
			l = br.ReadInt32 ();
			bGMs = new List<BGM>();
			for(int i=0; i < l; i++)
				bGMs.Add (new BGM(br));
		
			l = br.ReadInt32 ();
			moveCommands = new List<MoveCommand>();
			for(int i=0; i < l; i++)
				moveCommands.Add(new MoveCommand(br));
		
			l = br.ReadInt32 ();
			moveRoutes = new List<MoveRoute>();
			for(int i=0; i < l; i++)
				moveRoutes.Add (new MoveRoute(br));
		
			l = br.ReadInt32 ();
			types = new int[l];
			for(int i=0; i < types.Length; i++)
				types[i] = br.ReadInt32 ();
		}
		
		public MoveCommand ()
		{
		}
		
		/// <summary>
		/// Like EventCommand.binary_write, this needs every list and types to be non-null.
		/// </summary>
		public void binary_write (BinaryWriter bw)
		{
			bw.Write (code);
			bw.Write (ints.Count);
			for (int i=0; i < ints.Count; i++)
				bw.Write (ints [i]);
			bw.Write (int64s.Count);
			for (int i=0; i < int64s.Count; i++)
				bw.Write (int64s [i]);
			bw.Write (strings.Count);
			for (int i=0; i < strings.Count; i++)
				bw.Write (strings [i]);
			bw.Write (bools.Count);
			for (int i=0; i < bools.Count; i++)
				bw.Write (bools [i]);
			bw.Write (sEs.Count);
			for (int i=0; i < sEs.Count; i++)
				sEs [i].binary_write (bw);
			bw.Write (bGMs.Count);
			for (int i=0; i < bGMs.Count; i++)
				bGMs [i].binary_write (bw);
			bw.Write (moveCommands.Count);
			for (int i=0; i < moveCommands.Count; i++)
				moveCommands [i].binary_write (bw);
			bw.Write (moveRoutes.Count);
			for (int i=0; i < moveRoutes.Count; i++)
				moveRoutes [i].binary_write (bw);
			bw.Write (types.Length);
			for(int i=0; i < types.Length; i++)
				bw.Write (types[i]);
		}
				/// <summary>
				/// The same walk as EventCommand.DigestParameters. Type codes above moveRoutes (7)
				/// fall through without adding anything.
				/// </summary>
				public void DigestParameters()
		{
			List<object> list = new List<object> ();
			if(types != null)
			for(int i=0; i < types.Length ; i++)
			{
				switch (types [i]) {
				case (int)ParameterType.ints:
					list.Add (rotate(ints, true));
					break;
				case (int)ParameterType.int64s:
					list.Add (rotate(int64s, true));
					break;
				case (int)ParameterType.strings:
					list.Add (rotate(strings, true));
					break;
				case (int)ParameterType.bools:
					list.Add (rotate(bools, true));
					break;
				case (int)ParameterType.sEs:
					list.Add (rotate(sEs, true));
					break;
				case (int)ParameterType.bGMs:
					list.Add (rotate(bGMs, true));
					break;
				case (int)ParameterType.moveCommands:
					list.Add (rotate(moveCommands, true));
					break;
				case (int)ParameterType.moveRoutes:
					var route=rotate(moveRoutes, true);
					route.DigestParameters ();
					list.Add (route);
					break;
				}
			}
			parameters = list.ToArray ();
		}
		private T rotate<T>(List<T> list, bool front_to_back)
		{
			T front = list [0];
			list.RemoveAt (0);
			list.Add (front);
			return front;
		}
		/// <summary>
		/// Accepts only the eight kinds this class stores. Arrays, ME, BGS, colors and tones raise
		/// the NotSupportedException below.
		/// </summary>
		public void ReverseDigest()
		{
			types = new int[parameters.Length];
			ints = new List<int>() ;
			int64s = new List<long>() ;
			strings = new List<string>() ;
			bools = new List<bool>() ;
			sEs = new List<SE>() ;
			bGMs = new List<BGM>() ;
			moveCommands = new List<MoveCommand>() ;
			moveRoutes = new List<MoveRoute>() ;
			int i = 0;
			foreach (var obj in parameters) {
				if (obj is int) {
					ints.Add ((int)obj);
					types [i] = (int)ParameterType.ints;
				} else if (obj is long) {
					int64s.Add ((long)obj);
					types [i] = (int)ParameterType.int64s;
				} else if (obj is string) {
					strings.Add ((string)obj);
					types [i] = (int)ParameterType.strings;
				} else if (obj is bool) {
					bools.Add ((bool)obj);
					types [i] = (int)ParameterType.bools;
				} else if (obj is SE) {
					sEs.Add ((SE)obj);
					types [i] = (int)ParameterType.sEs;
				} else if (obj is BGM) {
					bGMs.Add ((BGM)obj);
					types [i] = (int)ParameterType.bGMs;
				} else if (obj is MoveCommand) {
					moveCommands.Add ((MoveCommand)obj);
					types [i] = (int)ParameterType.moveCommands;
				} else if (obj is MoveRoute) {
					((MoveRoute)obj).ReverseDigest ();
					moveRoutes.Add ((MoveRoute)obj);
					types [i] = (int)ParameterType.moveRoutes;
				} else {
					throw new NotSupportedException("Unsupported parameter type");
				}
				i++;
			}
		}
	}
	[Serializable]
	public class Event : IBinarizable
	{
		/// <summary>
		/// One page of an event, holding movement and display settings, a command list, an
		/// autonomous move route, a graphic and a condition.
		/// </summary>
		[Serializable]
		public class Page
		{
			public int trigger = 0;
			public bool step_anime = false;
			public int move_frequency = 3;
			public int priority_type = 0;
			public bool walk_anime = true;
			public int move_speed = 3;
			public bool through = false;
			public int move_type = 0;
			public bool direction_fix = false;
			/// <summary>
			/// A default page has no commands, so its digested property is false.
			/// </summary>
			public EventCommand[] list = new EventCommand[0];
			
			public MoveRoute move_route = new MoveRoute();
			
			public Graphic graphic = new Graphic();
			
			public Condition condition = new Condition ();
			
			public Page ()
			{
			}
			
			public Page (BinaryReader br)
			{
				binary_read (br);
			}
			
			/// <summary>
			/// The stream order is the scalar settings, a command count with its commands, then
			/// move_route, graphic and condition, matching binary_write.
			/// </summary>
			public void binary_read (BinaryReader br)
			{
				trigger = br.ReadInt32 ();
				step_anime = br.ReadBoolean ();
				move_frequency = br.ReadInt32 ();
				priority_type = br.ReadInt32 ();
				walk_anime = br.ReadBoolean ();
				move_speed = br.ReadInt32 ();
				through = br.ReadBoolean ();
				move_type = br.ReadInt32 ();
				direction_fix = br.ReadBoolean ();
				int l = br.ReadInt32 ();
				list = new EventCommand[l];
				for (int i = 0; i < list.Length; i++)
					list [i] = new EventCommand (br);
				move_route = new MoveRoute(br);
				graphic = new Graphic(br);
				condition = new Condition (br);
			}

			/// <summary>
			/// True if any command has parameters. A page with no commands always reports false.
			/// </summary>
			public bool digested {
				get{
					return list.Any(e => e.digested);
				}
			}
			
			/// <summary>
			/// The page's own move route is digested before its commands.
			/// </summary>
			public void DigestParameters()
			{
				move_route.DigestParameters ();
				foreach (var e in list)
					e.DigestParameters ();
			}
			/// <summary>
			/// Reverses the same two parts as DigestParameters, so the typed lists match any edits
			/// before binary_write.
			/// </summary>
			public void ReverseDigest()
			{
				move_route.ReverseDigest ();
				foreach (var e in list)
					e.ReverseDigest ();
			}
			internal void binary_write (BinaryWriter bw)
			{
				bw.Write (trigger);
				bw.Write (step_anime);
				bw.Write (move_frequency);
				bw.Write (priority_type);
				bw.Write (walk_anime);
				bw.Write (move_speed);
				bw.Write (through);
				bw.Write (move_type);
				bw.Write (direction_fix);
				bw.Write (list.Length);
				for (int i = 0; i < list.Length; i++)
					list [i].binary_write (bw);
				move_route.binary_write (bw);
				graphic.binary_write (bw);
				condition.binary_write (bw);
			}
			
			/// <summary>
			/// The requirements a page checks before it applies. Each *_valid flag pairs with the
			/// id or value fields after it.
			/// </summary>
			[Serializable()]
			public class Condition
			{
				public bool switch1_valid = false;
				public bool switch2_valid = false;
				public bool variable_valid = false;
				public bool self_switch_valid = false;
				public bool item_valid = false;
				public bool actor_valid = false;
				public int switch1_id = 1;
				public int switch2_id = 1;
				public int variable_id = 1;
				public int variable_value = 0;
				public char self_switch_ch = 'A';
				public int item_id = 1;
				public int actor_id = 1;
				
				public Condition ()
				{
				}
				
				/// <summary>
				/// Reads the six flags first and then the ids, value and character, in the same
				/// order binary_write uses.
				/// </summary>
				public Condition (BinaryReader br)
				{
					switch1_valid = br.ReadBoolean ();
					switch2_valid = br.ReadBoolean ();
					variable_valid = br.ReadBoolean ();
					self_switch_valid = br.ReadBoolean ();
					item_valid = br.ReadBoolean ();
					actor_valid = br.ReadBoolean ();
					switch1_id = br.ReadInt32 ();
					switch2_id = br.ReadInt32 ();
					variable_id = br.ReadInt32 ();
					variable_value = br.ReadInt32 ();
					self_switch_ch = br.ReadChar ();
					item_id = br.ReadInt32 ();
					actor_id = br.ReadInt32 ();
				}

				internal void binary_write (BinaryWriter bw)
				{
					bw.Write (switch1_valid);
					bw.Write (switch2_valid);
					bw.Write (variable_valid);
					bw.Write (self_switch_valid);
					bw.Write (item_valid);
					bw.Write (actor_valid);
					bw.Write (switch1_id);
					bw.Write (switch2_id);
					bw.Write (variable_id);
					bw.Write (variable_value);
					bw.Write (self_switch_ch);
					bw.Write (item_id);
					bw.Write (actor_id);
				}
			}
			
			/// <summary>
			/// Tile id, character sheet name and index, facing direction and animation pattern,
			/// written in declaration order.
			/// </summary>
			[Serializable]
			public class Graphic : IBinarizable
			{
				public int tile_id = 0;
				public string character_name = "";
				public int character_index = 0;
				public int direction = 2;
				public int pattern = 0;
				
				public Graphic ()
				{
				}
				public Graphic (BinaryReader br)
				{
					binary_read (br);
				}
				public void binary_read (BinaryReader br)
				{
					tile_id = br.ReadInt32 ();
					character_name = br.ReadString ();
					character_index = br.ReadInt32 ();
					direction = br.ReadInt32 ();
					pattern = br.ReadInt32 ();
				}
				public void binary_write (System.IO.BinaryWriter bw)
				{
					bw.Write (tile_id);
					bw.Write (character_name);
					bw.Write (character_index);
					bw.Write (direction);
					bw.Write (pattern);
				}
			}
		}
		
		public int id = 0;
		
		public string name = "";
		
		public int x = 0;
		
		public int y = 0;
		
		/// <summary>
		/// A default event has one default page.
		/// </summary>
		public Page[] pages = new Page[]{new Page ()};
		public bool isFixed = false;

		public bool toDraw = true;
		
		public Event (BinaryReader br)
		{
			binary_read (br);
		}
		
		/// <summary>
		/// The name is stored after the pages, not next to id, and binary_write keeps that order.
		/// </summary>
		public void binary_read (BinaryReader br)
		{
			id = br.ReadInt32 ();
			x = br.ReadInt32 ();
			y = br.ReadInt32 ();
			isFixed = br.ReadBoolean ();
			toDraw = br.ReadBoolean ();
			int l = br.ReadInt32 ();
			pages = new Page[l];
			for (int i = 0; i < pages.Length; i++)
				pages [i] = new Page (br);
			name = br.ReadString ();
		}
		
		public Event ()
		{
		}

		/// <summary>
		/// True if any page reports digested.
		/// </summary>
		public bool digested {
			get{
				return pages.Any (p => p.digested);
			}
		}
		public void DigestParameters()
		{
			foreach (var p in pages)
				p.DigestParameters ();
		}
		public void ReverseDigest()
		{
			foreach (var p in pages)
				p.ReverseDigest ();
		}
		public void binary_write (BinaryWriter bw)
		{
			bw.Write (id);
			bw.Write (x);
			bw.Write (y);
			bw.Write (isFixed);
			bw.Write (toDraw);
			bw.Write (pages.Length);
			for (int i = 0; i < pages.Length; i++)
				pages [i].binary_write (bw);
			bw.Write (name);
		}
	}
	/// <summary>
	/// A sequence of move commands together with the repeat, skippable and wait flags, which are
	/// written ahead of the command count.
	/// </summary>
	[Serializable]
	public class MoveRoute : IBinarizable
	{
		public bool repeat = true;
		public bool skippable = false;
		public bool wait = false;
		/// <summary>
		/// The default list holds one MoveCommand whose typed lists are null.
		/// </summary>
		public MoveCommand[] list = new MoveCommand[]{new MoveCommand ()};
		
		public MoveRoute ()
		{
		}
		
		public MoveRoute (BinaryReader br)
		{
			binary_read (br);
		}
		
		/// <summary>
		/// Any stream count replaces the default single command.
		/// </summary>
		public void binary_read (BinaryReader br)
		{
			repeat = br.ReadBoolean ();
			skippable = br.ReadBoolean ();
			wait = br.ReadBoolean ();
			int length=br.ReadInt32 ();
			list = new MoveCommand[length];
			for(int i = 0; i < length; i++)
			{
				list[i] = new MoveCommand(br);
			}
		}
		/// <summary>
		/// Each MoveCommand builds its parameters. ReverseDigest below undoes this and is only
		/// reachable within the assembly.
		/// </summary>
		public void DigestParameters()
		{
			foreach (var e in list)
				e.DigestParameters ();
		}
		internal void ReverseDigest()
		{
			foreach (var e in list)
				e.ReverseDigest ();
		}
		public void binary_write (System.IO.BinaryWriter bw)
		{
			bw.Write (repeat);
			bw.Write (skippable);
			bw.Write (wait);
			bw.Write (list.Length);
			for (int i=0; i < list.Length; i++)
				list [i].binary_write (bw);
		}
	}
}
