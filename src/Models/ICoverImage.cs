/*
 * Declares artist artwork lookup, which fills a caller's bitmap by reference, and an
 * ArtistArtReady event.
 */
using Microsoft.Xna.Framework.Media;
using System;
using System.Windows.Media.Imaging;

namespace RingToneMaker.Models
{
  public interface ICoverImage
  {
    bool GetArtistArt(ref BitmapImage artistArt, string artist = null);
    event EventHandler<EventArgs> ArtistArtReady;
  }
}
