/*
 * Describes random value ranges used for particle settings and stores them in binary form. A Dist
 * holds a centre value and a spread. It draws either uniformly between value - delta and value +
 * delta, or from a normal curve with delta as the standard deviation, using one shared Random.
 * Dist.Parse reads text such as "2-6" or "5+-1", and ToString writes the same notation back.
 * Particle_Data groups several Dist values with file, icon and blend settings, and writes and
 * reads its fields in one fixed order, each Dist as type, value, delta.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace RPG
{
    public struct Dist : IBinarizable
    {
        public float value;
        public float delta;

        /// <summary>
        /// Defaults to rectangular, the first enum member, both for new Dist() and for Parse of a
        /// plain number.
        /// </summary>
        DistributionType type;

        public enum DistributionType
        {
            rectangular,
            normal
        }

        public Dist(float value, float delta) : this(value, delta, DistributionType.rectangular) { }

        public Dist(float value, float delta, DistributionType type)
        {
            this.value = value; this.delta = delta;
            this.type = type;
        }

        /// <summary>
        /// Shared by every Dist; the seed is the millisecond part of the current time, 0 to 999.
        /// </summary>
        public static Random rangen = new System.Random(DateTime.Now.Millisecond);
        public float generate()
        {
            // A zero spread returns the value without drawing, so fixed values leave the generator
            // untouched.
            if (this.delta == 0) return this.value;
            switch (this.type)
            {             
                  // Uniform over [value - delta, value + delta). Value 4 and delta 2 give min 2
                  // and results from 2 up to, but not including, 6.
                  case DistributionType.rectangular:
                        double randnum = rangen.NextDouble();
                        float min = (this.value - delta);
                        double output = min + randnum * 2.0 * this.delta;
                        return (float)output;
                default:
                    // Box-Muller transform: two uniform draws become one standard normal draw,
                    // which is scaled by delta and shifted by value. So value 5, delta 1 gives
                    // results centred on 5 with standard deviation 1.
                    double u1 = 1.0 - rangen.NextDouble();
                    double u2 = rangen.NextDouble();
                    double randStdNormal = Math.Sqrt(-2.0 * Math.Log(u1)) *
                                   Math.Sin(2.0 * Math.PI * u2);
                    return (float)(this.value + this.delta * randStdNormal);
            }
        }
        /// <summary>
        /// Converts value and delta together and keeps the type, so 90 and 10 degrees become about
        /// 1.571 and 0.175 radians.
        /// </summary>
        public Dist to_rad()
        {
            float v = Microsoft.Xna.Framework.MathHelper.ToRadians(this.value);
            float d = Microsoft.Xna.Framework.MathHelper.ToRadians(this.delta);
            return new Dist(v, d, this.type);
        }
        public Dist to_grad()
        {
            float v = Microsoft.Xna.Framework.MathHelper.ToDegrees(this.value);
            float d = Microsoft.Xna.Framework.MathHelper.ToDegrees(this.delta);
            return new Dist(v, d, this.type);
        }

        public static Dist Parse(string p)
        {
            Dist dist = new Dist();
            // Groups 1 and 3 are signed runs of digits and dots, and group 2 is the separator.
            // "2-6" gives 2, "-", 6; "5+-1" gives 5, "+-", 1.
            MatchCollection mc = Regex.Matches(p, @"(\-?[\.\d]+)(\+\-|\-)(\-?[\.\d]+)");
            if (mc.Count == 0)
            {
                // A plain number becomes a fixed value with zero spread. Text that is not a number
                // throws FormatException here, outside the try block.
                dist.value = float.Parse(p, System.Globalization.CultureInfo.InvariantCulture);
                dist.delta = 0f;
                return dist;
            }
            else if (mc.Count > 1 || mc[0].Groups.Count != 4)
            {
                // Reached when the string holds more than one range.
                throw new Exception("Could not match distribution with string [" + p + "]");
            }
            Match m = mc[0];
            try
            {
                // A FormatException from either number is rethrown as a plain Exception that shows
                // both captured pieces and the whole input.
                float parsed1 = float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                float parsed2 = float.Parse(m.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture);
                if (m.Groups[2].Value == "-")
                {
                    // A dash range stores its midpoint and half-width whichever end comes first,
                    // so "2-6" and "6-2" both give value 4, delta 2.
                    dist.delta = System.Math.Abs(parsed2 - parsed1) / 2;
                    dist.value = System.Math.Min(parsed1, parsed2) + dist.delta;
                    dist.type = DistributionType.rectangular;
                }
                else if (m.Groups[2].Value == "+-")
                {
                    // "+-" is read as a centre and a standard deviation for a normal draw.
                    dist.value = parsed1;
                    dist.delta = parsed2;
                    dist.type = DistributionType.normal;
                }
                else
                {
                    throw new Exception("Could not match distribution with string [" + p + "]");
                }
            }
            catch (FormatException) { throw new Exception(string.Format("M1:{0} M2:{1} from \"{2}\"", m.Groups[1].Value, m.Groups[3].Value, p)); }
            return dist;
        }

        public override string ToString()
        {
            // Reverses Parse. A zero spread prints just the value, a normal Dist prints "5+-1",
            // and a rectangular one prints its two ends, so value 4, delta 2 gives "2-6".
            if (this.delta == 0.0f) return this.value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            switch (type)
            {
                case DistributionType.normal: return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}+-{1}", value, delta);
                default: return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}-{1}", value - delta, value + delta);
            }
        }
        /// <summary>
        /// Layout is the type as a 32-bit integer, then value and delta as 32-bit floats;
        /// binary_read reads them in the same order.
        /// </summary>
        public void binary_write(BinaryWriter bw)
        {
            bw.Write((int)this.type); bw.Write(this.value); bw.Write(this.delta);
        }
        /// <summary>
        /// Dist is a struct, so this fills the storage it is called on. Particle_Data calls it
        /// directly on fields and array elements, where the change persists.
        /// </summary>
        public void binary_read(BinaryReader br)
        {
            this.type = (DistributionType)br.ReadInt32();
            this.value = br.ReadSingle();
            this.delta = br.ReadSingle();
        }
    }
    public class Particle_Data : IBinarizable
    {
        /// <summary>
        /// Lifetime of particle
        /// </summary>
        public Dist _life=new Dist();
        /// <summary>
        /// Acceleration of particle
        /// </summary>
        public Dist[] _acceleration=new Dist[2];
        public Dist _opacity=new Dist();
        public Dist _opacity_velocity=new Dist();
        public int id;
        public string filename;
        /// <summary>
        /// -1 when the image comes from filename. The icon constructor sets filename to "".
        /// </summary>
        public int icon_index=-1;
        public int limit_y;
        public int blend;
        public string name;
        public Particle_Data(){}
        /// <summary>
        /// Takes the image from filename and sets icon_index to -1. The acceleration array is
        /// stored as given and needs at least two entries for binary_write and binary_read.
        /// </summary>
        public Particle_Data(string filename, Dist _life, Dist[] _acceleration, Dist _opacity, Dist _opacity_velocity, int blend, int limit_y)
        {
            this._life = _life;
            this._acceleration = _acceleration;
            this._opacity = _opacity;
            this._opacity_velocity = _opacity_velocity;
            this.blend = blend;
            this.limit_y = limit_y;
            this.filename = filename;
            this.icon_index = -1;
        }
        public Particle_Data(int icon_index, Dist _life, Dist[] _acceleration, Dist _opacity, Dist _opacity_velocity, int blend, int limit_y) {
            this._life = _life;
            this._acceleration = _acceleration;
            this._opacity = _opacity;
            this._opacity_velocity = _opacity_velocity;
            this.blend = blend;
            this.limit_y = limit_y;
            this.filename = "";
            this.icon_index = icon_index;
        }




        /// <summary>
        /// Field order: id, name, life, two accelerations, opacity, opacity velocity, filename,
        /// limit_y, icon_index, blend. BinaryWriter.Write(string) throws on null, so name and
        /// filename must be set; the parameterless constructor sets neither.
        /// </summary>
        public void binary_write(BinaryWriter bw) {
            bw.Write(id);
            bw.Write(name);
            _life.binary_write(bw); _acceleration[0].binary_write(bw); _acceleration[1].binary_write(bw);
            _opacity.binary_write(bw); _opacity_velocity.binary_write(bw);
            bw.Write(filename); bw.Write(limit_y); bw.Write(icon_index); bw.Write(blend);
        }
        /// <summary>
        /// Reads in the same order. _acceleration is not reallocated, so it must already hold two
        /// entries, as the field initializer provides.
        /// </summary>
        public void binary_read(BinaryReader br) {
            id = br.ReadInt32();
            name = br.ReadString();
            _life.binary_read(br); _acceleration[0].binary_read(br); _acceleration[1].binary_read(br);
            _opacity.binary_read(br); _opacity_velocity.binary_read(br);
            filename = br.ReadString(); limit_y=br.ReadInt32(); icon_index=br.ReadInt32(); blend=br.ReadInt32();
        }
    }
}
