/*
 * Tests the ringtone editor end to end by sending console-phone commands through the PhoneTest
 * helpers Start and Do, each of which is used here as returning the screen text. OpenEditor picks
 * a song from the list. SaveWindow sets the window to 5–15 seconds, saves it and reads the
 * ringtone back from RingtoneFolder. SaveVariant first writes a one-song library holding an
 * altered copy of a sample, which reaches WMA and MP4 layouts the stock files lack. The save tests
 * then check the file's structure byte by byte, using the big-endian MP4 helpers at the end.
 */
using System;
using System.IO;
using System.Linq;
using NAudio.Wave;
using Xunit;

namespace RingToneMaker.Tests
{
    /// <summary>
    /// Trimming each format, preview, make another, the editor hint.
    /// </summary>
    public class EditorTests : PhoneTest
    {
        private string OpenEditor(string title, string library = null)
        {
            Start(library: library);
            // The result is the screen after the last command, which is the editor for the picked
            // title.
            return Do("wait", "tap pickSong", "pick songListSelector " + title);
        }

        private byte[] SaveWindow(string title, string file, string library = null)
        {
            OpenEditor(title, library);
            // A window from 5 to 15 seconds is 10 seconds long, which is why every save test below
            // expects a span of 10.
            string screen = Do("set startSlider 5", "set endSlider 15", "button save");
            Assert.Contains("make another ringtone", screen);
            return File.ReadAllBytes(Path.Combine(RingtoneFolder, file));
        }

