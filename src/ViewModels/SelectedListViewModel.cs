/*
 * Builds the song lists shown for a selected album, genre, playlist or artist, reading the
 * selection and the media library from the injected ISongCollection. InitList fills ListData for
 * an album, genre, playlist or an artist's album. InitArtistPage fills both the artist's songs and
 * the artist's albums. Each keeps only the song indices that WPRunTime returns, then groups the
 * rows alphabetically into the bound properties. GetSong and FetchSelectedSongInformation map a
 * row back to its library song and ask the runtime for the song's file name and length. CleanList
 * and CleanAlbumArt drop the lists and the album art, force a garbage collection, and log memory
 * use before and after.
 */
#define DEBUG_MEMORY

using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Xna.Framework.Media;
using System.Linq;
using System.Windows.Media.Imaging;

using RingToneMaker.Models;
using RingToneMaker.Resources;
using RingToneMaker.ViewModels;
using RingToneMaker.Utils;

using RingtoneMakerRuntime;

namespace RingToneMaker.ViewModels
{
    /// <summary>
    /// Every property setter raises NotifyPropertyChanged with its own name, so bound views refresh
    /// when a list or flag object is replaced; changing the contents of a List&lt;T&gt; raises no
    /// notification.
    /// </summary>
    public class SelectedListViewModel : ViewModelBase
    {
        #region Fields

        private string _pageTitle;
        private string _itemName;
        private string albumName;
        private string albumArtistName;
        /// <summary>
        /// Holds the album art as a BitmapImage once InitList loads it; CleanAlbumArt casts it back
        /// to BitmapImage to release it.
        /// </summary>
        private object _reservedObject;
        private List<ListItemMetaData> _listData;
        private List<ListItemMetaData> _albumListData;
        private List<AlphaKeyGroup<ListItemMetaData>> _artist_albums;
        private bool noPlaylistAvailable;
        private bool noSongAvailable;
        private List<AlphaKeyGroup<ListItemMetaData>> _item_songs;
        private List<AlphaKeyGroup<ListItemMetaData>> _album_songs;
        private bool isAlbumSongsList;
        /// <summary>
        /// Holds the library and the selection state shared with other pages. Every list and lookup
        /// here reads its selected indices, so those must be set before InitList, InitArtistPage,
        /// GetSong or FetchSelectedSongInformation run.
        /// </summary>
        public ISongCollection songCollection;
        private bool noSupportedSongs;
        private bool noASupportedSongs;
        #endregion

        #region Properties

        public string PageTitle
        {
            get
            {
                return _pageTitle;
            }
            set
            {
                _pageTitle = value;
                NotifyPropertyChanged("PageTitle");
            }
        }

        public string ItemName
        {
            get
            {
                return _itemName;
            }
            set
            {
                _itemName = value;
                NotifyPropertyChanged("ItemName");
            }
        }

        public string AlbumName
        {
            get
            {
                return albumName;
            }
            set
            {
                albumName = value;
                NotifyPropertyChanged("AlbumName");
            }
        }

        public string AlbumArtistName
        {
            get
            {
                return albumArtistName;
            }
            set
            {
                albumArtistName = value;
                NotifyPropertyChanged("AlbumArtistName");
            }
        }

        public object ReservedObject 
        {
            get
            {
                return _reservedObject;
            }
            set 
            {
                _reservedObject = value;
                NotifyPropertyChanged("ReservedObject");
            }
        }

        public List<ListItemMetaData> ListData
        {
            get
            {
                return _listData;
            }
            set
            {
                _listData = value;
                NotifyPropertyChanged("ListData");
            }
        }

        public List<ListItemMetaData> AlbumListData
        {
            get
            {
                return _albumListData;
            }
            set
            {
                _albumListData = value;
                NotifyPropertyChanged("AlbumListData");
            }
        }

        public List<AlphaKeyGroup<ListItemMetaData>> Artist_Albums
        {
            get
            {
                return _artist_albums;
            }
            set
            {
                _artist_albums = value;
                NotifyPropertyChanged("Artist_Albums");
            }
        }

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

         public List<AlphaKeyGroup<ListItemMetaData>> Item_Songs
         {
             get
             {
                 return _item_songs;
             }
             set
             {
                 _item_songs = value;
                 NotifyPropertyChanged("Item_Songs");
                 // True when there are no groups or every group is empty; e.g. 27 alphabet groups
                 // with no items give 27 == 27, so NoSongAvailable becomes true. The assigned
                 // value must not be null, since its Count is read.
                 bool noSongAvailable = (_item_songs.Count == 0) || (_item_songs.Where(n => n.Count == 0).Count() == _item_songs.Count);
                 this.NoSongAvailable = noSongAvailable;
             }
         }

