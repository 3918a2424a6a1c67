using System.IO;
using System.Text;

namespace ContentBuilder
{
    /// <summary>
    /// Writes a silent XACT set in the layouts MonoGame's AudioEngine, WaveBank and SoundBank read:
    /// one category, and two pairs of banks, "sfx" and "music": each wave bank holds a tenth of a second
    /// of silent 16 bit PCM, and its sound bank a simple cue playing that wave for every name the game
    /// plays or stops.
    /// </summary>
    static class Audio
    {
        /// <summary>
        /// Every name the game plays or stops, spelled exactly as the game asks for it. Each cue is
        /// stored by its name, so any name the game asks for must appear here.
        /// </summary>
        static readonly string[] Cues = { "music", "menuselect", "MenuSwoosh", "MenuConfirm", "CrowdLoop",
            "crowd_cheering_after_goal_scored", "CrowdGoalMiss", "whistle", "BallKickSoft", "Footballkick", "BallKickHard" };
        static readonly string[] MusicCues = { "LevelMusic" };

        /// <summary>
        /// This is a tenth of a second at 22050 Hz. At 2 bytes a sample, each wave's data is 4410
        /// bytes.
        /// </summary>
        const int Samples = 2205;   // mono 22050 Hz

        public static void WriteAll(string contentDir)
        {
            WriteSettings(Path.Combine(contentDir, "PenaltyShootout.xgs"));
            WriteWaveBank(Path.Combine(contentDir, "sfx.xwb"), "sfx");
            WriteSoundBank(Path.Combine(contentDir, "sounds.xsb"), "sfx", Cues);
            WriteWaveBank(Path.Combine(contentDir, "music.xwb"), "music");
            WriteSoundBank(Path.Combine(contentDir, "music.xsb"), "music", MusicCues);
        }

        /// <summary>
        /// Builds a 64 byte name field padded with zeros. A name longer than 64 ASCII bytes makes
        /// CopyTo throw.
        /// </summary>
        static byte[] Name64(string name)
        {
            byte[] bytes = new byte[64];
            Encoding.ASCII.GetBytes(name).CopyTo(bytes, 0);
            return bytes;
        }

        static void WriteSettings(string path)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("XGSF"));
                // The header takes 77 bytes: 4 of magic, 15 of versions, time and platform, 14 of
                // counts and 44 of offsets. So the category written next starts at 77, and its 10
                // bytes put the name table at 87.
                w.Write((ushort)46); w.Write((ushort)42); w.Write((ushort)0);   // tool version, format version, crc
                w.Write(0L); w.Write((byte)1);                                   // last modified, platform
                w.Write((ushort)1); w.Write((ushort)0);                          // categories, variables
                w.Write((ushort)0); w.Write((ushort)0);                          // unknown
                w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)0);      // rpc curves, dsp presets, dsp parameters
                // offsets: categories, variables, 4 unknown or index tables, category names, variable names, rpc, dsp presets, dsp parameters
                w.Write(77); w.Write(0); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
                w.Write(87); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
                // category: no instance limit, no fades, 0 dB, public
                w.Write((byte)0xff); w.Write((ushort)0); w.Write((ushort)0); w.Write((byte)0);
                w.Write((ushort)0); w.Write((byte)0xb4); w.Write((byte)2);
                w.Write(Encoding.ASCII.GetBytes("Default\0"));
            }
        }

        static void WriteWaveBank(string path, string name)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("WBND"));
                // Twelve bytes of header plus five 8 byte segment entries put the bank data at 52.
                // Its 96 bytes end at 148, where the one 24 byte entry sits, so the wave data
                // starts at 172.
                w.Write(46); w.Write(44);                   // version, header version
                // segments (offset, length): bank data, entry metadata, seek tables, entry names, wave data
                w.Write(52); w.Write(96);
                w.Write(148); w.Write(24);
                w.Write(0); w.Write(0);
                w.Write(0); w.Write(0);
                w.Write(172); w.Write(Samples * 2);
                // bank data: in memory, one entry; metadata size, name size, alignment, compact format, build time
                w.Write(0); w.Write(1); w.Write(Name64(name));
                // The 24 here must match the entry written next. Its duration keeps the 4 low flag
                // bits clear. Its format word packs tag 0 (PCM) into bits 0-1, 1 channel from bit
                // 2, 22050 Hz from bit 5, block align 2 from bit 23, and sets bit 31 for 16 bit.
                w.Write(24); w.Write(0); w.Write(4); w.Write(0); w.Write(0L);
                // entry: duration, format (PCM, mono, 22050 Hz, block align 2, 16 bit), offset, length, loop start, loop length
                w.Write(Samples << 4); w.Write(1 << 2 | 22050 << 5 | 2 << 23 | 1 << 31);
                w.Write(0); w.Write(Samples * 2); w.Write(0); w.Write(0);
                // In 16 bit signed PCM, zero samples are silence.
                w.Write(new byte[Samples * 2]);
            }
        }

        static void WriteSoundBank(string path, string waveBank, string[] cues)
        {
            // The names are written back to back, each ended by a null, and the table length
            // counts every terminator.
            byte[] names = Encoding.ASCII.GetBytes(string.Join("\0", cues) + "\0");
            // The fixed header is 74 bytes, and the 64 byte wave bank name follows at 74, so the
            // cue names start at 138. For the music bank, "LevelMusic" plus its null is 11 bytes,
            // which puts the cues at 149 and the sound at 149 + 5 = 154.
            int cuesOffset = 138 + names.Length;
            // Each simple cue entry is 5 bytes: a flag byte followed by the sound's offset.
            int soundOffset = cuesOffset + cues.Length * 5;
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Encoding.ASCII.GetBytes("SDBK"));
                w.Write((ushort)46); w.Write((ushort)43); w.Write((ushort)0);   // tool version, format version, crc
                w.Write(0L); w.Write((byte)1);                                   // last modified, platform
                w.Write((ushort)cues.Length); w.Write((ushort)0);                // simple cues, complex cues
                w.Write((ushort)0); w.Write((ushort)cues.Length);                // unknown, all cues
                w.Write((byte)1); w.Write((ushort)1);                            // wave banks, sounds
                w.Write((ushort)names.Length); w.Write((ushort)0);               // cue name table length, unknown
                // offsets: simple cues, complex cues, cue names, unknown, variation tables, unknown,
                // wave bank names, cue name hash table, hash values, sounds
                w.Write(cuesOffset); w.Write(0); w.Write(138); w.Write(0); w.Write(0);
                w.Write(0); w.Write(74); w.Write(0); w.Write(0); w.Write(soundOffset);
                w.Write(Name64(waveBank));
                w.Write(names);
                foreach (string cue in cues)
                {
                    // Every cue points at the same single sound.
                    w.Write((byte)0); w.Write(soundOffset);
                }
                // the sound: simple, category 0, 0 dB, no pitch, priority, filter, track 0 of wave bank 0
                w.Write((byte)0); w.Write((ushort)0); w.Write((byte)0xb4); w.Write((short)0);
                w.Write((byte)0); w.Write((ushort)0); w.Write((ushort)0); w.Write((byte)0);
            }
        }
    }
}
