/*
 * The ringtone editor. On arrival the selected song is checked and copied into isolated storage
 * for playing and cutting. The user chooses the window with the start and end sliders in whole
 * seconds, previews it with the play button and saves it with the save button, which cuts the
 * window with the Split method of the song's format and hands the file to SaveRingtoneTask.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using RingToneMaker.Models;
using RingToneMaker.Resources;
using RingToneMaker.Utils;
using RingToneMaker.ViewModels;

namespace RingToneMaker.Views
{
    public partial class RingToneEditPage : RingToneEditPageCore
    {
        /// <summary>
        /// Longest ringtone in seconds, as NwwpRingtoneMakerMaxLengthInfoText states.
        /// </summary>
        private const int MAXRINGTONESECONDS = 40;

        private ApplicationBarIconButton playButton;

        // Set once arrival has placed the window, so that only the user's moves count.
        private bool windowReady;

        public RingToneEditPage()
        {
            InitializeComponent();
            PopulateApplicationBar();
        }

        private int WindowStart { get { return (int)startSlider.Value; } }

        private int WindowEnd { get { return (int)endSlider.Value; } }

        private void PopulateApplicationBar()
        {
            ApplicationBar = ThemeManager.CreateApplicationBar();

            playButton = new ApplicationBarIconButton(new Uri("/Assets/appbar.transport.play.rest.png", UriKind.Relative));
            playButton.Text = AppResources.NwwpRingtoneMakerPlayIconText;
            playButton.Click += OnPlayOrPause;
            ApplicationBar.Buttons.Add(playButton);

            var saveButton = new ApplicationBarIconButton(new Uri("/Assets/appbar.save.rest.png", UriKind.Relative));
            saveButton.Text = AppResources.NwwpRingtoneMakerSaveIconText;
            saveButton.Click += OnSave;
            ApplicationBar.Buttons.Add(saveButton);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Enter);
            base.OnNavigatedTo(e);

            // The format decides every file name; an unknown one cannot be edited.
            if (!ViewModel.InitializeTargets())
            {
                ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorFormatNotSupported);
                NavigationService.GoBack();
                return;
            }

            // Files left by an earlier song would be taken for this one's.
            ViewModel.CleanUserStore();

            Song song = ViewModel.songCollection.SelectedSong;
            songName.Text = song.Name;
            artistName.Text = song.Artist.Name;
            hintPanel.Visibility = ViewModel.FlickHintConsumed ? Visibility.Collapsed : Visibility.Visible;

            if (!ViewModel.SetMediaSource(audioClip, ViewModel.songCollection.SelectedSongPath))
            {
                ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorOperationFailed);
                NavigationService.GoBack();
                return;
            }
            ViewModel.PrepareSongFileForEditing();

            // The window starts at the beginning and is as long as a ringtone may be.
            int length = (int)song.Duration.TotalSeconds;
            startSlider.Maximum = length;
            endSlider.Maximum = length;
            startSlider.Value = 0;
            endSlider.Value = Math.Min(length, MAXRINGTONESECONDS);
            windowReady = true;
            ShowWindow();

            RingtoneMakerLogger.LogCurrentMemoryUsage(RingtoneMakerLogger.LogTiming.Exit);
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            audioClip.Stop();
            ViewModel.CleanUserStore();
            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// Keeps the window in whole seconds, at least one second and at most MAXRINGTONESECONDS
        /// long, by moving the other end.
        /// </summary>
        private void OnWindowChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider moved = (Slider)sender;
            Slider other = moved == startSlider ? endSlider : startSlider;
            if (moved.Value != Math.Round(moved.Value))
            {
                moved.Value = Math.Round(moved.Value);
                return;
            }
            if (WindowEnd <= WindowStart || WindowEnd - WindowStart > MAXRINGTONESECONDS)
            {
                int sign = moved == startSlider ? 1 : -1;
                int distance = WindowEnd <= WindowStart ? 1 : MAXRINGTONESECONDS;
                other.Value = moved.Value + sign * distance;
            }

            if (windowReady)
            {
                // Moving the window shows that the hint has done its job.
                ViewModel.FlickHintConsumed = true;
                hintPanel.Visibility = Visibility.Collapsed;
            }
            ShowWindow();
        }

        private void ShowWindow()
        {
            windowText.Text = TimeSpan.FromSeconds(WindowStart).ToString(@"m\:ss") + " - " + TimeSpan.FromSeconds(WindowEnd).ToString(@"m\:ss");
        }

        /// <summary>
        /// Plays the chosen window from its start, or pauses it.
        /// </summary>
        private void OnPlayOrPause(object sender, EventArgs e)
        {
            if (audioClip.CurrentState == MediaElementState.Playing)
            {
                audioClip.Pause();
                playButton.Text = AppResources.NwwpRingtoneMakerPlayIconText;
            }
            else
            {
                audioClip.Position = TimeSpan.FromSeconds(WindowStart);
                audioClip.Play();
                playButton.Text = AppResources.NwwpRingtoneMakerPauseIconText;
                Nac.LogEvent("EditView", "Preview", LogLevel.Secondary);
            }
        }

        private void OnSave(object sender, EventArgs e)
        {
            audioClip.Pause();
            playButton.Text = AppResources.NwwpRingtoneMakerPlayIconText;

            bool saved;
            try
            {
                saved = SplitWindow(WindowStart, WindowEnd);
            }
            catch (Exception ex)
            {
                RingtoneMakerLogger.Log("Split failed: " + ex.Message);
                saved = false;
            }

            if (!saved)
            {
                Nac.LogEvent("EditView", "save_failed", LogLevel.Secondary);
                ErrorNotes.DisplayErrorNote(ErrorNotes.ErrorCases.errorFileSavingFailed);
                return;
            }

            Nac.LogEvent("EditView", "Save", LogLevel.Primary);
            SaveRingtoneTask saveRingtoneTask = new SaveRingtoneTask();
            saveRingtoneTask.Completed += OnRingtoneSaved;
            saveRingtoneTask.Source = new Uri("isostore:/" + ViewModel.RingtoneName);
            saveRingtoneTask.DisplayName = ViewModel.songCollection.SelectedSong.Name;
            saveRingtoneTask.Show();
        }

        /// <summary>
        /// AAC is cut from the song copy; the other formats from the temp copy that
        /// PrepareSongFileForEditing made.
        /// </summary>
        private bool SplitWindow(int start, int end)
        {
            switch (ViewModel.TheSelectedAudioFormat)
            {
                case ViewModelBase.TSupportedAudioFormatType.ESupportedTypeMP3:
                    return ViewModel.SplitMp3(ViewModel.TempFileFullName, ViewModel.RingtoneName, start, end);
                case ViewModelBase.TSupportedAudioFormatType.ESupportedTypeWMA:
                    return ViewModel.SplitWMA(ViewModel.TempFileFullName, ViewModel.RingtoneName, start, end);
                case ViewModelBase.TSupportedAudioFormatType.ESupportedTypeAACM4A:
                case ViewModelBase.TSupportedAudioFormatType.ESupportedTypeAACM4R:
                    return ViewModel.SplitM4A_M4R(ViewModel.TempFileFullName, ViewModel.RingtoneName, start, end);
                case ViewModelBase.TSupportedAudioFormatType.ESupportedTypeAACaac:
                    return ViewModel.SplitAAC(ViewModel.FileFullName, ViewModel.RingtoneName, start, end);
                default:
                    return false;
            }
        }

        private void OnRingtoneSaved(object sender, TaskEventArgs e)
        {
            if (e.TaskResult != TaskResult.OK)
            {
                return;
            }
            ViewModel.CleanUserStore();
            Navigate(new Uri("/Views/MainPage.xaml?another=true", UriKind.Relative), NavigationPage.EffectType.Flip);
        }
    }
}