         public List<AlphaKeyGroup<ListItemMetaData>> Album_Songs
         {
             get
             {
                 return _album_songs;
             }
             set
             {
                 _album_songs = value;
                 NotifyPropertyChanged("Album_Songs");
                 // Writes the same NoSongAvailable flag as Item_Songs, so whichever list is set
                 // last decides it; InitArtistPage sets Album_Songs after Item_Songs, so there the
                 // flag follows the album list.
                 bool noSongAvailable = (_album_songs.Count == 0) || (_album_songs.Where(n => n.Count == 0).Count() == _album_songs.Count);
                 this.NoSongAvailable = noSongAvailable;
             }
         }

         public bool IsAlbumSongsList 
         {
             get
             {
                 return isAlbumSongsList;
             }
             set
             {
                 isAlbumSongsList = value;
                 NotifyPropertyChanged("IsAlbumSongsList");
             }
         }

         /// <summary>
         /// Set only by InitArtistPage after both groupings succeed; it stays false if grouping
         /// throws.
         /// </summary>
         public bool IsArtDataLoaded { get; private set; }       

        #endregion

        #region Constructor
        /// <summary>
        /// A null collection is rejected up front because every method dereferences songCollection
        /// without checking it.
        /// </summary>
        public SelectedListViewModel(ISongCollection songC)
        {
            if (songC == null)
            {
                throw new ArgumentNullException();
            }
            songCollection = songC;

            IsArtDataLoaded = false;   
        }

        #endregion

        #region Properties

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

        public bool NoASupportedSongs 
        {
            get
            {
                return noASupportedSongs;
            }
            set
            {
                noASupportedSongs = value;
                NotifyPropertyChanged("NoASupportedSongs");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Empties the four lists and sets Capacity to 0 so their backing arrays are dropped, not
        /// just emptied. The properties keep the same list objects, so no change notification is
        /// raised.
        /// </summary>
        public void CleanList()
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);

            if (this.Album_Songs != null)
            {
                this.Album_Songs.Clear();
                this.Album_Songs.Capacity = 0;    
            }
            if (this.Item_Songs != null)
            {
                this.Item_Songs.Clear();
                this.Item_Songs.Capacity = 0;    
            }
            if (this.ListData != null)
            {
                this.ListData.Clear();
                this.ListData.Capacity = 0;    
            }
            if (this.AlbumListData != null)
            {
                this.AlbumListData.Clear();
                this.AlbumListData.Capacity = 0;    
            }            
            
            // The forced collection runs between the two memory log calls, so the exit reading
            // shows what the cleanup freed.
            GC.Collect();

            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
        }
        // list all songs of a specific type -- album/genre/playlist
        private void ListSongs(TMusicCatKey catKey)
        {
            // Replaced first, so the artist and unknown categories return with an empty list
            // rather than stale rows.
            this.ListData = new List<ListItemMetaData>();

            int songs_CountInCat = 0;
            int[] Mp3_Index_List = null;
            SongCollection songs_in_item = null;
            // This one index picks the album, genre or playlist in CurrentLib and is also passed
            // to the runtime below, so both sides refer to the same item.
            int selectedItemIndex = songCollection.SelectedItem.ItemIndex;
            
            switch (catKey)
            {
                case TMusicCatKey.EnumMusicCat_Album:
                    songs_in_item = songCollection.CurrentLib.Albums[selectedItemIndex].Songs;
                    break;

                case TMusicCatKey.EnumMusicCat_Genre:
                    songs_in_item = songCollection.CurrentLib.Genres[selectedItemIndex].Songs;
                    break;

                case TMusicCatKey.EnumMusicCat_PlayList:
                    songs_in_item = songCollection.CurrentLib.Playlists[selectedItemIndex].Songs;
                    break;

                // Artist songs are built by InitArtistPage and by InitList's artist branch, not
                // here.
                case TMusicCatKey.EnumMusicCat_Artist:
                    return;

                default:
                    return;
            }

            songs_CountInCat = songs_in_item.Count;
            // The runtime returns indices into songs_in_item, ended by -1; a null array, or -1 in
            // the first slot, adds nothing. For {0, 2, 5, -1}, three rows are added with
            // MusicIndex 0, 2, 5 (the position in the library collection) and ItemIndex 0, 1, 2
            // (the position in this list).
            Mp3_Index_List = WPRunTime.GetCatMp3IndexList(catKey, songCollection.SelectedItem.ItemIndex, songs_CountInCat);
            if (null != Mp3_Index_List)
            {
                if(Mp3_Index_List[0] != -1)
                {
                    // The loop stops only at the -1 end marker, so the returned array must contain
                    // one.
                    for (int i = 0; Mp3_Index_List[i] != -1; i++)
                    {
                        ListItemMetaData song = new ListItemMetaData();
                        song.MusicIndex = Mp3_Index_List[i];
                        song.ItemTitle = songs_in_item[Mp3_Index_List[i]].Name;
                        // The subtitle is the song's artist here, whereas InitArtistPage puts the
                        // album name in it.
                        song.ItemSubTitle = songs_in_item[Mp3_Index_List[i]].Artist.Name;
                        song.ItemIndex = i;
                        this.ListData.Add(song);
                    }
                }
            }
        }
        
