/*
 * Holds one particle emitter's settings and serializes them: binary_write emits id, name, the kind
 * as an int, then x, y, speed, angle and output rate, and binary_read consumes them in that exact
 * order, so both methods must change together.
 */
using System;
using System.IO;

namespace RPG
{
    public class Particle_Generator_Data : IBinarizable
    {
        /* Fields
         */
        public int id;
        public String name;
        public ParticleGeneratorType type;
        public Dist x, y;
        public Dist velocity_modulus = default(Dist);
        public Dist angle_rad = default(Dist);
        public Dist particleOutputRate = new Dist(0.34f, 0);

        public Particle_Generator_Data (ParticleGeneratorType type, Dist delta_x, Dist delta_y, Dist particle_speed, Dist particle_angle_grad, Dist particle_output_rate)
        {
            this.type = type;

            velocity_modulus = particle_speed;
            // The angle argument is passed through to_rad, so angle_rad holds the converted value
            // rather than the argument itself.
            angle_rad = particle_angle_grad.to_rad();

            x = delta_x;
            y = delta_y;

            particleOutputRate = particle_output_rate;
        }

        public Particle_Generator_Data()
        {
        }


        /* Methods
         */

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            // BinaryWriter.Write(string) throws on null, and the parameterless constructor leaves
            // name unset, so name must be assigned before writing.
            bw.Write(name);
            bw.Write((int) type);

            x.binary_write(bw);
            y.binary_write(bw);

            velocity_modulus.binary_write(bw);
            angle_rad.binary_write(bw);

            particleOutputRate.binary_write(bw);
        }
        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            name = br.ReadString();
            // The cast accepts any int, including values that match no named ParticleGeneratorType
            // member.
            type = (ParticleGeneratorType) br.ReadInt32();

            x.binary_read(br);
            y.binary_read(br);

            velocity_modulus.binary_read(br);
            angle_rad.binary_read(br);

            particleOutputRate.binary_read(br);
        }

        public override String ToString()
        {
            return name;
        }
    }
}
