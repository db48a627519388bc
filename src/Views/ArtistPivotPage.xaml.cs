/*
 * Shows one artist's albums and songs on a phone page, and every step works through the shared
 * ViewModel and its songCollection. On arrival the artist lists are built only when
 * IsArtDataLoaded is false, so returning from a child page keeps the existing lists. Tapping an
 * album stores its index and opens SelectedListPage. Choosing a song fetches its details and
 * checks DRM, then size, then format and path, and only a song that passes all of them reaches the
 * editor. Album covers are created as bitmaps when list items are realized and released when they
 * are unrealized, held in each item's ExtraObject.
 */
using Microsoft.Phone.Controls;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using RingToneMaker.ViewModels;
using RingToneMaker.Models;
using RingToneMaker.Utils;
using Microsoft.Xna.Framework.Media;
using Nokia.Analytics;

namespace RingToneMaker.Views
{
    public partial class ArtistPivotPage : SelectedListPageCore
    {
        public ArtistPivotPage()
        {
            InitializeComponent();
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            
            base.OnNavigatedTo(e);
            if (!ViewModel.IsArtDataLoaded)
            {

                Init();
            }
            
            // Clearing the collection's selection means no earlier choice stays selected when the
            // page is shown again.
            ViewModel.songCollection.SelectedItem = null;
            
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
        }
        protected override void OnBackKeyPress(CancelEventArgs e)
        {

            // The lists are cleaned before the base back handling runs.
            ViewModel.CleanList();
            base.OnBackKeyPress(e);
        }

        void Init()
        {
            if (ViewModel != null)
            {
                ViewModel.InitArtistPage();
                // With no albums, the placeholder text takes the place of the album list.
                if (ViewModel.CountArtistAlbum() < 1)
                {
                    this.noAlbums.Visibility = Visibility.Visible;
                    this.albumslist.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                MessageBox.Show("no ViewModel");
            }
        }
        private void On_tap_artist_albums(object sender, System.Windows.Input.GestureEventArgs e)
        {
            //make sure we are displaying album songs
            
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            
            // The sub type is set before the tapped item is read, so it changes even when the
            // selection turns out to be null.
            ViewModel.songCollection.ArtistSubType = ArtistPivotItemtype.EnumItemArtistAlbumes;

            
            try
            {

                var selectedItem = (sender as LongListSelector).SelectedItem as ListItemMetaData;
                (sender as LongListSelector).SelectedItem = null;
                
                if (selectedItem == null)
                {
                    
                    // A null selection returns before navigating, so the page stays in place.
                    return;
                }
                // ItemIndex is the album's position in the artist's album collection, the same
                // index used when the cover is loaded.
                ViewModel.songCollection.TheArtist.selectedArtist_Album_index = selectedItem.ItemIndex;
                

            }
            catch (Exception) { }

            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
            // Any exception in the try block is swallowed, so navigation still happens with
            // whatever album index was stored before.
            NavigationService.Navigate(new Uri("/Views/SelectedListPage.xaml", UriKind.Relative));

        }


        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);

            ViewModel.songCollection.ArtistSubType = ArtistPivotItemtype.EnumitemArtistSongs;

            var selectedItem = (sender as LongListSelector).SelectedItem as ListItemMetaData;

            (sender as LongListSelector).SelectedItem = null;
            
            if (selectedItem == null)
                return;
               
            // MusicIndex identifies the song and is stored in the ViewModel and in the artist
            // selection as well as used for this lookup.
            ViewModel.songCollection.SelectedSong = ViewModel.GetSong(selectedItem.MusicIndex, PivotItemtype.EnumItemArtist);
            ViewModel.TheSongIndex = selectedItem.MusicIndex;
            ViewModel.IsDrmProtected = ViewModel.songCollection.SelectedSong.IsProtected;
            ViewModel.songCollection.TheArtist.selectedArtist_song_index = selectedItem.MusicIndex;
            // If fetching the song's details throws, the method shows an error note and returns
            // without navigating.
            try
            {
                ViewModel.FetchSelectedSongInformation(ViewModel.songCollection.SelectedSong,
                                            selectedItem.MusicIndex);
            }
            catch (Exception)
            {
                ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorOperationFailed);
                return;
            }

            // Only the first failing check shows a note, in this order: DRM, oversize, then format
            // and path problems.
            if (ViewModel.IsDrmProtected)
            {
                Nac.LogEvent("ArtistPivotPage", "drm_protected", LogLevel.Secondary);
                ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorFormatNotSupported);
                // The DRM flag is set back to false after the note, so the next song starts from a
                // cleared flag.
                ViewModel.IsDrmProtected = false;
                return;


            }
            if (ViewModel.IsFileOversize)
            {
                Nac.LogEvent("ArtistPivotPage", "file_oversized", LogLevel.Secondary);
                ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorFileOverSized);
                ViewModel.IsFileOversize = false;
                return;
            }
            // A corrupted file, an unsupported format, an empty path and an overlong path all
            // share one notice.
            if (ViewModel.IsFileCorrupted || !ViewModel.IsFormatSupported ||
                           ViewModel.IsFilePathEmpty || ViewModel.IsFilePathTooLong)
            {
                Nac.LogEvent("ArtistPivotPage", "format_not_supported", LogLevel.Secondary);
                ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorFormatNotSupported);

                return;
            }
            
            // The lists are cleaned only on this success path, right before the flip to the
            // editor.
            ViewModel.CleanList();

            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);

            Navigate(new Uri("/Views/RingToneEditPage.xaml", UriKind.Relative), NavigationPage.EffectType.Flip);
        }

        private void On_albumslistSelector_ItemUnrealized(object sender, ItemRealizationEventArgs e)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);

            ContentPresenter content = e.Container;
            if (content != null)
            {
                var itemData = content.DataContext as ListItemMetaData;
                if (itemData != null && itemData.ExtraObject != null)
                {
                    ((BitmapImage)itemData.ExtraObject).UriSource = null;
                    itemData.ExtraObject = null;
                    GC.Collect();
                }
            }

            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
        }

        private void On_albumslistSelector_ItemRealized(object sender, ItemRealizationEventArgs e)
        {
            {
                RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);

                ContentPresenter content = e.Container;
                
                if (content != null)
                {
                    var itemData = content.DataContext as ListItemMetaData;
                    // A cover is built only when the item has none yet, so a realized item that
                    // still holds its bitmap keeps it.
                    if (itemData != null && itemData.ExtraObject == null)
                    {
                        SelectedArtist theArtist = ViewModel.songCollection.TheArtist;
                        // The album comes from the library artist at selectedArtistIndex; for
                        // example, ItemIndex 2 takes the third album of that artist.
                        AlbumCollection collection = ViewModel.songCollection.CurrentLib.Artists[theArtist.selectedArtistIndex].Albums;
                        Album albumEntity = collection[itemData.ItemIndex];

                        BitmapImage bitmap = new BitmapImage();
                        using (Stream art = ViewModel.songCollection.GetTheAlbumArt(albumEntity))
                        {
                            bitmap.SetSource(art);
                        }
                        
                        itemData.ExtraObject = bitmap;
                        // Setting DataContext to null and back forces the bindings to read the
                        // item again, so the new cover is shown.
                        if (content.DataContext != null)
                        {
                            content.DataContext = null;
                            content.DataContext = itemData;
                        }
                        
                    }
                }
                RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
            }
            
        }
        

    }
}
