using System;
using System.Linq;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework.Media;

namespace RingToneMaker.Models
{
    /// <summary>
    /// Artist art taken from the art of the artist's albums in the music library.
    /// </summary>
    public class CoverImageImp : ICoverImage
    {
        private readonly ISongCollection songCollection;

        public event EventHandler<EventArgs> ArtistArtReady;

        public CoverImageImp(ISongCollection songs)
        {
            songCollection = songs;
        }

        /// <summary>
        /// Without an artist, the artist of the selected song is used. While the library is still
        /// loading this returns false and raises ArtistArtReady once it is loaded.
        /// </summary>
        public bool GetArtistArt(ref BitmapImage artistArt, string artist = null)
        {
            if (!songCollection.IsDBLoaded)
            {
                songCollection.DBLoaded += OnDBLoaded;
                return false;
            }
            if (artist == null && songCollection.SelectedSong != null)
            {
                artist = songCollection.SelectedSong.Artist.Name;
            }
            Album album = songCollection.CurrentLib.Albums.FirstOrDefault(a => a.HasArt && a.Artist.Name == artist);
            if (album == null)
            {
                return false;
            }
            artistArt = new BitmapImage();
            artistArt.SetSource(album.GetThumbnail());
            return true;
        }

        private void OnDBLoaded(object sender, EventArgs e)
        {
            songCollection.DBLoaded -= OnDBLoaded;
            if (ArtistArtReady != null)
            {
                ArtistArtReady(this, EventArgs.Empty);
            }
        }
    }
}
