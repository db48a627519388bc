/*
 * Shows a list of songs from the view model and handles a tap on one. A tap stores the chosen
 * index, loads the song and its details, and then either shows an error note or opens the ringtone
 * editor. Navigating to the page fills the list through Init. Leaving by the back key, or by a
 * successful pick, first clears the album art and the list. The selection checks read view-model
 * flags only after FetchSelectedSongInformation has run.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using RingToneMaker.ViewModels;
using RingToneMaker.Utils;
using RingToneMaker.Models;

namespace RingToneMaker.Views
{
    public partial class SelectedListPage :SelectedListPageCore
    {
        public SelectedListPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
             RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
      
            base.OnNavigatedTo(e);
            
            Init();
            
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
        }

        private void Init()
        {
            // With no view model, only a message box is shown and the list stays empty.
            if (ViewModel != null)
            {
                ViewModel.InitList();
            }
            else
            {
                MessageBox.Show("no ViewModel");
            }
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {

            // Does the same cleanup that runs before opening the editor, and does it before the
            // base back handling.
            ViewModel.CleanAlbumArt();
            ViewModel.CleanList();
            base.OnBackKeyPress(e);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            // Clearing SelectedItem lets the same song be tapped again. The SelectionChanged event
            // this raises reaches the null check below and returns.
            ListItemMetaData selectedItem = (sender as LongListSelector).SelectedItem as ListItemMetaData;
            (sender as LongListSelector).SelectedItem = null;

            if (selectedItem == null)
            {
                return;
            }

            else
            {
                // The index is also stored on the artist when the list shows one of the artist's
                // albums, the case where GetSong reads it.
                if (ViewModel.songCollection.SelectedItemType == PivotItemtype.EnumItemArtist &&
                    ViewModel.songCollection.ArtistSubType == ArtistPivotItemtype.EnumItemArtistAlbumes)
                {
                    ViewModel.songCollection.TheArtist.selectedArtist_song_index = selectedItem.MusicIndex;
                }
               
                ViewModel.TheSongIndex = selectedItem.MusicIndex;
                ViewModel.songCollection.SelectedSong = ViewModel.GetSong(selectedItem.MusicIndex,
                                                                          ViewModel.songCollection.SelectedItemType);
                // The DRM flag comes from the song itself, before the fetch, so a protected song
                // still goes through the fetch first.
                ViewModel.IsDrmProtected = ViewModel.songCollection.SelectedSong.IsProtected;
                try
                {
                    ViewModel.FetchSelectedSongInformation(ViewModel.songCollection.SelectedSong,ViewModel.TheSongIndex);
                }
                catch (Exception)
                {
                    
                    // A failed fetch shows an error note and returns without the exit log and
                    // without navigating.
                    ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorOperationFailed);
                    return;
                }

                // The checks run in order: DRM, then size, then corruption, format and path. Only
                // the first match shows a note. The DRM and oversize flags are reset so the next
                // pick starts clear, but the flags in the last group are not reset here.
                if (ViewModel.IsDrmProtected)
                {
                    Nac.LogEvent("SelectListPage", "drm_protected", LogLevel.Secondary);

                    // A protected song gets the same note as an unsupported format.
                    ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorFormatNotSupported);
                    ViewModel.IsDrmProtected = false;
                    return;
                }

                if (ViewModel.IsFileOversize)
                {
                    Nac.LogEvent("SelectListPage", "file_oversized", LogLevel.Secondary);

                    ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorFileOverSized);
                    ViewModel.IsFileOversize = false;
                    return;
                }

                if (ViewModel.IsFileCorrupted || !ViewModel.IsFormatSupported || ViewModel.IsFilePathEmpty || ViewModel.IsFilePathTooLong)
                {
                    Nac.LogEvent("SelectListPage", "format_not_supported", LogLevel.Secondary);

                    ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorFormatNotSupported);
                    return;
                }

                ViewModel.CleanAlbumArt();
                ViewModel.CleanList();
               
               
            }
        // Reached only when every check passes, because each failure returns early.
        RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);

                   Navigate(new Uri("/Views/RingToneEditPage.xaml", UriKind.Relative), NavigationPage.EffectType.Flip);
            
        }
        /// <summary>
        /// The realize and unrealize handlers only log memory usage, both with Exit timing.
        /// </summary>
        private void listSelector_ItemRealized(object sender, ItemRealizationEventArgs e)
        {

            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
      
        }

        private void listSelector_ItemUnrealized(object sender, ItemRealizationEventArgs e)
        {

            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
         
        }
    }
}