        /// <summary>
        /// Acts only while an album is selected, so art that InitList loaded for an artist's album
        /// is not released here. Clearing UriSource and dropping the reference lets the image be
        /// reclaimed by the GC.Collect that follows.
        /// </summary>
        public void CleanAlbumArt()
        {
            if (PivotItemtype.EnumItemAlbum == songCollection.SelectedItemType)
            {
                RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
                
                if (null != this.ReservedObject)
                {
                    BitmapImage art = this.ReservedObject as BitmapImage;
                    art.UriSource = null;    
                    ReservedObject = null;
                }
                GC.Collect();
                
                RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
            }
        }

        /// <summary>
        /// Maps an index back to a library Song for the current selection type. It indexes the
        /// library collection directly, so it takes a position like MusicIndex, not a grouped-list
        /// position. For an artist's album, the song comes from selectedArtist_song_index on
        /// TheArtist and theSongIndex is not read. Returns null for any artist subtype or selection
        /// type not handled.
        /// </summary>
        public Song GetSong(int theSongIndex, PivotItemtype type)
        {
            int Index = -1;            
            switch (type)
            {
                case PivotItemtype.EnumItemAlbum:
                    Index = songCollection.SelectedItem.ItemIndex;
                    return songCollection.CurrentLib.Albums[Index].Songs[theSongIndex];

                case PivotItemtype.EnumItemGenre:
                    Index = songCollection.SelectedItem.ItemIndex;
                    return songCollection.CurrentLib.Genres[Index].Songs[theSongIndex];

                case PivotItemtype.EnumItemPlaylist:
                    Index = songCollection.SelectedItem.ItemIndex;
                    return songCollection.CurrentLib.Playlists[Index].Songs[theSongIndex];

                case PivotItemtype.EnumItemArtist:
                    if (ArtistPivotItemtype.EnumitemArtistSongs == songCollection.ArtistSubType)
                    {
                        Index = songCollection.TheArtist.selectedArtistIndex;
                        return songCollection.CurrentLib.Artists[Index].Songs[theSongIndex];
                    }
                    else if (ArtistPivotItemtype.EnumItemArtistAlbumes == songCollection.ArtistSubType)
                    {
                        int artistIndex, albumIndex, songIndex;
                        artistIndex = songCollection.TheArtist.selectedArtistIndex;
                        albumIndex = songCollection.TheArtist.selectedArtist_Album_index;
                        songIndex = songCollection.TheArtist.selectedArtist_song_index;
                        Artist artist = songCollection.CurrentLib.Artists[artistIndex];
                        Album album = artist.Albums[albumIndex];

                        return album.Songs[songIndex];
                    }
                    else
                    {
                        return null;
                    }

                default:
                    return null;
            }
        }

        // init all (albums/artist/genre/playlist)
        public void InitList()
        {
            // Rebuilds ListData for the current selection type and sets the page headings. For
            // albums it also loads the art. The rows are then grouped into Item_Songs.
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Enter);

