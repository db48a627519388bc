/*
 * Tests the rules behind the pages directly: alphabetic grouping, search matching and
 * highlighting, format size limits and file checks. A private subclass runs the protected file
 * check on a path and a size. The last test reaches the real editor view model through the app's
 * Ninject kernel, after starting the phone and opening a song.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using Ninject;
using RingToneMaker.Models;
using RingToneMaker.Utils;
using RingToneMaker.ViewModels;
using Xunit;

namespace RingToneMaker.Tests
{
    /// <summary>
    /// The rules the pages rest on: grouping, search matching, size limits, header checks.
    /// </summary>
    public class RuleTests : PhoneTest
    {
        /// <summary>
        /// Builds a one-item list; Single picks the only group that holds the item, whatever other
        /// groups CreateGroups returns.
        /// </summary>
        private static string GroupOf(string title)
        {
            var items = new List<ListItemMetaData> { new ListItemMetaData { ItemTitle = title } };
            return AlphaKeyGroup<ListItemMetaData>.CreateGroups(items, new CultureInfo("en-US"), i => i.ItemTitle, true)
                .Single(g => g.Count == 1).Key;
        }

        /// <summary>
        /// Leading "An" and "The" are skipped in any letter case, but a title that is only "The"
        /// keeps "t"; a digit gives "#", and an inverted question mark gives the globe.
        /// </summary>
        [Theory]
        [InlineData("An Hour Late", "h")]
        [InlineData("tHe Hour", "t")]
        [InlineData("The", "t")]
        [InlineData("9 Lives", "#")]
        [InlineData("¿Qué?", "🌐")]
        public void TitlesAreGroupedPastLeadingArticles(string title, string group)
        {
            Assert.Equal(group, GroupOf(title));
        }

        /// <summary>
        /// Each query word must begin a title word, in any order; "lo lo" fails on "Love Story"
        /// because it needs two words starting with "lo".
        /// </summary>
        [Theory]
        [InlineData("Love Story", "st lo", true)]
        [InlineData("Love Story", "ov", false)]
        [InlineData("Love Love", "lo lo", true)]
        [InlineData("Love Story", "lo lo", false)]
        public void QueryWordsMatchTheStartOfTitleWords(string target, string query, bool match)
        {
            Assert.Equal(match, SearchUtils.CatchTheQuery(target, query));
        }

        [Fact]
        public void RepeatedSearchWordMarksOnlyTheTextItMatches()
        {
            int marked, words, index = 0;
            // The same word typed twice marks the two letters of "Lo" only once, so the count is 2
            // rather than 4.
            Assert.Equal(new[] { true, true }, SearchUtils.highlightedLetters("Lo", "lo lo", out marked, out words, ref index));
            Assert.Equal(2, marked);
        }

        /// <summary>
        /// Exists only to call the protected StripInformation, which sets the flags read by the
        /// tests below.
        /// </summary>
        private class CheckedSong : ViewModelBase
        {
            public CheckedSong(string path, int size)
            {
                SelectedSongPath = path;
                StripInformation(size);
            }
        }

        /// <summary>
        /// Boundaries: 100000000 bytes is allowed for mp3 and one more is not, even with an
        /// upper-case extension; wma is over at 30000001, while m4a at 30000000 and m4b at 90000000
        /// pass.
        /// </summary>
        [Theory]
        [InlineData("a.mp3", 100000000, false)]
        [InlineData("a.MP3", 100000001, true)]
        [InlineData("a.wma", 30000001, true)]
        [InlineData("a.m4a", 30000000, false)]
        [InlineData("a.m4b", 90000000, false)]
        public void SizeLimitsDependOnTheFormat(string path, int size, bool oversize)
        {
            Assert.Equal(oversize, new CheckedSong(path, size).IsFileOversize);
        }

        [Fact]
        public void UnknownFormatEmptyFileAndNoPathAreFlagged()
        {
            Assert.False(new CheckedSong("a.ogg", 10).IsFormatSupported);
            Assert.True(new CheckedSong("a.mp3", 0).IsFileCorrupted);
            Assert.True(new CheckedSong(null, 10).IsFilePathEmpty);
        }

        [Fact]
        public void Mp4WithoutFtypIsRefused()
        {
            Start();
            Do("wait", "tap pickSong", "pick songListSelector Amber Circuit");
            var editor = ((App)Application.Current).Kernel.Get<RingToneEditViewModel>();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var file = store.CreateFile("bad.m4a"))
            {
                // Sixty-four zero bytes contain no "ftyp" box, so the split must report failure.
                file.Write(new byte[64], 0, 64);
            }
            Assert.False(editor.SplitM4A_M4R("bad.m4a", "out.m4r", 1, 2));
        }
    }
}
