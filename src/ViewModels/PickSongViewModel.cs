using Microsoft.Xna.Framework.Media;
using RingToneMaker.Models;
using RingToneMaker.Utils;
using RingtoneMakerRuntime;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace RingToneMaker.ViewModels
{
    /// <summary>
    /// Supplies grouped lists for the song, artist, album, genre and playlist pivot items, plus
    /// flags for empty or unsupported libraries.
    /// </summary>
    public class PickSongViewModel : ViewModelBase
    {
        /// <summary>
        /// Properties list for Pick a song (Pivot Items)
        /// Set default value
        /// </summary>
        #region properties
        private List<AlphaKeyGroup<ListItemMetaData>> _song;
        private List<AlphaKeyGroup<ListItemMetaData>> _artists;
        private List<AlphaKeyGroup<ListItemMetaData>> _albums;
        private List<AlphaKeyGroup<ListItemMetaData>> _genres;
        private List<AlphaKeyGroup<ListItemMetaData>> _playlists;


        public List<AlphaKeyGroup<ListItemMetaData>> Song
        {
            get
            {
                return _song;
            }
            set
            {
                _song = value;
                NotifyPropertyChanged("Song");

                // Search shows "no results" only while search is visible and every group is empty;
                // with 3 groups of counts 0, 0, 0 the flag is true, with 0, 2, 0 it is false. A
                // null list here would throw, so Song must always be given a list.
                NoSearchAvailable = (isSearchVisible &&
                    (_song.Count == 0 || _song.Where(n => n.Count == 0).Count() == _song.Count));
            }
        }

        public List<AlphaKeyGroup<ListItemMetaData>> Artists
        {
            get
            {
                return _artists;
            }
            set
            {
                _artists = value;
                NotifyPropertyChanged("Artists");
            }
        }

        public List<AlphaKeyGroup<ListItemMetaData>> Albums
        {
            get
            {
                return _albums;
            }
            set
            {
                _albums = value;
                NotifyPropertyChanged("Albums");
            }
        }

        public List<AlphaKeyGroup<ListItemMetaData>> Genres
        {
            get
            {
                return _genres;
            }
            set
            {
                _genres = value;
                NotifyPropertyChanged("Genres");
            }
        }

        public List<AlphaKeyGroup<ListItemMetaData>> Playlists
        {
            get
            {
                return _playlists;
            }
            set
            {
                _playlists = value;
                NotifyPropertyChanged("Playlists");
            }
        }


        private bool noPlaylistAvailable = false;
        /// <summary>
        /// Playlists not available, set this property
        /// </summary>
        public bool NoPlaylistAvailable
        {
            get
            {
                return noPlaylistAvailable;
            }
            set
            {
                noPlaylistAvailable = value;
                NotifyPropertyChanged("NoPlaylistAvailable");
            }
        }

        private bool noSongAvailable = false;
        /// <summary>
        /// Songs not available, set this property
        /// </summary>
        public bool NoSongAvailable
        {
            get
            {
                return noSongAvailable;
            }
            set
            {
                noSongAvailable = value;
                NotifyPropertyChanged("NoSongAvailable");
            }
        }

        private bool noSupportedSongs = false;
        /// <summary>
        /// Songs not available with supported formats, set this property
        /// </summary>
        public bool NoSupportedSongs
        {
            get
            {
                return noSupportedSongs;
            }
            set
            {
                noSupportedSongs = value;
                NotifyPropertyChanged("NoSupportedSongs");
            }
        }

        private bool noGenreAvailable = false;
        /// <summary>
        /// Genres not available, set this property
        /// </summary>
        public bool NoGenreAvailable
        {
            get
            {
                return noGenreAvailable;
            }
            set
            {
                noGenreAvailable = value;
                NotifyPropertyChanged("NoGenreAvailable");
            }
        }

        private bool noArtistAvailable = false;
        /// <summary>
        /// Artists not avilable, set this property
        /// </summary>
        public bool NoArtistAvailable
        {
            get
            {
                return noArtistAvailable;
            }
            set
            {
                noArtistAvailable = value;
                NotifyPropertyChanged("NoArtistAvailable");
            }
        }

        private bool noAlbumAvailable = false;
        /// <summary>
        /// Albums not available, set this property
        /// </summary>
        public bool NoAlbumAvailable
        {
            get
            {
                return noAlbumAvailable;
            }
            set
            {
                noAlbumAvailable = value;
                NotifyPropertyChanged("NoAlbumAvailable");
            }
        }


        /// <summary>
        /// Set only from the Song setter, so it reflects the last assigned song list and the search
        /// visibility at that time.
        /// </summary>
        private bool noSearchAvailable = false;
        public bool NoSearchAvailable
        {
            get
            {
                return noSearchAvailable;
            }
            set
            {
                noSearchAvailable = value;
                NotifyPropertyChanged("NoSearchAvailable");
            }
        }
        #endregion

        // Global variable to store reference to SongCollection
        public ISongCollection songCollection = null;
        public bool IsDataLoaded { get; private set; }
        private bool isVisible = true;
        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
                NotifyPropertyChanged("IsVisible");
            }
        }
        /// <summary>
        /// Read by the Song setter, so changing search visibility does not recompute
        /// NoSearchAvailable until Song is assigned again.
        /// </summary>
        private bool isSearchVisible = false;
        public bool IsSearchVisible
        {
            get
            {
                return isSearchVisible;
            }
            set
            {
                isSearchVisible = value;
                NotifyPropertyChanged("IsSearchVisible");
            }
        }

        /// <summary>
        /// Constructor for PickSongViewModel, takes the song collection
        /// </summary>
        public PickSongViewModel(ISongCollection songC)
        {
            // Exception
            if (songC == null)
            {
                // The collection is required because the constructor reads its library and pivot
                // lists right away.
                throw new ArgumentNullException();
            }

            // Assign reference to DataBase object (SongCollection)
            songCollection = songC;

            // Check if songs, albums, artists, genres or playlists are not avaliable
            if (songCollection.CurrentLib != null)
            {
                // Each flag is true when that part of the current library has zero entries.
                NoSongAvailable = songCollection.CurrentLib.Songs.Count == 0 ? true : false;
                NoAlbumAvailable = songCollection.CurrentLib.Albums.Count == 0 ? true : false;
                NoArtistAvailable = songCollection.CurrentLib.Artists.Count == 0 ? true : false;
                NoGenreAvailable = songCollection.CurrentLib.Genres.Count == 0 ? true : false;
                NoPlaylistAvailable = songCollection.CurrentLib.Playlists.Count == 0 ? true : false;
            }
            else
            {
                // Without a current library every category is reported as unavailable.
                NoSongAvailable = true;
                NoAlbumAvailable = true;
                NoArtistAvailable = true;
                NoGenreAvailable = true;
                NoPlaylistAvailable = true;
            }

            // Check if there is any non-supported song file (in album, artist, genre, playlist)
            if (!NoSongAvailable && songCollection.PivotItemSongs.Count == 0)
            {
                // Songs exist but none made it into the song pivot list, so the library is flagged
                // as holding no supported formats.
                NoSupportedSongs = true;
            }

            // Initialize list properties
            Song = new List<AlphaKeyGroup<ListItemMetaData>>();
            Genres = new List<AlphaKeyGroup<ListItemMetaData>>();
            Artists = new List<AlphaKeyGroup<ListItemMetaData>>();
            Albums = new List<AlphaKeyGroup<ListItemMetaData>>();
            Playlists = new List<AlphaKeyGroup<ListItemMetaData>>();

            // Lists start empty; LoadData fills them and sets this flag.
            IsDataLoaded = false;
        }


        /// <summary>
        /// Get the Song object at a specified index
        /// </summary>
        /// <param name="theSongIndex"></param>
        /// <returns></returns>
        public Song SelectedSong(int theSongIndex)
        {
            // The index is a position in the song list, mapped to the current library's song
            // list through WPRandom.librarySongIndex, so CurrentLib must be set and the index in
            // range, or this throws.
            return songCollection.CurrentLib.Songs[WPRandom.librarySongIndex[theSongIndex]];
        }

        public void CleanList()
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Middle);
        }
        /// <summary>
        /// Popuates all pivot items with information from the current library
        /// </summary>
        public void LoadData(bool isAppStarting = true)
		{
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Enter);
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);

            #region loading optimization
            // Songs are always grouped by title using the current thread culture, so group keys
            // follow the user's language.
            Song = AlphaKeyGroup<ListItemMetaData>.CreateGroups(songCollection.PivotItemSongs,
                    System.Threading.Thread.CurrentThread.CurrentCulture, (ListItemMetaData s) => { return s.ItemTitle; }, true);
            // When isAppStarting is false only the song list is rebuilt; genres, artists,
            // playlists and albums keep their previous contents.
            if (isAppStarting)
            {
                Genres = AlphaKeyGroup<ListItemMetaData>.CreateGroups(songCollection.PivotItemGenres,
                       System.Threading.Thread.CurrentThread.CurrentCulture, (ListItemMetaData l) => { return l.ItemTitle; }, true);
                Artists = AlphaKeyGroup<ListItemMetaData>.CreateGroups(songCollection.PivotItemArtists,
                       System.Threading.Thread.CurrentThread.CurrentCulture, (ListItemMetaData l) => { return l.ItemTitle; }, true);
                Playlists = AlphaKeyGroup<ListItemMetaData>.CreateGroups(songCollection.PivotItemPlaylists,
                       System.Threading.Thread.CurrentThread.CurrentCulture, (ListItemMetaData l) => { return l.ItemTitle; }, true);
                Albums = AlphaKeyGroup<ListItemMetaData>.CreateGroups(songCollection.PivotItemAlbums,
                     System.Threading.Thread.CurrentThread.CurrentCulture, (ListItemMetaData l) => { return l.ItemTitle; }, true);
            }
            #endregion
            // Set only after the chosen lists are built, so a true value means at least the song
            // list is populated.
            IsDataLoaded = true;
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Exit);
}

        /// <summary>
        /// Get the path and details of the song file, store in variables
        /// </summary>
        /// <param name="theSong">Song object</param>
        /// <param name="index">Song file index number</param>
        public void FetchIndexedSongInformation(Song theSong, int index)
        {
            // Show an error note if the file is corrupted (give app a chance to skip to the next file)
            if (theSong.Duration.TotalSeconds == 0)
            {
                // A zero duration is taken as a damaged file; the shared path is cleared so no
                // stale path from an earlier song stays in use.
                IsFileCorrupted = true;
                songCollection.SelectedSongPath = "";
                return;
            }

            // Get path to song file
            try
            {
                // The path and end time are read by index from the runtime, so the index must
                // match the song in the runtime's own list.
                SelectedSongPath = WPRunTime.GetIndexedStringAttribute(TSongStringAttribute.EnumSongStringAttribute_FileName, index);
                // The path is stored both here and on the shared collection so other view models
                // can read the selection.
                songCollection.SelectedSongPath = SelectedSongPath;

                // Get file size
                int fileSize = WPRunTime.GetIndexedIntAttribute(TSongIntAttribute.EnumSongIntAttribute_Length, index);

                // Get file name and set
                StripInformation(fileSize);
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}
