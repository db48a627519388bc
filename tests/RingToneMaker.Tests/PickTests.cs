/*
 * Covers the song picker: its grouped song list, search, and the album, genre, playlist and artist
 * lists, each leading to the editor. Songs that cannot be used must leave the picker open and show
 * a note. Each test opens the picker through the main page first. Assertions rely on the titles
 * and counts of the song library the phone loads.
 */
using System.Linq;
using Xunit;

namespace RingToneMaker.Tests
{
    /// <summary>
    /// Reaching the editor from each list, and the error notes on the way.
    /// </summary>
    public class PickTests : PhoneTest
    {
        /// <summary>
        /// The "wait" lets the library finish loading before the pick button is tapped, as the main
        /// page shows progress until then.
        /// </summary>
        private string OpenPicker()
        {
            Start();
            return Do("wait", "tap pickSong");
        }

        [Fact]
        public void SongsAreGroupedAndAGoodSongOpensTheEditor()
        {
            string screen = OpenPicker();
            // Carriage returns are removed so the check holds on any line ending; a group letter
            // is on its own line with numbered songs indented under it.
            Assert.Contains("  a\n    1. Amber Circuit - The Copper Finches", screen.Replace("\r", ""));
            Assert.Contains("  q\n    8. The Quiet Orbit", screen.Replace("\r", ""));
            Assert.Contains("== RingToneEditPage ==", Do("pick songListSelector Morning Tide"));
        }

        /// <summary>
        /// Each title stands for a different failure: two refused formats, a file over the size
        /// limit, and a song that fails to save.
        /// </summary>
        [Theory]
        [InlineData("Hollow Reed", "format")]
        [InlineData("Kite Over Marsh", "format")]
        [InlineData("Ocean Ledger", "too big")]
        [InlineData("Unlisted Echo", "save")]
        public void BadSongsShowTheirNoteAndStay(string title, string note)
        {
            OpenPicker();
            Assert.Contains("== PickSongPage ==", Do("pick songListSelector " + title));
            // Only the last "[message]" line is checked, which is the note shown by this pick
            // rather than an earlier one.
            Assert.Contains(note, Output.ToString().Split('\n').Last(l => l.StartsWith("[message]")));
        }

        [Fact]
        public void SearchNarrowsByTitleOrArtistAndBackLeavesIt()
        {
            OpenPicker();
            // "quiet" matches a title, while the next query, "fenwhistle", matches only through
            // the artist name.
            string screen = Do("button search", "type searchBox quiet");
            Assert.Contains("The Quiet Orbit", screen);
            Assert.DoesNotContain("Amber Circuit", screen);
            screen = Do("type searchBox fenwhistle");
            Assert.Contains("Windward Steps", screen);
            Assert.DoesNotContain("Morning Tide", screen);
            Assert.Contains("no results", Do("type searchBox zzz"));
            // Leaving search restores the full list with the songs pivot selected, as the asterisk
            // marks.
            screen = Do("back");
            Assert.Contains("== PickSongPage ==", screen);
            Assert.Contains("*songs | playlists | genres | artists | albums", screen);
            Assert.Contains("Amber Circuit", screen);
        }

        [Fact]
        public void AlbumShowsItsSongsWithArt()
        {
            OpenPicker();
            Assert.Contains("Tinleaf Garden - The Copper Finches [art]", Do("pivot PivotItemAlbums"));
            string screen = Do("pick albumslistSelector Tinleaf Garden");
            Assert.Contains("== SelectedListPage ==", screen);
            Assert.Contains("[art AlbumPic]", screen);
            // Brief Spark is picked without leaving the album page, while Amber Circuit opens the
            // editor.
            Assert.Contains("== SelectedListPage ==", Do("pick listSelector Brief Spark"));
            Assert.Contains("== RingToneEditPage ==", Do("pick listSelector Amber Circuit"));
        }

        [Fact]
        public void GenreShowsItsSongs()
        {
            OpenPicker();
            string screen = Do("pivot PivotItemGenres", "pick genreslistSelector folk");
            Assert.Contains("Windward Steps", screen);
            Assert.DoesNotContain("Amber Circuit", screen);
            Assert.Contains("== RingToneEditPage ==", Do("pick listSelector Windward Steps"));
        }

        [Fact]
        public void PlaylistsShowCountsAndTheirSongs()
        {
            OpenPicker();
            string screen = Do("pivot PivotItemPlaylists");
            Assert.Contains("Evening Mix - 4 songs", screen);
            // The count text is singular for one song and plural otherwise.
            Assert.Contains("Road Trip - 1 song", screen);
            Assert.Contains("Gentle Static", Do("pick playlistslistSelector Evening Mix"));
            Assert.Contains("== RingToneEditPage ==", Do("pick listSelector Gentle Static"));
        }

        [Fact]
        public void ArtistLeadsToSongsAndAlbums()
        {
            OpenPicker();
            string screen = Do("pivot PivotItemArtists", "pick artistslistSelector Oskar Fenwhistle");
            Assert.Contains("Windward Steps", screen);
            Assert.DoesNotContain("Morning Tide", screen);
            Assert.Contains("== RingToneEditPage ==", Do("pick songslist Windward Steps"));
            // Two backs go from the editor to the artist page and then to the artist list, so the
            // next pick starts from that list.
            Do("back", "back");
            screen = Do("pick artistslistSelector Velmora Quartet");
            Assert.Contains("Morning Tide", screen);
            Assert.DoesNotContain("Windward Steps", screen);
            screen = Do("pivot artistAlbums", "pick albumslist Lamplit Ferry");
            Assert.Contains("Gentle Static", screen);
            // The screen returned here still lists the song; Phone.Screen is read again to check
            // that the editor has opened.
            Assert.Contains("Gentle Static", Do("pick listSelector Gentle Static"));
            Assert.Contains("== RingToneEditPage ==", Phone.Screen());
        }
    }
}
