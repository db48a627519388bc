using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework.Media;
using RingToneMaker.Resources;
using RingToneMaker.Models;
using RingToneMaker.Utils;
using System.ComponentModel;
using System.Threading;


namespace RingToneMaker.Views
{
    /*
     * PickSongPage.xaml.cs
     * Song Pivot Page that loads the music list that comes with the device
     * and lets the user pick a song to edit as a ringtone.
     */
    public partial class PickSongPage : PickSongPageCore
    {

        /// <summary>
        /// 100,000,000 bytes, about 95.4 MiB.
        /// </summary>
        private const int MAXFILESIZEBYTE = 100000000;
        public DataTemplate groupTemplate;

        private ProgressIndicator prog;


        

        public PickSongPage()
        {
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Enter);
            InitializeComponent();

            prog = new ProgressIndicator();

            this.Loaded += PickSongPage_Loaded;
            PopulateApplicationBar();

            // The progress bar is shown at construction and hidden once Loaded has finished
            // loading the data.
            showProgressBar();
            searchBox.KeyUp += (o, e) =>
            {
                // Enter moves focus to the list, which closes the keyboard. The filter still runs
                // on every key release.
                if (e.Key == Key.Enter)
                {
                    e.Handled = true; 
                    songListSelector.Focus();
                }

                UpdateSearchResult();
            };

