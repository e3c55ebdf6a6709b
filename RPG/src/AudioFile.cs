/*
 * Describes a sound cue by file name, volume and pitch, and plays it through one static
 * SoundManager shared by every cue, which must be assigned before any play or stop call. Each
 * subclass prefixes its own Audio folder and picks its own play rule. Sound effects skip empty
 * names, music effects and BGM treat an empty name as stop, BGM skips restarting a track with the
 * same name as the last one, and BGS always stops the current loop first. All share one stream
 * layout of name, volume and pitch.
 */
using System.IO;
using Android.Runtime;

namespace RPG {
    using global::System;

    [Preserve(AllMembers = true)]
    public class AudioFile {
        public static SoundManager Sound;
        public string name;
        public int volume;
        public int pitch;

        public AudioFile() {
            initialize("", 100, 100);
        }

        public AudioFile(string name, int volume) {
            initialize(name, volume, 100);
        }

        public AudioFile(string name, int volume, int pitch) {
            initialize(name, volume, pitch);
        }

        /// <summary>
        /// Reads the stored values directly without calling initialize, so a loaded cue keeps
        /// whatever volume and pitch were written, including 0.
        /// </summary>
        public AudioFile (BinaryReader br) {
            name = br.ReadString();
            volume = br.ReadInt32();
            pitch = br.ReadInt32();
        }

        public void initialize(string name, int volume, int pitch) {
            this.name = name;
            this.volume = volume;
            this.pitch = pitch;
        }

        public virtual void play() {
            // An empty name plays nothing rather than asking for a file under Audio/SE/ with no
            // name.
            if (name != "")
                Sound.play_SE("Audio/SE/" + name, volume, pitch);
        }

        public virtual void stop() {
            Sound.stop_SE();
        }

        public void binary_write(BinaryWriter bw) {
            bw.Write(name);
            bw.Write(volume);
            bw.Write(pitch);
        }

        /// <summary>
        /// Writes the same three-field layout as binary_write, so it reads back as a cue with an
        /// empty name, volume 0 and pitch 0, which play treats as silence or as a stop request.
        /// </summary>
        public static void WriteEmpty(BinaryWriter bw) {
            bw.Write("");
            bw.Write(0);
            bw.Write(0);
        }
    }

    public class ME : AudioFile {
        /// <summary>
        /// The implicit base() call sets an empty name, volume 100 and pitch 100.
        /// </summary>
        public ME() {
        }

        public ME(BinaryReader br) : base(br) { }

        public override void play() {
            if (name == "")
                Sound.stop_ME();
            else
                Sound.play_ME("Audio/ME/" + name, volume, pitch);
        }

        public override void stop() {
            Sound.stop_ME("Audio/ME/" + name);
        }

        public static void fade(int time) {
            Sound.fade_ME(time);
        }
    }

    public class SE : AudioFile {
        public SE() {
            initialize("", 100, 100);
        }

        public SE(BinaryReader br) : base(br) { }
        public override void play() {
            if (name != "")
                Sound.play_SE("Audio/SE/" + name, volume, pitch);
        }

        public override void stop() {
            Sound.stop_SE();
        }
        
        public static void Stop() {
            Sound.stop_SE();
        }
    }

    public class BGM : AudioFile {
        public BGM() {
        }

        public BGM(BinaryReader br) : base(br) { }
        public BGM(string name, int volume, int pitch) : base(name, volume, pitch) { }

        public override void play() {
            if (name == "")
            {
                Sound.stop_BGM();
                // Forgetting the last track means the next play of any name, even the one just
                // stopped, starts playback.
                Sound.LastBGM = null;
            }
            else if (Sound.LastBGM == null || Sound.LastBGM.name != name)
            {
                Sound.play_BGM("Audio/BGM/" + name, volume, pitch);
                Sound.LastBGM = this;
            }
        }

        public override void stop() {
            Sound.stop_BGM("Audio/BGM/" + name);
            Sound.ClearLastBGM();
        }

        public static void fade(int time) {
            Sound.bgm_fade(time);
            Sound.ClearLastBGM();
        }

        public static void Pause() {
            Sound.bgm_pause();
        }

        public static void Unpause() {
            Sound.bgm_unpause();
        }
    }

    public class BGS : AudioFile {
        #region Constructors
        public BGS() { }
        public BGS(BinaryReader br) : base(br) { }
        public BGS(string name, int volume, int pitch) : base(name, volume, pitch) { }
        #endregion

        public override void play() {
            Sound.stop_BGS();

            if (name == "")
            {
                Sound.ClearLastBGS();
            }
            else
            {
                Sound.play_BGS("Audio/BGS/" + name, volume, pitch);
                Sound.LastBGS = this;
            }
        }

        public override void stop() {
            Sound.stop_BGS();
            Sound.ClearLastBGS();
        }

        public static void fade(int time) {
            Sound.bgs_fade(time);
            Sound.ClearLastBGS();
        }

        public static void Pause()
        {
            Sound.bgs_pause();
        }

        public static void Unpause() {
            Sound.bgs_unpause();
        }
    }
}
