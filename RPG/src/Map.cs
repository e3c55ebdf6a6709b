/*
 * Represents one game map: its settings, audio, tile table, events, rumble points and rectangular
 * areas, along with its binary stream form. binary_read leaves the events in two parallel arrays,
 * eventKeys and eventValues, and DigestParameters moves them into the events dictionary and nulls
 * both arrays. binary_write digests first if it needs to, then writes from the dictionary, so the
 * dictionary is the state that persists. Two constructors build a map without a stream, from a
 * seeded random table or a serial table.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using Android.Runtime;
using System.Collections.Generic;

namespace RPG
{
	// マップ構造
	[Preserve(AllMembers=true)]
	[Serializable()]
	public class Map : IBinarizable, IDisposable
	{
		// このマップに関連するBGMが格納してある
		public BGM bgm;
		// このマップに関連するBGSが格納してある
		public BGS bgs;
		/// <summary>
		/// The tile table, also exposed as data. getValue indexes its flat data array.
		/// </summary>
		public ShortTable Table	;
		/// <summary>
		/// eventKeys[i] is the dictionary key for eventValues[i]. Both are null while the map is
		/// digested.
		/// </summary>
		public int[] eventKeys;
		public Event[] eventValues;
		public List<RumblePoint> rumble_points;
		
		public int width = 0;
		public int height = 0;
		public int scroll_type = 0;
		public bool autoplay_bgm = false;
		public bool autoplay_bgs = false;
		public bool disable_dashing = false;
		public int[] encounter_list = new int[0];
		public int encounter_step = 30;
		public string parallax_name = "";
		public bool parallax_loop_x = false;
		public bool parallax_loop_y = false;
		public int parallax_sx = 0;
		public int parallax_sy = 0;
		public bool parallax_show = false;
		
		public ShortTable data { get{return Table;}}
		public Rectangle[] areas = new Rectangle[0];
		// このマップを識別するためのID
		public int map_id;
		
		// マップ上のイベント。Map用Uniqueなイベントindexを添え字に持つ
		[System.Xml.Serialization.XmlIgnore]
		public SDictionary<int, Event> events = new SDictionary<int, Event>();
		
		/// <summary>
		/// Drops references so the map can be released. Afterwards getValue and binary_write can no
		/// longer be used, because Table is null.
		/// </summary>
		public void Dispose()
		{
			events.Clear();
			Table = null;
			eventKeys = null;
			eventValues = null;
			encounter_list = null;
			bgm = null;
			bgs = null;
		}
		
		/// <summary>
		/// Treats the table as x-major layers: index = i + j*sizex + k*sizex*sizey. With sizex 20
		/// and sizey 15, the call (3,2,1) reads element 3+40+300 = 343.
		/// </summary>
		public int getValue (int i, int j, int k)
		{
			return data.data[i + j * data.sizex + k * (data.sizey * data.sizex)];
		}

		public Map ()
		{
		}
		public Map (BinaryReader br)
		{
			binary_read (br);
		}
		/// <summary>
		/// A count of 0 leaves rumble_points null and areas as an empty array. binary_write writes
		/// 0 for a null or empty value, so a read followed by a write keeps the same layout.
		/// </summary>
		public void binary_read (BinaryReader br)
		{
			map_id = br.ReadInt32 ();
			width = br.ReadInt32 ();
			height = br.ReadInt32 ();
			scroll_type = br.ReadInt32 ();
			autoplay_bgm = br.ReadBoolean ();
			// A BGM record is always read here, so binary_write must write something in this slot
			// even when bgm is null.
			bgm = new BGM (br);
			autoplay_bgs = br.ReadBoolean ();
			bgs = new BGS (br);
			disable_dashing = br.ReadBoolean ();
			int length = br.ReadInt32 ();
			encounter_list = new int[length];
			for (int i = 0; i < encounter_list.Length; i++)
				encounter_list [i] = br.ReadInt32 ();
			encounter_step = br.ReadInt32 ();
			parallax_name = br.ReadString ();
			parallax_loop_x = br.ReadBoolean ();
			parallax_loop_y = br.ReadBoolean ();
			parallax_sx = br.ReadInt32 ();
			parallax_sy = br.ReadInt32 ();
			parallax_show = br.ReadBoolean ();
			Table = new ShortTable(br);
			length = br.ReadInt32 ();
			eventKeys = new int[length];
			for (int i = 0; i < eventKeys.Length; i++)
				eventKeys [i] = br.ReadInt32 ();
			length = br.ReadInt32 ();
			eventValues = new Event[length];
			for (int i = 0; i < eventValues.Length; i++)
				eventValues [i] = new Event (br);
			length = br.ReadInt32 ();
			if (length > 0) {
				rumble_points = new List<RumblePoint> (length);
				for(int i=0; i < length; i++)
				{
					rumble_points.Add(new RumblePoint(br));
				}
			}
			length = br.ReadInt32 ();
			if (length > 0) {
				areas = new Rectangle[length];
				for(int i=0; i < length; i++)
				{
					areas[i] = new Rectangle( br.ReadInt32(),br.ReadInt32(),br.ReadInt32(),br.ReadInt32());
				}
			}
		}
		/// <summary>
		/// True when the arrays have already been moved into the events dictionary.
		/// </summary>
		private bool digested{ get { return eventValues == null;} }
		/// <summary>
		/// Clears the dictionary and then adds each eventValues[i] under eventKeys[i], digesting
		/// that event's commands along the way. eventKeys needs at least as many entries as
		/// eventValues. A second call returns at once.
		/// </summary>
		public void DigestParameters()
		{
			if (digested)
				return;
			events.Clear ();
			for(int i=0; i < eventValues.Length; i++)
			{
				eventValues [i].DigestParameters ();
				events.Add(eventKeys[i], eventValues[i]);
			}
			eventValues = null;
			eventKeys = null;
		}
		
		public void binary_write(BinaryWriter bw)
		{
			bw.Write (map_id);
			bw.Write (width);
			bw.Write (height);
			bw.Write (scroll_type);
			bw.Write (autoplay_bgm);
			// AudioFile.WriteEmpty fills the audio slot, so the reader still finds a record where
			// it always expects one.
			if (bgm != null)
				bgm.binary_write (bw);
			else
				AudioFile.WriteEmpty (bw);
			bw.Write (autoplay_bgs);
			if (bgs != null)
				bgs.binary_write (bw);
			else
				AudioFile.WriteEmpty (bw);
			bw.Write (disable_dashing);
			bw.Write (encounter_list.Length);
			for (int i=0; i < encounter_list.Length; i++)
				bw.Write (encounter_list [i]);
			bw.Write (encounter_step);
			bw.Write (parallax_name);
			bw.Write (parallax_loop_x);
			bw.Write (parallax_loop_y);
			bw.Write (parallax_sx);
			bw.Write (parallax_sy);
			bw.Write (parallax_show);
			Table.binary_write(bw);
			// Events read from a stream reach the dictionary only once digested.
			if (eventValues != null && eventValues.Length > 0)
				DigestParameters ();
			// The key and value arrays are taken from the same dictionary in enumeration order,
			// which keeps each key paired with its event.
			eventKeys = events.Keys.ToArray ();
			bw.Write (eventKeys.Length);
			for(int i=0; i < eventKeys.Length; i++)
				bw.Write (eventKeys[i]);
			eventValues = events.Values.ToArray ();
			bw.Write (eventValues.Length);
			for (int i = 0; i < eventValues.Length; i++)
				eventValues [i].binary_write (bw);
			// Nulling the arrays again marks the map as digested after writing.
			eventValues = null;
			eventKeys = null;
			bw.Write (rumble_points == null ? 0 : rumble_points.Count);
			if (rumble_points != null) {
				for(int i=0; i < rumble_points.Count; i++)
				{
					rumble_points[i].binary_write(bw);
				}
			}
			bw.Write (areas == null ? 0 : areas.Length);
			if (areas != null) {
				for(int i=0; i < areas.Length; i++)
				{
					bw.Write(areas[i].X);
					bw.Write(areas[i].Y);
					bw.Write(areas[i].Width);
					bw.Write(areas[i].Height);
				}
			}
		}
		
		/// <summary>
		/// Random.Next's upper bound is exclusive, so width ranges from 25 to 99 and height from 15
		/// to 99. A given seed gives the same dimensions each time.
		/// </summary>
		public Map(int randomSeed)
		{
			Random r = new Random(randomSeed);
			width = r.Next(25, 100);
			height = r.Next(15, 100);
			scroll_type = 0;
			autoplay_bgm = false;
			autoplay_bgs = false;
			disable_dashing = false;
			encounter_list = new int[0];
			encounter_step = 0;
			parallax_name = "";
			parallax_loop_x = false;
			parallax_loop_y = false;
			parallax_sx = 0;
			parallax_sy = 0;
			parallax_show = false;
			Table = ShortTable.GenerateRandom(r, width, height);
			eventKeys = new int[0];
			eventValues = new Event[0];
		}
		/// <summary>
		/// This constructor builds the same empty map as the seeded one but with caller-chosen
		/// dimensions and a table from ShortTable.GenerateSerial.
		/// </summary>
		public Map(int w, int h) {
			width = w;
			height = h;
			scroll_type = 0;
			autoplay_bgm = false;
			autoplay_bgs = false;
			disable_dashing = false;
			encounter_list = new int[0];
			encounter_step = 0;
			parallax_name = "";
			parallax_loop_x = false;
			parallax_loop_y = false;
			parallax_sx = 0;
			parallax_sy = 0;
			parallax_show = false;
			this.Table = ShortTable.GenerateSerial(width, height);
			eventKeys = new int[0];
			eventValues = new Event[0];
		}
	}
}
