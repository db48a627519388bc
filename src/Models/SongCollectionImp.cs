/*
 * Builds display lists of the device music library's songs, albums, artists, playlists and genres
 * on a background thread, and stores the user's current selection. The constructor opens a
 * MediaLibrary on the first available media source and starts a BackgroundWorker that runs LoadDB.
 * When the worker completes, IsDBLoaded is set and DBLoaded is raised, and from then on the
 * PivotItem lists are complete. Song entries are mapped through WPRunTime's mp3 index list and
 * WPRandom.librarySongIndex, while the other lists number each library item in enumeration order.
 * The selection properties and GetTheAlbumArt do not depend on loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Microsoft.Xna.Framework.Media;
using System.IO;
using RingToneMaker.Utils;
using RingToneMaker.Resources;
using Microsoft.Xna.Framework.Media.PhoneExtensions;

namespace RingToneMaker.Models
{
    /// <summary>
    /// Groups an artist selection: the Artist with its name and index, one album with its name and
    /// index, and a song index. It only stores these values and keeps no link between them.
    /// </summary>
    public class SelectedArtist
    {
        public Artist selectedArtist {get; set;}
        public String selectedArtistName {get; set;}
        public int selectedArtistIndex { get; set; }
        public Album selectedArtist_Album { get; set; }
        public String selectedArtist_Album_Name { get; set; }
        public int selectedArtist_Album_index { get; set; }
        public int selectedArtist_song_index { get; set; }
    }
  
    /// <summary>
    /// The list fields are filled on the worker thread and read on another thread, and only
    /// IsDBLoaded and DBLoaded mark when filling has finished.
    /// </summary>
    public class SongCollectionImp :ISongCollection
    {
        /// <summary>
        /// Each list is null until LoadDB runs, then is replaced by a new list and filled in place.
        /// Each entry's ItemIndex equals its position in its list.
        /// </summary>
        private List<ListItemMetaData> _songs;
        private List<ListItemMetaData> _artists;
        private List<ListItemMetaData> _albums;
        private List<ListItemMetaData> _genres;
        private List<ListItemMetaData> _playlists;
        /// <summary>
        /// Kept as a field, whereas LoadDB holds the artist, playlist and genre collections only in
        /// locals.
        /// </summary>
        private AlbumCollection albums;
        
        public List<ListItemMetaData> PivotItemSongs{get {return _songs;}}
        public List<ListItemMetaData> PivotItemArtists { get { return _artists; } }
        public List<ListItemMetaData> PivotItemAlbums { get { return _albums; } }
        public List<ListItemMetaData> PivotItemGenres { get { return _genres; } }
        public List<ListItemMetaData> PivotItemPlaylists { get { return _playlists; } }

        /// <summary>
        /// Null when the first media source entry is null, and LoadDB then leaves all five lists
        /// empty.
        /// </summary>
        private MediaLibrary lib;
        public MediaLibrary CurrentLib
        {
            set { lib= value; }
            get { return lib; }
        }

        /// <summary>
        /// Fills the plural resource text by replacing every literal "{0}" with the count, so a
        /// count of 5 turns the token into "5". Text without the token comes back unchanged.
        /// </summary>
        private String CreateText(int count)
        {
            String text = AppResources.NwwpRingtoneMakerPlaylistSongAmountPluralText;
            text = text.Replace("{0}", count.ToString());
            return text;
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread. The lists are created before the library check, so
        /// with no library they are empty rather than null.
        /// </summary>
        private void LoadDB()
        {
            _songs = new List<ListItemMetaData>();
            _artists = new List<ListItemMetaData>();
            _albums = new List<ListItemMetaData>();
            _genres = new List<ListItemMetaData>();
            _playlists = new List<ListItemMetaData>();
            if (CurrentLib == null) return;

                int index = 0;
                SongCollection songs = CurrentLib.Songs;
                int count = songs.Count;

                // The returned array is read up to its first -1 entry, so it must carry that
                // terminator. A null array, or one that starts with -1, gives no songs.
                int[] allmp3IndexList = WPRunTime.GetAllMp3IndexList(count);
                RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Middle);
                // Sized to the library song count and replaced on each load, so it must be filled
                // before the song entries below read it.
                WPRandom.librarySongIndex = new int[count];
                // This pass copies each library song index into WPRandom.librarySongIndex, then
                // overwrites the entry with its own position, so index i in the list refers to slot
                // i of WPRandom.librarySongIndex. With entries {4, 9, -1}, WPRandom.librarySongIndex
                // starts {4, 9, ...} and the list becomes {0, 1, -1}.
                if (allmp3IndexList != null && allmp3IndexList[0] != -1)
                {
                    for (int i = 0; allmp3IndexList[i] != -1; i++)
                    {
                        WPRandom.librarySongIndex[i] = allmp3IndexList[i];
                        allmp3IndexList[i] = i;
                    }
                }

                // This pass has to come after the rewrite above, so MusicIndex holds the position
                // (0, 1, ...) and not the raw library index. The songs[...] lookup maps that
                // position back to the library index through WPRandom.librarySongIndex.
                if (allmp3IndexList != null && allmp3IndexList[0] != -1)
                {
                    for (int i = 0; allmp3IndexList[i] != -1; i++)
                    {
                        ListItemMetaData listItemMetaData = new ListItemMetaData();
                        listItemMetaData.MusicIndex = allmp3IndexList[i];
                        // Name and artist come from the library song at the mapped index, not from
                        // library position i.
                        listItemMetaData.ItemTitle = songs[WPRandom.librarySongIndex[i]].Name;
                        listItemMetaData.ItemSubTitle = songs[WPRandom.librarySongIndex[i]].Artist.Name;
                        listItemMetaData.ItemIndex = i;
                        _songs.Add(listItemMetaData);
                    }
                }

                RingtoneMakerLogger.Log("song list allocated");
                RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Middle);

                index = 0;
                albums = CurrentLib.Albums;
                foreach (Album album in albums)
                {
                    ListItemMetaData listItemMetaData = new ListItemMetaData();
                    listItemMetaData.ItemTitle = album.Name;
                    listItemMetaData.ItemSubTitle = album.Artist.Name;
                    // ItemIndex is the album's position in the AlbumCollection enumeration,
                    // starting at 0.
                    listItemMetaData.ItemIndex = index++;
                    _albums.Add(listItemMetaData);
                }

                RingtoneMakerLogger.Log("album list allocated");
                RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Middle);

                ArtistCollection artists = CurrentLib.Artists;
                index = 0;
                foreach (Artist artist in artists)
                {
                    ListItemMetaData listItemMetaData = new ListItemMetaData();
                    // Artists get only a title and a position, and ItemSubTitle stays unset.
                    listItemMetaData.ItemTitle = artist.Name;
                    listItemMetaData.ItemIndex = index++;
                    _artists.Add(listItemMetaData);
                }

                RingtoneMakerLogger.Log("artist list allocated");
                RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Middle);
                PlaylistCollection playlists = CurrentLib.Playlists;
                index = 0;
                foreach (Playlist playlist in playlists)
                {
                    ListItemMetaData listItemData = new ListItemMetaData();
                    // The playlist's position is passed as the category index, so the count
                    // depends on WPRunTime numbering playlists in the same order as this
                    // enumeration. index is read here before the next line increments it.
                    int songCount = WPRunTime.GetCountOfSelectedCat(RingtoneMakerRuntime.TMusicCatKey.EnumMusicCat_PlayList, index);
                    listItemData.ItemIndex = index++;
                    // A count of 1 uses the singular text. A count of 0 or more than 1 uses the
                    // plural text with the count filled in, so 3 yields the plural text with "3".
                    // A negative count leaves ExtraObject unset.
                    if (songCount == 1)
                    {
                        listItemData.ExtraObject = AppResources.NwwpRingtoneMakerPlaylistSongAmountSingularText;

                    }
                    else if (songCount > 1 || songCount == 0) //Showing "0 Songs" is fine for playlists but not fine for other categories
                    {
                        listItemData.ExtraObject = CreateText(songCount);
                    }
                    listItemData.ItemTitle = playlist.Name;
                    _playlists.Add(listItemData);
                }

                RingtoneMakerLogger.Log("playlist list allocated");
                RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Middle);

                GenreCollection genres = CurrentLib.Genres;
                index = 0;
                foreach (Genre genre in genres)
                {
                    ListItemMetaData listItemMetaData = new ListItemMetaData();
                    // Genre names are lowercased with the current culture before display.
                    listItemMetaData.ItemTitle = genre.Name.ToLower();
                    listItemMetaData.ItemIndex = index++;
                    _genres.Add(listItemMetaData);
                }

                RingtoneMakerLogger.Log("genre list allocated");
                RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
        }

        /// <summary>
        /// Set to true by the worker's completion handler, and the public setter also lets other
        /// code change it.
        /// </summary>
        private bool isDBLoaded = false;
        public bool IsDBLoaded
        {
            set { isDBLoaded = value; }
            get { return isDBLoaded; }
        }
        /// <summary>
        /// Raised once, when the load finishes. A handler attached after that never runs, so
        /// subscribers should also check IsDBLoaded.
        /// </summary>
        public event EventHandler DBLoaded;
        
        /// <summary>
        /// Both selection types start as EnumUnSelected until something assigns them.
        /// </summary>
        private PivotItemtype selectedItemType = PivotItemtype.EnumUnSelected;
        private ArtistPivotItemtype artistSubType = ArtistPivotItemtype.EnumUnSelected;
        public SongCollectionImp()
        {
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Enter);
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            // Only the first available media source is considered. When that entry is null no
            // library is opened, but the load still runs and produces empty lists.
            if (MediaSource.GetAvailableMediaSources()[0] != null)
            {
                CurrentLib = new MediaLibrary(MediaSource.GetAvailableMediaSources()[0]);
            }

                BackgroundWorker worker = new BackgroundWorker();
                // LoadDB runs on the worker so that building the lists does not block the
                // constructor's caller.
                worker.DoWork += (s, ea) => LoadDB();
                // IsDBLoaded is set and DBLoaded raised on success and after an error, which is
                // logged and leaves whatever lists were built. A cancel is only logged.
                worker.RunWorkerCompleted += (s, e) =>
                {
                    if (e.Cancelled)
                    {
                        RingtoneMakerLogger.Log("LoadDB cancelled");
                        return;
                    }
                    else if(e.Error!=null)
                    {
                        RingtoneMakerLogger.Log("!!LoadDB error!!");
                    }
                        {
                            IsDBLoaded = true;
                            // The null check skips raising the event when no handler has
                            // subscribed yet.
                            if (DBLoaded != null)
                            {
                                DBLoaded(this, new EventArgs());
                            }
                            RingtoneMakerLogger.Log("LoadDB done");
                        }
                };
                // The load starts before the constructor returns, so it can finish before any
                // caller subscribes to DBLoaded.
                worker.RunWorkerAsync();
                RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Exit);
        }

        /// <summary>
        /// Returns the album's thumbnail when it has art, and otherwise the bundled
        /// Assets/album_156x156.png image. Any exception, for example from a null album or a failed
        /// thumbnail read, is logged and answered with the same bundled image.
        /// </summary>
        public Stream GetTheAlbumArt(Album album)
        {
            try
            {
                if (album.HasArt)
                {
                    return album.GetThumbnail();
                }
                else
                {
                    return Application.GetResourceStream(new Uri("Assets/album_156x156.png", UriKind.RelativeOrAbsolute)).Stream;
                }
            }
            catch(Exception ex)
            {
                RingtoneMakerLogger.Log("Exception: " + ex.Message);
                return Application.GetResourceStream(new Uri("Assets/album_156x156.png", UriKind.RelativeOrAbsolute)).Stream;
            }
        }
        /// <summary>
        /// The selection properties below only store values, and the load neither sets nor checks
        /// them.
        /// </summary>
        private Song selectedSong;
        public Song SelectedSong{
            get { return selectedSong; }
            set { selectedSong = value; }
        }
        private String selectedSongPath;
        public String SelectedSongPath
        {
            get { return selectedSongPath; }
            set { selectedSongPath = value; }
        }
        private ListItemMetaData selectedItem;
        public ListItemMetaData SelectedItem
        {
            set { selectedItem = value; }
            get { return selectedItem; }
        }
        private SelectedArtist theArtist;
        public SelectedArtist TheArtist
        {
            set { theArtist = value; }
            get { return theArtist; }
        }
        public PivotItemtype SelectedItemType
        {
            get { return selectedItemType; }
            set { selectedItemType = value; }
        }
        public ArtistPivotItemtype ArtistSubType
        {
            get { return artistSubType; }
            set { artistSubType = value; }
        }
    }
}
