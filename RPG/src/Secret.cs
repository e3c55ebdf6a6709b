/*
 * Secret records a map event's position and page together with the switch condition on that page.
 * It converts to and from comma-separated text and binary, both using the same seven fields in the
 * same order.
 */
using System;

namespace RPG {
	public class Secret:IBinarizable
	{
		public Int32 mapid;
		public Int32 evid;

		public Int32 x;
		public Int32 y;

		public Int32 pag;

		public Int32 condition_type;
		public Int32 condition_id;

		public Secret() { }
		public Secret (Int32 mapid, Int32 evid, Int32 x, Int32 y, Int32 pag, Event.Page.Condition condition) {
			this.mapid = mapid;
			this.evid = evid;
			this.x = x;
			this.y = y;
			this.pag = pag;

			// Only one condition is kept, checked in this order: self switch, then switch 2, then
			// switch 1. A self switch stores its letter as an offset, so 'A' gives 0 and 'C' gives
			// 2. If no condition is valid, type and id stay 0.
			if(condition.self_switch_valid) {
				condition_type = 3;
				condition_id = condition.self_switch_ch - 'A';
			} else if(condition.switch2_valid) {
				condition_type = 2;
				condition_id = condition.switch2_id;
			} else if(condition.switch1_valid) {
				condition_type = 1;
				condition_id = condition.switch1_id;
			}
		}
		public Secret(string line) {
			string[] data = line.Split(',');

			// The line needs at least seven fields, or indexing throws. A field that does not
			// parse becomes 0, because TryParse sets its output to 0 on failure.
			Int32.TryParse(data[0], out mapid);
			Int32.TryParse(data[1], out evid);
			Int32.TryParse(data[2], out x);
			Int32.TryParse(data[3], out y);
			Int32.TryParse(data[4], out pag);

			Int32.TryParse(data[5], out condition_type);
			Int32.TryParse(data[6], out condition_id);
		}

		public override string ToString() {
			// important for serialization.
			return string.Join(",", mapid, evid, x, y, pag, condition_type, condition_id);
		}

		public void binary_write(global::System.IO.BinaryWriter bw) {
			bw.Write(mapid);
			bw.Write(evid);
			bw.Write(x);
			bw.Write(y);
			bw.Write(pag);

			bw.Write(condition_type);
			bw.Write(condition_id);
		}
		public void binary_read(global::System.IO.BinaryReader br) {
			mapid = br.ReadInt32();
			evid = br.ReadInt32();
			x = br.ReadInt32();
			y = br.ReadInt32();
			pag = br.ReadInt32();

			condition_type = br.ReadInt32();
			condition_id = br.ReadInt32();
		}
	}
}