            this.ListData = new List<ListItemMetaData>();
            // Reset first; only the two album branches set it back to true.
            IsAlbumSongsList = false;
            switch (songCollection.SelectedItemType)
            {
                case PivotItemtype.EnumItemArtist:
                    PageTitle = AppResources.NwwpRingtoneMakerAlbumHeaderText;
                    ItemName = AppResources.NwwpRingtoneMakerSongslistTitleText;

                    // For the artist-songs subtype this branch builds no rows, so ListData stays
                    // empty and NoSupportedSongs becomes true below; the artist page's own lists
                    // come from InitArtistPage.
                    if (songCollection.ArtistSubType == ArtistPivotItemtype.EnumitemArtistSongs)
                    {
                        int SongArtistSongsCountInCat = songCollection.TheArtist.selectedArtist.Songs.Count;
                    }
                    else if (songCollection.ArtistSubType == ArtistPivotItemtype.EnumItemArtistAlbumes)
                    {
                        IsAlbumSongsList = true;
                        // j is reused: first as the artist index into CurrentLib.Artists, then as
                        // the album index into that artist's Albums.
                        int j = songCollection.TheArtist.selectedArtistIndex;
                        Artist theArtist = songCollection.CurrentLib.Artists[j];

                        j = songCollection.TheArtist.selectedArtist_Album_index;
                        Album theAlbum = theArtist.Albums[j];
                        SongCollection songs_in_album = theAlbum.Songs;
                        int songs_in_CountInCat = songs_in_album.Count;
                        
                        // The names come from the library objects here, while the album branch
                        // below takes them from SelectedItem.
                        AlbumName = theAlbum.Name;
                        AlbumArtistName = theArtist.Name;
                        // A missing or unreadable album art stream is ignored. The page then shows
                        // no art, under this album's name and artist.
                        try 
                        {
                            BitmapImage image = new BitmapImage();                            
                            // The stream is disposed once SetSource has read it; ReservedObject is
                            // only replaced when loading succeeds.
                            using (System.IO.Stream art = songCollection.GetTheAlbumArt(theAlbum))
                            {
                                image.SetSource(art);
                            }
                            ReservedObject = image;
                        }
                        catch(System.Exception)
                        {

                        }

                        // This is the same -1-terminated index list as in ListSongs, here keyed by
                        // both the artist index and the album index, so its positions refer to
                        // songs_in_album.
                        int[] Mp3_Index_List = WPRunTime.GetArtistAlbumMp3IndexList(TMusicSpecificKeyType.EnumMusicSpecificKey_AlbumsByArtist, songCollection.TheArtist.selectedArtistIndex, songCollection.TheArtist.selectedArtist_Album_index, songs_in_CountInCat);
                        if (null != Mp3_Index_List)
                        {
                            if (Mp3_Index_List[0] != -1)
                            {
                                for (int i = 0; Mp3_Index_List[i] != -1; i++)
                                {
                                    ListItemMetaData song = new ListItemMetaData();
                                    song.MusicIndex = Mp3_Index_List[i];
                                    song.ItemTitle = songs_in_album[Mp3_Index_List[i]].Name;
                                    song.ItemSubTitle = songs_in_album[Mp3_Index_List[i]].Artist.Name;
                                    song.ItemIndex = i;
                                    this.ListData.Add(song);
                                }
                            }
                        }
                    }
                    break;

                case PivotItemtype.EnumItemGenre:
                    PageTitle = AppResources.NwwpRingtoneMakerGenreHeaderText;
                    this.ItemName = songCollection.SelectedItem.ItemTitle;
                    ListSongs(TMusicCatKey.EnumMusicCat_Genre);
                    break;

                case PivotItemtype.EnumItemAlbum:
                    IsAlbumSongsList = true;
                    // The outer catch also covers the heading setters, so ListSongs still runs
                    // even if one of them throws.
                    try
                    {
                        PageTitle = AppResources.NwwpRingtoneMakerAlbumHeaderText;
                        this.ItemName = AppResources.NwwpRingtoneMakerSongslistTitleText;
                        this.AlbumName = songCollection.SelectedItem.ItemTitle;
                        this.AlbumArtistName = songCollection.SelectedItem.ItemSubTitle;

                        try
                        {
                            BitmapImage image = new BitmapImage();
                            int selectedItemIndex = songCollection.SelectedItem.ItemIndex;
                            // The art is looked up in CurrentLib.Albums by the selected item
                            // index, the same index ListSongs uses for the songs.
                            using (System.IO.Stream art = songCollection.GetTheAlbumArt(songCollection.CurrentLib.Albums[selectedItemIndex]))
                            {
                                image.SetSource(art);
                            }
                            ReservedObject = image;
                        }
                        catch(System.Exception)
                        {

                        }
                    }
                    catch(System.Exception)
                    {
                    }
                    ListSongs(TMusicCatKey.EnumMusicCat_Album);
                    break;

                case PivotItemtype.EnumItemPlaylist:
                    PageTitle = AppResources.NwwpRingtoneMakerPlaylistHeaderText;
                    this.ItemName = songCollection.SelectedItem.ItemTitle;
                    ListSongs(TMusicCatKey.EnumMusicCat_PlayList);
                    break;

                default:
                    break;
            }