            // Touching the song list moves focus away from the search box.
            songlist.ManipulationStarted += (o, e) => { songListSelector.Focus(); };
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Exit);


        }



        /// <summary>
        /// Fills each song's subtitle with its artist name, looked up by MusicIndex through
        /// WPRandom.librarySongIndex in the current library, then reloads the data.
        /// </summary>
        private void LoadingSongArtistNames()
        {
            foreach (var item in ViewModel.songCollection.PivotItemSongs)
            {
                item.ItemSubTitle = ViewModel.songCollection.CurrentLib.Songs[WPRandom.librarySongIndex[item.MusicIndex]].Artist.Name;
            }
            ViewModel.LoadData(isAppStarting:false);
            
        } 

        /// <summary>
        /// Keeps the songs whose title or subtitle matches the search text, then regroups them
        /// alphabetically by title using the current culture.
        /// </summary>
        private void UpdateSearchResult()
        {
            var filteredItems =
                ViewModel.songCollection.PivotItemSongs.Where(
                    n =>{
                            var searchText = searchBox.Text.ToLower();
                            string name = n.ItemTitle;
                            string subTitle = n.ItemSubTitle;

                       // for English, first compare with accents removed
                       if (System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.Equals("en", StringComparison.CurrentCultureIgnoreCase))
                       {
                           // For English, titles and search text are first compared with accents
                           // removed, so an unaccented query still finds accented names. The
                           // unconverted comparison below runs either way.
                           string convertedSearch = Unicode2ASCII.Convert(searchText);
                           string convertedName = Unicode2ASCII.Convert(name);     
                           string convertedSubtitle = Unicode2ASCII.Convert(subTitle);

                           if (SearchUtils .CatchTheQuery(convertedName, convertedSearch))  return true;
                           if (SearchUtils.CatchTheQuery(convertedSubtitle, convertedSearch)) return true;
                                               
                       }
                        
                      

                       if (SearchUtils.CatchTheQuery(name, searchText)) return true;
                       if (SearchUtils.CatchTheQuery(subTitle, searchText)) return true;
                           
                         return false;
                        }).ToList();
            ViewModel.Song = AlphaKeyGroup<ListItemMetaData>.CreateGroups(filteredItems, Thread.CurrentThread.CurrentCulture, (ListItemMetaData s) => s.ItemTitle, true);
                    
        }

        /// <summary>
        /// An empty search shows every text block. Otherwise, each StackPanel named "songContainer"
        /// has its first two TextBlocks highlighted, and both are hidden when neither matches.
        /// </summary>
        private void HighlightSearchResult()
        {

            if (this.searchBox.Text == null || this.searchBox.Text.Length < 1)
            {
                MakeItemVisible();
                return;
            }

            var filteredItems = (from n in this.RecurseChildren<StackPanel>(songListSelector)
                                 where n.Name == "songContainer"
                                 select n).ToList();

            foreach (StackPanel stackPanel in filteredItems)
            {
                bool titleMatched = true;
                bool subTitleMatched = true;
                TextBlock titleBlock = stackPanel.Children[0] as TextBlock;
                TextBlock subTitleBlock = stackPanel.Children[1] as TextBlock;
                string searchText = this.searchBox.Text.ToLower();
                titleMatched = this.HighLightText(ref titleBlock, searchText);
                subTitleMatched = this.HighLightText(ref subTitleBlock, searchText);
                if (!titleMatched && !subTitleMatched)
                {
                    titleBlock.Visibility = Visibility.Collapsed;
                    subTitleBlock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    titleBlock.Visibility = Visibility.Visible;
                    subTitleBlock.Visibility = Visibility.Visible;
                }
            }
        }

        // RecurseChildren walks the visual tree below root and returns every element of type T.
        private IEnumerable<T> RecurseChildren<T>(DependencyObject root) where T : UIElement
        {
            if (root is T)
            {
                yield return root as T;
            }
            if (root != null)
            {
                int count = VisualTreeHelper.GetChildrenCount(root);
                for (int i = 0; i < count; i++)
                {
                    foreach (T descendant in this.RecurseChildren<T>(VisualTreeHelper.GetChild(root, i)))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        private void PopulateApplicationBar()
        {
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Enter);
            // A bar is created only if the page has none, so buttons are added to whichever bar
            // exists.
            if (ApplicationBar == null)
            {
                this.ApplicationBar = ThemeManager.CreateApplicationBar();
            }

            ApplicationBarIconButton searchButton = new ApplicationBarIconButton(new Uri("/Assets/appbar.feature.search.rest.png", UriKind.Relative))
            {
                IsEnabled = true,
                Text = AppResources.NwwpRingtoneMakerSearchIconButtonText
            };
            searchButton.Text.ToUpperInvariant();
            searchButton.Click += (object o, EventArgs e) =>
            {
                ViewModel.IsSearchVisible = true;
                ViewModel.IsVisible = false;
                searchBox.Focus();
                // Search mode shows only the songs pivot. The other four items are removed here
                // and re-added in the same order when Back is pressed.
                ApplicationBar.IsVisible = false;
                MusicPivot.Items.Remove(PivotItemPlaylists);
                MusicPivot.Items.Remove(PivotItemGenres);
                MusicPivot.Items.Remove(PivotItemArtists);
                MusicPivot.Items.Remove(PivotItemAlbums);
                PivotTitle.Visibility = Visibility.Collapsed;
                // Width is the screen width less 36 pixels of margin.
                searchBox.Width = Application.Current.RootVisual.RenderSize.Width - 36;
                // The group header template must be saved before it is cleared, because
                // OnBackKeyPress restores it from groupTemplate.
                groupTemplate = songListSelector.GroupHeaderTemplate;
                this.songListSelector.GroupHeaderTemplate = null;
                this.ViewModel.LoadData(isAppStarting: false);
            };
            this.ApplicationBar.Buttons.Add(searchButton);

            ApplicationBarMenuItem aboutAppMenuItem = new ApplicationBarMenuItem(AppResources.NwwpRingtoneMakerAboutPageTitleTextblockText);
            aboutAppMenuItem.Click += (object o, EventArgs e) =>
            {
                Navigate(new Uri("/Views/AboutPage.xaml", UriKind.RelativeOrAbsolute), NavigationPage.EffectType.Flip);
            };
            this.ApplicationBar.MenuItems.Add(aboutAppMenuItem);

            ApplicationBar.Mode = ApplicationBarMode.Default;
            // The bar starts hidden. Pivot_SelectionChanged and Loaded decide when it shows.
            ApplicationBar.IsVisible = false;

            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Exit);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Enter);
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter); 
            base.OnNavigatedTo(e);
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Exit);

        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            if (ViewModel.IsSearchVisible)
            {
                // In search mode, Back leaves search instead of leaving the page, undoing each
                // step of the search button handler.
                e.Cancel = true;
                ViewModel.IsSearchVisible = false;
                ViewModel.IsVisible = true;
                this.ViewModel.LoadData();
                ApplicationBar.IsVisible = true;
                MusicPivot.Items.Add(PivotItemPlaylists);
                MusicPivot.Items.Add(PivotItemGenres);
                MusicPivot.Items.Add(PivotItemArtists);
                MusicPivot.Items.Add(PivotItemAlbums);
                PivotTitle.Visibility = Visibility.Visible;
                // The saved header template is put back and the saved reference dropped, so the
                // next search stores a fresh one.
                songListSelector.GroupHeaderTemplate = groupTemplate;
                groupTemplate = null;
                return;
            }

            base.OnBackKeyPress(e);
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // The view model list is cleaned each time the page is left.
            ViewModel.CleanList();
        }

        void PickSongPage_Loaded(object sender, RoutedEventArgs e)
        {
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Enter);
            try
            {
                // Data is loaded only on the first Loaded. If loading throws, the progress bar is
                // hidden, an error note is shown and the method returns early.
                if (!ViewModel.IsDataLoaded)
                {
                    ViewModel.LoadData();
                }
            }
            catch (Exception)
            {
                hideProgressBar();
                ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorOperationFailed);
                return;
            }

            hideProgressBar();

            // With no songs, or none supported, the search bar is kept hidden.
            if (ViewModel.NoSongAvailable || ViewModel.NoSupportedSongs)
            {
                ApplicationBar.IsVisible = false;
            }
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Exit);

            RingtoneMakerLogger.Log("--- Page loading Ended ---");
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            Nac.LogEvent(this.GetType().Name, "Song_Selected_From_Song_View", Models.LogLevel.Secondary);

            // SelectedItem is cleared so the same song can be picked again. Clearing it raises
            // this handler again with no selection, which the null check below ends.
            ListItemMetaData selectedItem = (sender as LongListSelector).SelectedItem as ListItemMetaData;
            (sender as LongListSelector).SelectedItem = null;

            // The item type is set even when the handler returns early because nothing is
            // selected.
            ViewModel.songCollection.SelectedItemType = PivotItemtype.EnumItemSongs;

            if (selectedItem == null) return;
            ViewModel.TheSongIndex = selectedItem.MusicIndex;

            try
            {
                // select the song, set values and flags. 
                ViewModel.songCollection.SelectedSong = ViewModel.SelectedSong(selectedItem.MusicIndex);
                // The DRM flag comes from the song before FetchIndexedSongInformation sets the
                // other flags.
                ViewModel.IsDrmProtected = ViewModel.songCollection.SelectedSong.IsProtected;
                ViewModel.FetchIndexedSongInformation(ViewModel.songCollection.SelectedSong, selectedItem.MusicIndex);
            }
            catch (Exception)
            {
                ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorOperationFailed);
                return;
            }

            // Checks run in a fixed order: size, then DRM, then empty path, then format or path
            // length. Only the first failing one shows a note, and the page navigates only when
            // none fails.
            if (ViewModel.IsFileOversize)
            {
                Nac.LogEvent(this.GetType().Name, "file_oversized", Models.LogLevel.Secondary);
                ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorFileOverSized);
                // The oversize flag is cleared after the note, so the next pick starts without it.
                ViewModel.IsFileOversize = false;
                return;
            }

            else if (ViewModel.IsDrmProtected)
            {
                Nac.LogEvent(this.GetType().Name, "drm_protected", Models.LogLevel.Secondary);
                ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorFormatNotSupported);
                // The DRM flag is cleared after the note for the same reason.
                ViewModel.IsDrmProtected = false;

                return;
            }

            else if (ViewModel.IsFilePathEmpty)
            {
                Nac.LogEvent(this.GetType().Name, "file_path_empty", Models.LogLevel.Secondary);
                ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorFileSavingFailed);
                return;
            }

            else if (!ViewModel.IsFormatSupported || ViewModel.IsFilePathTooLong)
            {
                Nac.LogEvent(this.GetType().Name, "format_not_supported", Models.LogLevel.Secondary);
                ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorFormatNotSupported);
                return;
            }
            else
            {
                RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
                Navigate(new Uri("/Views/RingToneEditPage.xaml", UriKind.RelativeOrAbsolute), NavigationPage.EffectType.Flip);
            }
        }


        #region ARTISTLIST
        private void On_tap_artist(object sender, System.Windows.Input.GestureEventArgs e)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            Nac.LogEvent("ArtistView", "Artists", Models.LogLevel.Secondary);
            // The item type is recorded before the selection is read. Navigation to the artist
            // page happens in every case, including when nothing was selected.
            ViewModel.songCollection.SelectedItemType = PivotItemtype.EnumItemArtist;

            try
            {
                ListItemMetaData selectedItem = (sender as LongListSelector).SelectedItem as ListItemMetaData;
                (sender as LongListSelector).SelectedItem = null;
                if (selectedItem == null) return;
                SelectedArtist aSelectedArtist = new SelectedArtist();
                // The artist is identified by ItemIndex.
                aSelectedArtist.selectedArtistIndex = selectedItem.ItemIndex;
                ViewModel.songCollection.TheArtist = aSelectedArtist;
                aSelectedArtist = null;
            }
            catch (Exception)
            {
            }
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
            NavigationService.Navigate(new Uri("/Views/ArtistPivotPage.xaml", UriKind.RelativeOrAbsolute));

        }
        #endregion

        #region ALBUMLIST
        private void On_tap_album(object sender, System.Windows.Input.GestureEventArgs e)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            Nac.LogEvent("AlbumView", "Album", Models.LogLevel.Secondary);
            ViewModel.songCollection.SelectedItemType = PivotItemtype.EnumItemAlbum;

            try
            {
                ListItemMetaData selectedItem = (sender as LongListSelector).SelectedItem as ListItemMetaData;
                (sender as LongListSelector).SelectedItem = null;
                if (selectedItem == null) return;
                // The album item is stored for SelectedListPage, which the genre and playlist
                // handlers also use.
                ViewModel.songCollection.SelectedItem = selectedItem;
            }
            catch (Exception)
            {
            }
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
            NavigationService.Navigate(new Uri("/Views/SelectedListPage.xaml", UriKind.RelativeOrAbsolute));

        }
        #endregion

        #region GENRELIST
        private void On_tap_genre(object sender, System.Windows.Input.GestureEventArgs e)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            Nac.LogEvent("GenreView", "Genre", Models.LogLevel.Secondary);
            ViewModel.songCollection.SelectedItemType = PivotItemtype.EnumItemGenre;
            try
            {
                ListItemMetaData selectedItem = (sender as LongListSelector).SelectedItem as ListItemMetaData;
                (sender as LongListSelector).SelectedItem = null;
                if (selectedItem == null) return;
                ViewModel.songCollection.SelectedItem = selectedItem;
            }
            catch (Exception)
            {
            }
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
            NavigationService.Navigate(new Uri("/Views/SelectedListPage.xaml", UriKind.RelativeOrAbsolute));

        }
        #endregion

        #region PLAYLIST
        private void On_tap_playlist(object sender, System.Windows.Input.GestureEventArgs e)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            Nac.LogEvent("PlaylistView", "Playlist", Models.LogLevel.Secondary);
            ViewModel.songCollection.SelectedItemType = PivotItemtype.EnumItemPlaylist;

            try
            {
                ListItemMetaData selectedItem = (sender as LongListSelector).SelectedItem as ListItemMetaData;
                (sender as LongListSelector).SelectedItem = null;
                if (selectedItem == null) return;
                ViewModel.songCollection.SelectedItem = selectedItem;

            }
            catch (Exception)
            {
            }
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
            NavigationService.Navigate(new Uri("/Views/SelectedListPage.xaml", UriKind.RelativeOrAbsolute));

        }
        #endregion



        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // The application bar is shown only while the pivot item named "header1" is selected.
            ApplicationBar.IsVisible = (MusicPivot.SelectedItem as PivotItem).Name == "header1";
            if (ApplicationBar.IsVisible)
                Nac.LogEvent("SongView", "Playlist", Models.LogLevel.Secondary);
        }





        private void On_albumslistSelector_ItemUnrealized(object sender, ItemRealizationEventArgs e)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            ContentPresenter content = e.Container;
            if (content != null)
            {
                ListItemMetaData itemData = content.DataContext as ListItemMetaData;
                if (itemData != null && itemData.AlbumArt != null)
                {
                    // Image was loaded before - clear it to free memory.
                    (itemData.AlbumArt as BitmapImage).UriSource = null;
                    itemData.AlbumArt = null;
                    GC.Collect();

                }
            }
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
        }

        private void On_albumslistSelector_ItemRealized(object sender, ItemRealizationEventArgs e)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            ContentPresenter content = e.Container;
            if (content != null)
            {
                ListItemMetaData itemData = content.DataContext as ListItemMetaData;
                // Art is decoded only when the item has none yet, so an item that is realized
                // again keeps the image it already has.
                if (itemData != null && itemData.AlbumArt == null)
                {
                    // ItemIndex is used as the position in CurrentLib.Albums for album rows.
                    Album album = ViewModel.songCollection.CurrentLib.Albums[itemData.ItemIndex];
                    BitmapImage b = new BitmapImage();
                    using (System.IO.Stream art = ViewModel.songCollection.GetTheAlbumArt(album))
                    {
                        b.SetSource(art);
                    }
                    RingtoneMakerLogger.Log("BitmapImage.SetSource called");
                    RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Middle);
                    itemData.AlbumArt = b;
                    RingtoneMakerLogger.Log("itemdata.AlbumArt = b DONE");
                    RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Middle);

                    // Re-set the DataContext for this element
                    if (content.DataContext != null)
                    {
                        // Setting the same object again would not make the bindings re-read
                        // AlbumArt. Clearing DataContext first forces them to re-evaluate, so the
                        // new image appears.
                        content.DataContext = null;
                        content.DataContext = itemData;
                    }
                }
            }
           RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
        }

        private void On_songlist_ItemUnrealized(object sender, ItemRealizationEventArgs e)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
        }

        private void On_songlist_ItemRealized(object sender, ItemRealizationEventArgs e)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
        }

        /// <summary>
        /// Makes every TextBlock under the song list visible again. doChangeColor is not read.
        /// </summary>
        private void MakeItemVisible(bool doChangeColor = true)
        {
            var filteredItems = RecurseChildren<TextBlock>(songListSelector).ToList<TextBlock>();
            for (int i = 0; i < filteredItems.Count; i++)
            {
                TextBlock textBlock = filteredItems[i];

                textBlock.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Rebuilds the block's inlines so that name words starting with a search word are shown in
        /// the accent brush. Returns true if anything was highlighted. Example: searching "lo" in
        /// "Love Me" gives "Lo" in accent, "ve " in white and "Me" in white, and returns true.
        /// </summary>
        private bool HighLightText(ref TextBlock textBlock, string searchText)
        {
            searchText = searchText.TrimEnd(' ');
            searchText = searchText.TrimStart(' ');

            bool returnedFlag = false;
            bool isOtherWord = false;
            bool isUnmatched = false;

            textBlock.Text.ToLower();

            var nameParts = textBlock.Text.Split(' ');
            var searchParts = searchText.Split(' ');
            // Names of 20 or more words are not highlighted. This also keeps the 20-slot
            // waitingWords buffer large enough for any waiting words.
            if (nameParts.Length >= 20) return false; //Avoid search for names of 20 words or more
            var waitingWords = new string[20];
            int hasTextCount = 0;
            // Empty parts from repeated spaces are dropped. For example, "a  b" splits to ["a",
            // "", "b"] and becomes ["a", "b"].
            for (int iLoop = 0; iLoop < searchParts.Length; iLoop++)
                if (searchParts[iLoop].Length > 0)
                    hasTextCount++;
            string[] LegalSearchParts = new string[hasTextCount];
            hasTextCount = 0;
            for (int iLoop = 0; iLoop < searchParts.Length; iLoop++)
                if (searchParts[iLoop].Length > 0)
                {
                    LegalSearchParts[hasTextCount] = searchParts[iLoop];
                    hasTextCount++;
                }

            int WaitingWordsCount = 0;
            // An empty search writes the whole text in white and counts as a match.
            if (searchText.Length == 0)
            {
                Run run = new Run();
                run.Text = textBlock.Text;
                run.Foreground = new SolidColorBrush(Colors.White);
                textBlock.Inlines.Clear();
                textBlock.Inlines.Add(run);
                return true;
            }

            textBlock.Inlines.Clear();
            for (int i = 0; i < nameParts.Length; i++)
            {
                for (int j = 0; j < LegalSearchParts.Length; j++)
                {
                    if (LegalSearchParts[j].Length == 0)
                        continue;
                    // A name word shorter than the search word cannot start with it, so it is
                    // written out plain.
                    if (nameParts[i].Length < LegalSearchParts[j].Length)
                    {
                        isUnmatched = true;
                        break;
                    }

                    string sPart = nameParts[i].Substring(0, LegalSearchParts[j].Length);
                    if (sPart.ToLower() == LegalSearchParts[j])
                    {

                        // This is the only or final search word and no earlier words are waiting,
                        // so the prefix is highlighted at once.
                        if ((j == LegalSearchParts.Length - 1) && !isOtherWord)
                        {
                            Run highlightFront = new Run();
                            highlightFront.Text = sPart;
                            highlightFront.Foreground = App.Current.Resources["PhoneAccentBrush"] as SolidColorBrush;
                            textBlock.Inlines.Add(highlightFront);

                            Run remainder = new Run();
                            remainder.Text = nameParts[i].Substring(searchText.Length) + " ";
                            remainder.Foreground = new SolidColorBrush(Colors.White);
                            textBlock.Inlines.Add(remainder);
                            returnedFlag = true;
                        }
                        else if (j == LegalSearchParts.Length - 1)
                        {
                            // This is the final search word after earlier ones matched. Each
                            // buffered word is highlighted against the search word at the same
                            // position, and then the buffer is emptied.
                            if (isOtherWord)
                            {
                                waitingWords[WaitingWordsCount] = nameParts[i];
                                WaitingWordsCount++;
                                for (int iLop = 0; iLop < WaitingWordsCount; iLop++)
                                {
                                    string sSearched = waitingWords[iLop].Substring(0, LegalSearchParts[iLop].Length);
                                    if (sSearched.ToLower() == LegalSearchParts[iLop])
                                    {
                                        Run run = new Run();
                                        run.Text = sSearched;
                                        run.Foreground = App.Current.Resources["PhoneAccentBrush"] as SolidColorBrush;
                                        textBlock.Inlines.Add(run);

                                        Run run2 = new Run();
                                        run2.Text = waitingWords[iLop].Substring(LegalSearchParts[iLop].Length) + " ";
                                        run2.Foreground = new SolidColorBrush(Colors.White);
                                        textBlock.Inlines.Add(run2);
                                        returnedFlag = true;
                                    }
                                }
                                WaitingWordsCount = 0;
                                isOtherWord = false;
                                break;
                            }
                        }

                        else
                        {
                            // An earlier search word matched. The name word is buffered until the
                            // following search words are checked against the next name words.
                            waitingWords[WaitingWordsCount] = nameParts[i];
                            if ((j <= LegalSearchParts.Length - 2) && (i <= nameParts.Length - 2) && LegalSearchParts[j + 1].Length != 0)
                                i++;
                            WaitingWordsCount++;
                            isOtherWord = true;
                            continue;
                        }
                    }
                    else if (!isOtherWord)
                    {
                        isUnmatched = true;
                        break;
                    }
                    else
                    {
                        isUnmatched = true;
                        break;

                    }
                }

                // An unmatched word is written in white, after any words still waiting in the
                // buffer.
                if (isUnmatched)
                {
                    Run remainder = new Run();

                    if (WaitingWordsCount > 0)
                    {
                        for (int x = 0; x < WaitingWordsCount; x++)
                        {
                            remainder.Text = remainder.Text + waitingWords[x] + " ";
                        }
                        WaitingWordsCount = 0;
                    }

                    // The last name word gets no trailing space.
                    if (i == nameParts.Length - 1)
                        remainder.Text = remainder.Text + nameParts[i];
                    else
                        remainder.Text = remainder.Text + nameParts[i] + " ";

                    remainder.Foreground = new SolidColorBrush(Colors.White);
                    textBlock.Inlines.Add(remainder);
                    isUnmatched = false;
                }
                // Words still buffered at the end of a pass are highlighted against every search
                // word they start with.
                if (isOtherWord)
                {
                    Run highlightLast = new Run();
                    for (int iLop = 0; iLop < WaitingWordsCount; iLop++)
                    {
                        for (int j = 0; j < LegalSearchParts.Length; j++)
                        {
                            if (LegalSearchParts[j].Length != 0)
                            {
                                if (waitingWords[iLop].Length >= LegalSearchParts[j].Length)
                                {
                                    string sSearched = waitingWords[iLop].Substring(0, LegalSearchParts[j].Length);
                                    if (sSearched.ToLower() == LegalSearchParts[j])
                                    {
                                        Run run = new Run();
                                        run.Text = sSearched;
                                        run.Foreground = App.Current.Resources["PhoneAccentBrush"] as SolidColorBrush;
                                        textBlock.Inlines.Add(run);

                                        Run run2 = new Run();
                                        run2.Text = waitingWords[iLop].Substring(LegalSearchParts[j].Length) + " ";
                                        run2.Foreground = new SolidColorBrush(Colors.White);
                                        textBlock.Inlines.Add(run2);
                                        returnedFlag = true;
                                    }
                                }
                            }
                        }
                    }
                    WaitingWordsCount = 0;
                    highlightLast.Text = highlightLast.Text;
                    highlightLast.Foreground = App.Current.Resources["PhoneAccentBrush"] as SolidColorBrush;
                    textBlock.Inlines.Add(highlightLast);
                    isOtherWord = false;
                }
            }
            return returnedFlag;
        }

        /// <summary>
        /// The null check lets this run whether or not the XAML created the bar.
        /// </summary>
        private void showProgressBar()
        {
            if (customIndeterminateProgressBar != null)
            {
                customIndeterminateProgressBar.IsIndeterminate = true;
                customIndeterminateProgressBar.Visibility = Visibility.Visible;
            }
        }
        private void hideProgressBar()
        {
            if (customIndeterminateProgressBar != null)
            {
                customIndeterminateProgressBar.IsIndeterminate = false;
                customIndeterminateProgressBar.Visibility = Visibility.Collapsed;
            }
        }
    }
}
