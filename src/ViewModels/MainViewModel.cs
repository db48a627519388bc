using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using RingToneMaker.Models;
using RingToneMaker.Resources;
using RingToneMaker.Utils;
using RingtoneMakerRuntime;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RingToneMaker.ViewModels
{
    /// <summary>
    /// View model for the main page that watches the song database and reports when it has finished
    /// loading.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        #region Database Loading Completion event handling
        /// <summary>
        /// Raised after the database load completes, once DBLoaded has been updated, so subscribers
        /// can show the song picker.
        /// </summary>
        public event EventHandler pickSongShowed;


        /// <summary>
        /// Get/Set the data base initiation status.
        /// Property changed when status changes
        /// </summary>
        public bool DBLoaded
        {
            get
            {
                return dbLoaded;
            }
            set
            {
                // Every set raises PropertyChanged, even when the value is unchanged.
                dbLoaded = value;
                this.NotifyPropertyChanged("DBLoaded");
            }
        }
        #endregion

        // Global varible to store reference to SongCollection
        public ISongCollection songCollection = null;
        private bool dbLoaded = false;

        /// <summary>
        /// Constructor, takes the song collection to observe
        /// </summary>
        public MainViewModel(ISongCollection songC)
        {
            // Exception
            if (songC == null)
            {
                // The collection is required because the constructor subscribes to its DBLoaded
                // event at once.
                throw new ArgumentNullException();
            }

            // Assign reference to DataBase object (SongCollection)
            songCollection = songC;

            // Register to get notification if Database initialized, call "On_DBLoad_Completed" method
            songCollection.DBLoaded += new EventHandler(this.On_DBLoad_Completed);
        }

        /// <summary>
        /// Handler to call on completing database initialization
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void On_DBLoad_Completed(Object sender, EventArgs args)
        {
            // Get the current status, update UI
            DBLoaded = songCollection.IsDBLoaded;

            // Deregister database loading initialization 
            songCollection.DBLoaded -= new EventHandler(this.On_DBLoad_Completed);

            // Copy-free null check: with no subscriber the load still completes and only the
            // status is updated.
            if (pickSongShowed != null)
            {
                pickSongShowed(this, new EventArgs());
            }
        }

    }
}