        /// <summary>
        /// Saves the window of "Variant", the one song of a library that holds the sample file
        /// after change.
        /// </summary>
        private byte[] SaveVariant(string sample, int seconds, Func<byte[], byte[]> change)
        {
            string library = Path.Combine(RingtoneFolder, "library");
            Directory.CreateDirectory(library);
            byte[] song = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "PhoneLibrary/music", sample));
            File.WriteAllBytes(Path.Combine(library, sample), change(song));
            // The song gets id 1 and the given duration in seconds, so the picker shows "Variant"
            // as its only item.
            File.WriteAllText(Path.Combine(library, "library.xml"), "<library><song id=\"1\" file=\"" + sample +
                "\" name=\"Variant\" artist=\"A\" album=\"B\" genre=\"C\" duration=\"" + seconds + "\" protected=\"false\"/></library>");
            // A WMA source is saved as .wma, and every other format here is saved as .m4r.
            return SaveWindow("Variant", sample.EndsWith(".wma") ? "Variant.wma" : "Variant.m4r", library);
        }

        [Fact]
        public void Mp3WindowIsSavedAsFramesOfThatSpan()
        {
            byte[] ringtone = SaveWindow("Morning Tide", "Morning Tide.mp3");
            double seconds = 0;
            var stream = new MemoryStream(ringtone);
            Mp3Frame frame;
            while ((frame = Mp3Frame.LoadFromStream(stream)) != null)
            {
                // Each frame lasts SampleCount / SampleRate seconds, for example 1152 / 44100 ≈
                // 0.026 s, and the sum of these gives the saved length.
                seconds += (double)frame.SampleCount / frame.SampleRate;
            }
            // The upper bound of 10.1 leaves room for a last whole frame that runs past the window
            // end.
            Assert.InRange(seconds, 10.0, 10.1);
        }

        [Fact]
        public void WmaWindowIsSavedAsThePacketsOfThatSpan()
        {
            byte[] ringtone = SaveWindow("Windward Steps", "Windward Steps.wma");
            byte[] song = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "PhoneLibrary/music/windward.wma"));
            // The first 16 bytes, which are the ASF header object's GUID, must come through
            // unchanged.
            Assert.Equal(song.Take(16), ringtone.Take(16));
            // The bounds are half and twice 10/25 of the song's size, so a 100000-byte song allows
            // 20000 to 80000 bytes.
            Assert.InRange(ringtone.Length, song.Length * 10 / 25 / 2, song.Length * 10 / 25 * 2);
        }

        [Fact]
        public void WmaOfMoreThan84PacketsIsSavedAsWholePackets()
        {
            // windward.wma grown from 68 to 100 packets of 1140 bytes by repeating its first 32.
            byte[] ringtone = SaveVariant("windward.wma", 36, file =>
            {
                // This is the low half of the header object's size at 16. The data object follows
                // at this offset, and its packets begin 50 bytes further on.
                int header = BitConverter.ToInt32(file, 16);
                // Packets 0–31 are appended as packets 68–99, and the loop below rewrites their
                // times and numbers.
                byte[] longer = file.Concat(file.Skip(header + 50).Take(32 * 1140)).ToArray();
                for (int k = 68; k < 100; k++)
                {
                    // Send time, media object number and presentation time of packet k.
                    byte[] ms = BitConverter.GetBytes((int)(k * 8192000L / 22050));
                    ms.CopyTo(longer, header + 50 + k * 1140 + 7);
                    longer[header + 50 + k * 1140 + 14] = (byte)k;
                    ms.CopyTo(longer, header + 50 + k * 1140 + 24);
                }
                // File properties (at 30): file size, packet count, play and send durations.
                BitConverter.GetBytes((long)longer.Length).CopyTo(longer, 70);
                BitConverter.GetBytes(100L).CopyTo(longer, 86);
                // 32 × 81920000000 / 22050 = 118886167 units of 100 ns, about 11.9 s, which are
                // the 32 added packets.
                BitConverter.GetBytes(BitConverter.ToInt64(file, 94) + 32 * 81920000000L / 22050).CopyTo(longer, 94);
                BitConverter.GetBytes(BitConverter.ToInt64(file, 102) + 32 * 81920000000L / 22050).CopyTo(longer, 102);
                // Data object: size and packet count.
                BitConverter.GetBytes(50 + 100 * 1140L).CopyTo(longer, header + 16);
                BitConverter.GetBytes(100L).CopyTo(longer, header + 40);
                return longer;
            });
            // The header size locates the saved data object, and its packet count is read at +40.
            int size = BitConverter.ToInt32(ringtone, 16), packets = BitConverter.ToInt32(ringtone, size + 40);
            // At about 371.5 ms a packet, 10 s is about 26.9 packets, and the range allows
            // rounding to whole packets.
            Assert.InRange(packets, 26, 29);
            // The file must end exactly after whole packets, with nothing partial.
            Assert.Equal(size + 50 + packets * 1140, ringtone.Length);
            for (int p = size + 50; p < ringtone.Length; p += 1140)
            {
                // Stepping 1140 bytes from the first packet must land on 0x82 at every packet
                // start, so a shifted or cut packet fails.
                Assert.Equal(0x82, ringtone[p]);
            }
        }

        [Fact]
        public void M4aWindowIsSavedAsAnMp4RingtoneOfThatSpan()
        {
            byte[] ringtone = SaveWindow("Amber Circuit", "Amber Circuit.m4r");
            // The box type follows its 4-byte size, so ftyp must be the first box.
            Assert.Equal("ftyp", System.Text.Encoding.ASCII.GetString(ringtone, 4, 4));
            // A precision of 0 compares the values rounded to whole seconds.
            Assert.Equal(10.0, Mp4Seconds(ringtone), 0);
        }

        [Fact]
        public void M4rWindowIsSavedAsAnMp4OfThatSpan()
        {
            byte[] ringtone = SaveWindow("Gentle Static", "Gentle Static.m4r");
            Assert.Equal(10.0, Mp4Seconds(ringtone), 0);
        }

        [Fact]
        public void M4aWithAMillisecondMovieTimescaleKeepsItsSpan()
        {
            // amber.m4a with its movie timescale, and so the movie and track durations, in ms.
            byte[] ringtone = SaveVariant("amber.m4a", 24, file =>
            {
                int mvhd = IndexOf(file, "mvhd"), tkhd = IndexOf(file, "tkhd");
                // The timescale sits at +16 and the duration at +20 from the tag, so 24 s at
                // 22050, which is 529200, becomes 24000.
                Put32(file, mvhd + 16, 1000);
                Put32(file, mvhd + 20, Get32(file, mvhd + 20) * 1000 / 22050);
                Put32(file, tkhd + 24, Get32(file, tkhd + 24) * 1000 / 22050);
                return file;
            });
            Assert.Equal(10.0, Mp4Seconds(ringtone), 0);
            // The track header duration, at tkhd+24, must equal the movie duration, because both
            // are in the movie timescale.
            Assert.Equal(Get32(ringtone, IndexOf(ringtone, "mvhd") + 20), Get32(ringtone, IndexOf(ringtone, "tkhd") + 24));
        }

        [Fact]
        public void M4rWithA32ByteFtypIsSavedWithItsAudioWhereTheChunkTablePoints()
        {
            // gentle.m4r with two more compatible brands, so its ftyp is 32 bytes, not 24.
            byte[] ringtone = SaveVariant("gentle.m4r", 22, file =>
            {
                // Eight bytes of brands go in after the 24-byte ftyp, and byte 3, the low byte of
                // its big-endian size, becomes 32.
                byte[] longer = file.Take(24).Concat(System.Text.Encoding.ASCII.GetBytes("isomiso2")).Concat(file.Skip(24)).ToArray();
                longer[3] = 32;
                int stco = IndexOf(longer, "stco");
                // stco holds its entry count at +8 and absolute file offsets from +12, so each
                // chunk offset moves by the 8 inserted bytes.
                for (int k = 0; k < Get32(longer, stco + 8); k++)
                {
                    Put32(longer, stco + 12 + 4 * k, Get32(longer, stco + 12 + 4 * k) + 8);
                }
                return longer;
            });
            // A box starts with its size, 4 bytes before its type.
            int moov = IndexOf(ringtone, "moov") - 4;
            // The first chunk offset must point just past the mdat tag, at the start of its
            // payload.
            Assert.Equal(IndexOf(ringtone, "mdat") + 4, Get32(ringtone, IndexOf(ringtone, "stco") + 12));
            // moov must run exactly to the end of the file.
            Assert.Equal(ringtone.Length, moov + Get32(ringtone, moov));
            Assert.Equal(10.0, Mp4Seconds(ringtone), 0);
        }

        [Fact]
        public void M4rAt44100HzKeepsItsSpan()
        {
            // gentle.m4r with its audio timescale, and so its media duration, at 44100 Hz.
            byte[] ringtone = SaveVariant("gentle.m4r", 23, file =>
            {
                int mdhd = IndexOf(file, "mdhd");
                Put32(file, mdhd + 16, 44100);
                // Get32 returns a long, so 1104000 × 44100 (23 s at 48000) does not overflow and
                // gives 1014300.
                Put32(file, mdhd + 20, Get32(file, mdhd + 20) * 44100 / 48000);
                return file;
            });
            Assert.Equal(10.0, Mp4Seconds(ringtone), 0);
            Assert.Equal(Get32(ringtone, IndexOf(ringtone, "mvhd") + 20), Get32(ringtone, IndexOf(ringtone, "tkhd") + 24));
        }

        [Fact]
        public void AacWindowIsSavedAsAdtsFramesOfThatSpan()
        {
            byte[] ringtone = SaveWindow("The Quiet Orbit", "The Quiet Orbit.m4r");
            int frames = 0;
            // The i + 6 bound keeps the 6 header bytes read below inside the file.
            for (int i = 0; i + 6 < ringtone.Length; frames++)
            {
                Assert.Equal(0xff, ringtone[i]);
                // The ADTS frame length is 13 bits: the low 2 bits of byte 3, all of byte 4 and
                // the top 3 bits of byte 5.
                i += ((ringtone[i + 3] & 3) << 11) | (ringtone[i + 4] << 3) | (ringtone[i + 5] >> 5);
            }
            // 10 × 43 = 430, which fits 1024-sample frames at 44100 Hz, about 43 to a second.
            Assert.Equal(10 * 43, frames);
        }

        [Fact]
        public void PreviewPlaysFromTheWindowStart()
        {
            OpenEditor("Morning Tide");
            string screen = Do("set startSlider 7", "button play");
            Assert.Contains("[media audioClip] Playing at 00:00:07", screen);
            Assert.Contains("Paused", Do("button pause"));
        }

        [Fact]
        public void PreviewPlaysTheNextSongToo()
        {
            OpenEditor("Morning Tide");
            // Going back to the picker and choosing another song checks that the player starts for
            // a second song as well.
            Do("back", "pick songListSelector Windward Steps");
            Assert.Contains("[media audioClip] Playing", Do("button play"));
        }

        [Fact]
        public void MakeAnotherLeadsToThePickerAgain()
        {
            SaveWindow("Morning Tide", "Morning Tide.mp3");
            Assert.Contains("== PickSongPage ==", Do("tap pickSong"));
        }

        [Fact]
        public void HintShowsUntilTheFourthClose()
        {
            // Each pass closes the app, so the tip must still show on the first four opens and be
            // gone on the fifth.
            for (int run = 1; run <= 4; run++)
            {
                Assert.Contains("tip", OpenEditor("Morning Tide"));
                Phone.Close();
            }
            Assert.DoesNotContain("tip", OpenEditor("Morning Tide"));
        }

        // Duration in the movie header (mvhd): timescale and duration.
        private static double Mp4Seconds(byte[] file)
        {
            int i = IndexOf(file, "mvhd");
            // Duration / timescale, so 220500 / 22050 gives 10.
            return (double)Get32(file, i + 20) / Get32(file, i + 16);
        }

        // Big-endian 32-bit fields, as MP4 boxes hold them.
        private static long Get32(byte[] file, int i)
        {
            // The uint cast keeps a value with its top bit set positive, up to 4294967295, instead
            // of a negative int.
            return (uint)((file[i] << 24) | (file[i + 1] << 16) | (file[i + 2] << 8) | file[i + 3]);
        }

        private static void Put32(byte[] file, int i, long value)
        {
            for (int k = 0; k < 4; k++)
            {
                // The most significant byte is written first, with shifts of 24, 16, 8 and 0, and
                // only the low 32 bits are kept.
                file[i + k] = (byte)(value >> (24 - 8 * k));
            }
        }

        private static int IndexOf(byte[] file, string tag)
        {
            // This gives the position of the first match of the four ASCII characters, which is a
            // box's type field, or -1 when there is none.
            for (int i = 0; i + 4 < file.Length; i++)
            {
                if (file[i] == tag[0] && file[i + 1] == tag[1] && file[i + 2] == tag[2] && file[i + 3] == tag[3])
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
