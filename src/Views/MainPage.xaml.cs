using System;
using Microsoft.Phone.Shell;
using Ninject;
using RingToneMaker.Models;
using RingToneMaker.Resources;
using RingToneMaker.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;

namespace RingToneMaker.Views
{
    /// <summary>
    /// Non-generic base so the XAML root element can name the page type.
    /// </summary>
    public class MainPageCore : BasePage<ViewModels.MainViewModel>
    {
    }

    /// <summary>
    /// Main application page.
    /// </summary>
    public partial class MainPage : MainPageCore
    {
        // os version that is GDR3
        const int _gdr3Build = 10491;
        
        /// <summary>
        /// Initializes the <see cref="MainPage"/> class.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it changes named elements' margins and
            // visibility.
            UpdateUIAndGDR3Check();
            CreateApplicationBar();

            // The driver check and progress setup wait for Loaded; the view model is assigned in
            // OnNavigatedTo, which comes before Loaded.
            Loaded += (o, e) =>
                {
                    // If it is GDR2 or below, display alert.
                    if(!WPRunTime.IsDriverValid())
                    {
                        InvalidNote.buttonClose.Width = 200;
                        InvalidNote.Visibility = Visibility.Visible;
                    }

                    if (ViewModel == null)
                    {
                        RingtoneMakerLogger.Log("ViewModel not avaialbe!");
                        return;
                    }

                    // Snapshot taken once per Loaded; a library still loading shows the progress
                    // bar until pickSongShowed fires.
                    ViewModel.DBLoaded = ViewModel.songCollection.IsDBLoaded;

                    // Take care of what we want to be putting on SelectedListPage at app startup.
                    if (!ViewModel.DBLoaded)
                    {
                        showProgressBar();
                        // DismissProgressBar unsubscribes itself, so each subscription handles one
                        // event.
                        ViewModel.pickSongShowed += DismissProgressBar;
                    }

                    Nac.Initialise();
                };
        }

        private void CreateApplicationBar()
        {
            // Set the page's ApplicationBar to a new instance of ApplicationBar.
            var applicationBar = new ApplicationBar();
            
            // Create a new application bar item and add it to the page's ApplicationBar.ItemCollection.
            var settingMenu = new ApplicationBarMenuItem("setting");
            settingMenu.Click += (o, e) => Navigate(new Uri("/Views/SettingPage.xaml", UriKind.RelativeOrAbsolute), NavigationPage.EffectType.SlideDown);
            applicationBar.MenuItems.Add(settingMenu);

            // Needed to activate app bar
            applicationBar.IsMenuEnabled = true;
            applicationBar.Mode = ApplicationBarMode.Minimized;
            // Low opacity keeps the minimized bar from hiding the background picture.
            applicationBar.Opacity = 0.2;

            ApplicationBar = applicationBar;
        }

        // Load data for the ViewModel Items
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            base.OnNavigatedTo(e);

            // Change the page content and visibility if it is a make another
            if (NavigationContext.QueryString.ContainsKey("another"))
            {
                // Thickness is a struct, so the copy is changed and assigned back; changing
                // pickSong.Margin.Top directly has no effect.
                Thickness margin = pickSong.Margin;
                margin.Top = 30;
                pickSong.Margin = margin;
                pickSong.Content = AppResources.NwwpRingtoneMakerAnotherInfoDialogButtonText;

                // Keeps only the first line of the resource text; Regex.Split on a text with no
                // newline gives the whole text.
                description.Text = Regex.Split(AppResources.NwwpRingtoneMakerAnotherInfoText, "\n").First().Trim();
                drmDescription.Visibility = Visibility.Collapsed;
                PageTitle.Visibility = Visibility.Collapsed;

                RingtoneMakerLogger.Log("Make another");
                GC.Collect();
            }

            // Init a random photo image for the background of this page
            var image = new BitmapImage();
            // Decodes the picture off the UI thread so navigation does not wait for it.
            image.CreateOptions = BitmapCreateOptions.BackgroundCreation;
            (Application.Current as App).Kernel.Get<ICoverImage>();
            // imageMainView is set to 1..8 in UpdateUIAndGDR3Check, so the path names one of eight
            // assets, for example "/Assets/3.jpg".
            var uri = new Uri("/Assets/" + WPRandom.imageMainView + ".jpg", UriKind.Relative);
            image.UriSource = uri;
            this.BackgroundArt.ImageSource = image;

            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
        }

        private void UpdateUIAndGDR3Check()
        {
            // if it is GDR3, show the popup tip
            if (IsGDR3())
            {
                dlginfoText.Visibility = Visibility.Visible;
                
                // ScaleFactor 150 is the 720p screen; other scales keep the XAML margins in this
                // branch.
                if (Application.Current.Host.Content.ScaleFactor == 150)
                {
                    Thickness drmDescriptionMargin = drmDescription.Margin;
                    drmDescriptionMargin.Top = 70;
                    drmDescription.Margin = drmDescriptionMargin;
                }
            }
            else if (Application.Current.Host.Content.ScaleFactor != 150)
            {
                Thickness pickSongMargin = this.pickSong.Margin;
                pickSongMargin.Top = 200;
                pickSong.Margin = pickSongMargin;
                Thickness drmDescriptionMargin = drmDescription.Margin;
                drmDescriptionMargin.Top = 160;
                drmDescription.Margin = drmDescriptionMargin;
            }

            // Zero means not chosen yet; the picture is picked once and kept for later visits.
            if (WPRandom.imageMainView == 0)
            {
                // Random.Next excludes the upper bound, giving 1 to 8.
                WPRandom.imageMainView = WPRandom.Instance().Next(1, 9);
            }
        }

        // Check if the os is GDR3
        private Boolean IsGDR3()
        {
            Version systemVersion = System.Environment.OSVersion.Version;
            // GDR3 counts as build 10491 or later on OS major version 8.
            if (systemVersion.Major == 8 && systemVersion.Build >= MainPage._gdr3Build)
            {
                return true;
            }
            
            return false;
        }

        // Handle tap on the pick song item
        private void OnPickSong(object sender, GestureEventArgs args)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
            this.Navigate(new Uri("/Views/PickSongPage.xaml", UriKind.RelativeOrAbsolute), NavigationPage.EffectType.Flip);
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);

            // Clear back entry.
            int entryCount = this.NavigationService.BackStack.Count();
            for (int i = 0; i < entryCount; i++)
            {
                this.NavigationService.RemoveBackEntry();
            }

            base.OnBackKeyPress(e);
        }

        // Show the progress when ListView is loading
        private void showProgressBar()
        {
            // Null check covers calls before InitializeComponent has found the named element.
            if (customIndeterminateProgressBar != null)
            {
                customIndeterminateProgressBar.IsIndeterminate = true;
                customIndeterminateProgressBar.Visibility = Visibility.Visible;
            }
        }

        // Hide the progress when ListView has finished loading
        private void hideProgressBar()
        {
            if (customIndeterminateProgressBar != null)
            {
                customIndeterminateProgressBar.IsIndeterminate = false;
                customIndeterminateProgressBar.Visibility = Visibility.Collapsed;
            }
        }

        // Handle pickSongShowed event
        private void DismissProgressBar(object sender, EventArgs args)
        {
            // Dissmiss the progress bar
            hideProgressBar();

            // Remove the event that was used to display progress when the list is getting built
            // no longer needed
            ViewModel.pickSongShowed -= DismissProgressBar;
        }

    }
}