            try
            {
                // Groups the rows alphabetically by ItemTitle under the current thread culture;
                // setting Item_Songs also updates NoSongAvailable. An exception here is swallowed,
                // which also skips the exit log.
                this.Item_Songs = AlphaKeyGroup<ListItemMetaData>.CreateGroups(ListData, System.Threading.Thread.CurrentThread.CurrentCulture, (ListItemMetaData l) => { return l.ItemTitle; }, true);
                // Set on every call, so a reused view model drops the flag for a list with songs.
                NoSupportedSongs = (ListData.Count == 0);
                RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Exit);
            }
            catch(System.Exception)
            {

            }
        }

        // init Artist page data
        public void InitArtistPage()
        {
            // Fills two lists for the selected artist: ListData with the songs the runtime keeps,
            // and AlbumListData with every album. Both are then grouped, and IsArtDataLoaded marks
            // completion.
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Enter);

            this.ListData = new List<ListItemMetaData>();
            this.AlbumListData = new List<ListItemMetaData>();

            // for artist song
            int j = songCollection.TheArtist.selectedArtistIndex;
            SongCollection songs_in_artist = songCollection.CurrentLib.Artists[j].Songs;
            int songs_in_CountInCat = songs_in_artist.Count;
            // These indices point into songs_in_artist and end at -1.
            int[] Mp3_Index_List = WPRunTime.GetArtistMp3IndexList(songCollection.TheArtist.selectedArtistIndex, songs_in_CountInCat);
            
            if (null != Mp3_Index_List)
            {
                if (Mp3_Index_List[0] != -1)
                {
                    for (int i = 0; Mp3_Index_List[i] != -1; i++)
                    {
                        // Indices at or past the artist's song count are skipped, and ItemIndex
                        // keeps the runtime position i, so skipped entries leave gaps; e.g. {0, 9,
                        // 1, -1} with 3 songs gives rows with ItemIndex 0 and 2.
                        if (Mp3_Index_List[i] < songs_in_artist.Count)
                        {
                            ListItemMetaData song = new ListItemMetaData();
                            song.MusicIndex = Mp3_Index_List[i];
                            song.ItemTitle = songs_in_artist[Mp3_Index_List[i]].Name;
                            // The subtitle here is the album name, since every row shares the same
                            // artist.
                            song.ItemSubTitle = songs_in_artist[Mp3_Index_List[i]].Album.Name;
                            song.ItemIndex = i;
                            this.ListData.Add(song);
                        }                        
                    }
                }
            }

            // Albums are counted in enumeration order, so ItemIndex equals the album's position in
            // this artist's Albums collection.
            int albumIndex = 0;

            int artistIndex = songCollection.TheArtist.selectedArtistIndex;
            AlbumCollection artistAlbums = songCollection.CurrentLib.Artists[artistIndex].Albums;
            foreach (Album a in artistAlbums)
            {
                ListItemMetaData pivotitem = new ListItemMetaData();
                pivotitem.ItemTitle = a.Name;
                pivotitem.ItemSubTitle = a.Artist.Name;
                pivotitem.ItemIndex = albumIndex++;
                this.AlbumListData.Add(pivotitem);
            }

            try
            {
                if (this.ListData != null)
                {
                    this.Item_Songs = AlphaKeyGroup<ListItemMetaData>.CreateGroups(ListData, System.Threading.Thread.CurrentThread.CurrentCulture, (ListItemMetaData l) => { return l.ItemTitle; }, true);
                    if (ListData.Count == 0)
                    {
                        // This flag is set separately from NoSupportedSongs, which InitList
                        // writes.
                        NoASupportedSongs = true;
                    }
                }

                if (this.AlbumListData != null)
                {
                    // Album rows are grouped by album title into Album_Songs, using the same
                    // grouping call as the songs.
                    this.Album_Songs = AlphaKeyGroup<ListItemMetaData>.CreateGroups(AlbumListData, System.Threading.Thread.CurrentThread.CurrentCulture, (ListItemMetaData l) => { return l.ItemTitle; }, true);
                }

                IsArtDataLoaded = true;
                RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Exit);
            }
            catch(System.Exception)
            {

            }
        }

        // count of albums of selected artist
        public int CountArtistAlbum()
        {
            int artistIndex = songCollection.TheArtist.selectedArtistIndex;
            // Uses LINQ Count() over the artist's AlbumCollection, which enumerates it.
            return songCollection.CurrentLib.Artists[artistIndex].Albums.Count();
        }

        public void FetchSelectedSongInformation(Song song, int songIndex)
        {
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Enter);
            // Songs shorter than 4 seconds are flagged as corrupted and go no further; e.g. a 3.5
            // s song sets IsFileCorrupted and leaves SelectedSongPath untouched.
            if (song.Duration.TotalSeconds < 4.0f)
            {
                IsFileCorrupted = true;
                return;
            }
            IsFileCorrupted = false;

            // These defaults stay for a selection type the switch does not handle, and the runtime
            // is then queried with them.
            TMusicGeneralKeyType Top_catKey = TMusicGeneralKeyType.EnumMusicGeneral_Ground; ;
            TMusicSpecificKeyType Sub_catKey = TMusicSpecificKeyType.EnumMusicSpecificKey_TOP;
            // -99 is passed when no artist album is involved; only the artist-albums subtype
            // replaces it.
            int artistAlbumIndex = -99;
            int itemIndex = -1;
            // Artist selections take their index from TheArtist instead of SelectedItem.
            if (songCollection.SelectedItemType != PivotItemtype.EnumItemArtist)
            {
                itemIndex = songCollection.SelectedItem.ItemIndex;
            }

            switch (songCollection.SelectedItemType)
            {
                case PivotItemtype.EnumItemAlbum:
                    Top_catKey = TMusicGeneralKeyType.EnumMusicGeneral_Album;
                    Sub_catKey = TMusicSpecificKeyType.EnumMusicSpecificKey_SongsByAlbum;
                    break;

                case PivotItemtype.EnumItemGenre:
                    Top_catKey = TMusicGeneralKeyType.EnumMusicGeneral_Genre;
                    Sub_catKey = TMusicSpecificKeyType.EnumMusicSpecificKey_SongsByGenre;
                    break;

                case PivotItemtype.EnumItemPlaylist:
                    Top_catKey = TMusicGeneralKeyType.EnumMusicGeneral_PlayList;
                    Sub_catKey = TMusicSpecificKeyType.EnumMusicSpecificKey_SongsInPlayList;
                    break;
                    
                case PivotItemtype.EnumItemArtist:
                    Top_catKey = TMusicGeneralKeyType.EnumMusicGeneral_Artist;
                    Sub_catKey = (songCollection.ArtistSubType == ArtistPivotItemtype.EnumitemArtistSongs) ? TMusicSpecificKeyType.EnumMusicSpecificKey_SongsByArtist : TMusicSpecificKeyType.EnumMusicSpecificKey_AlbumsByArtist;
                    // Returns without a path when no artist is set; IsFileCorrupted is already
                    // false at that point.
                    if (songCollection.TheArtist == null)
                    {
                        return;
                    }
                    else if (Sub_catKey == TMusicSpecificKeyType.EnumMusicSpecificKey_AlbumsByArtist)
                    {
                        artistAlbumIndex = songCollection.TheArtist.selectedArtist_Album_index;
                    }
                    itemIndex = songCollection.TheArtist.selectedArtistIndex;

                    break;
            }

            try
            {
                // Both lookups use the same keys and indices, and the path is also copied onto
                // songCollection. If either call throws, the exception is swallowed and
                // StripInformation is not called.
                SelectedSongPath = WPRunTime.GetSelectedStringAttribute(Top_catKey, Sub_catKey, itemIndex, songIndex, artistAlbumIndex, TSongStringAttribute.EnumSongStringAttribute_FileName);
                songCollection.SelectedSongPath = SelectedSongPath;
                int fileSize = WPRunTime.GetSelectedStringAttribute(Top_catKey, Sub_catKey, itemIndex, songIndex, artistAlbumIndex, TSongIntAttribute.EnumSongIntAttribute_Length);

                StripInformation(fileSize);
                RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Exit);
            }
            catch (System.Exception)
            {

            }
        }
        #endregion
    }
}
