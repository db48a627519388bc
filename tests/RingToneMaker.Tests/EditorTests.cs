using System;
using System.IO;
using System.Linq;
using NAudio.Wave;
using Xunit;

namespace RingToneMaker.Tests
{
    /// <summary>
    /// Jobs 8 to 14 and 18: trimming each format, preview, make another, the editor hint.
    /// </summary>
    public class EditorTests : PhoneTest
    {
        private string OpenEditor(string title)
        {
            Start();
            return Do("wait", "tap pickSong", "pick songListSelector " + title);
        }

        private byte[] SaveWindow(string title, string file)
        {
            OpenEditor(title);
            string screen = Do("set startSlider 5", "set endSlider 15", "button save");
            Assert.Contains("make another ringtone", screen);
            return File.ReadAllBytes(Path.Combine(RingtoneFolder, file));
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
                seconds += (double)frame.SampleCount / frame.SampleRate;
            }
            Assert.InRange(seconds, 10.0, 10.1);
        }

        [Fact]
        public void WmaWindowIsSavedAsThePacketsOfThatSpan()
        {
            byte[] ringtone = SaveWindow("Windward Steps", "Windward Steps.wma");
            byte[] song = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "PhoneLibrary/music/windward.wma"));
            Assert.Equal(song.Take(16), ringtone.Take(16));
            Assert.InRange(ringtone.Length, song.Length * 10 / 25 / 2, song.Length * 10 / 25 * 2);
        }

        [Fact]
        public void M4aWindowIsSavedAsAnMp4RingtoneOfThatSpan()
        {
            byte[] ringtone = SaveWindow("Amber Circuit", "Amber Circuit.m4r");
            Assert.Equal("ftyp", System.Text.Encoding.ASCII.GetString(ringtone, 4, 4));
            Assert.Equal(10.0, Mp4Seconds(ringtone), 0);
        }

        [Fact]
        public void M4rWindowIsSavedAsAnMp4OfThatSpan()
        {
            byte[] ringtone = SaveWindow("Gentle Static", "Gentle Static.m4r");
            Assert.Equal(10.0, Mp4Seconds(ringtone), 0);
        }

        [Fact]
        public void AacWindowIsSavedAsAdtsFramesOfThatSpan()
        {
            byte[] ringtone = SaveWindow("The Quiet Orbit", "The Quiet Orbit.m4r");
            int frames = 0;
            for (int i = 0; i + 6 < ringtone.Length; frames++)
            {
                Assert.Equal(0xff, ringtone[i]);
                i += ((ringtone[i + 3] & 3) << 11) | (ringtone[i + 4] << 3) | (ringtone[i + 5] >> 5);
            }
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
            int scale = (file[i + 16] << 24) | (file[i + 17] << 16) | (file[i + 18] << 8) | file[i + 19];
            int duration = (file[i + 20] << 24) | (file[i + 21] << 16) | (file[i + 22] << 8) | file[i + 23];
            return (double)duration / scale;
        }

        private static int IndexOf(byte[] file, string tag)
        {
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
