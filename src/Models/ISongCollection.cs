/*
 * Defines the shared music-library model. Two enums cover the main pivot categories and the artist
 * sub-pivot. An interface exposes per-category item lists, the media library, and the load state
 * with its DBLoaded event. It also holds the current selection as item, song, song path, category,
 * artist sub-type and artist. Both enums reserve -1 for no selection, so the first real category
 * is 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Media;

using RingToneMaker.Resources;
using RingToneMaker.Models;
using System.IO.IsolatedStorage;

namespace RingToneMaker.Models
{
  #region ALL 
  // Enum of categories.
  public enum PivotItemtype
  {
    EnumUnSelected = -1,
    EnumItemSongs = 0,
    EnumItemAlbum,
    EnumItemArtist,
    EnumItemGenre,
    EnumItemPlaylist
  }

  public enum ArtistPivotItemtype
  {
    EnumUnSelected = -1,
    EnumItemArtistAlbumes = 0,
    EnumitemArtistSongs,
  }

  /// <summary>
  /// Main interface to song/album/etc metadata for ringtone app.
  /// </summary>
  public interface ISongCollection
 {
   event System.EventHandler DBLoaded;

   /// <summary>
   /// Returns the artwork of the given album as a stream.
   /// </summary>
   Stream GetTheAlbumArt(Album album);
   // Item collections, by category.
   List<ListItemMetaData> PivotItemSongs { get; }
   List<ListItemMetaData> PivotItemArtists { get; }
   List<ListItemMetaData> PivotItemAlbums { get; }
   List<ListItemMetaData> PivotItemPlaylists { get; }
   List<ListItemMetaData> PivotItemGenres { get; }

   MediaLibrary CurrentLib { get; set; }
   bool IsDBLoaded { get; set; }

   ListItemMetaData SelectedItem { get; set; }
   Song SelectedSong { get; set; }
   string SelectedSongPath { get; set; }

    PivotItemtype SelectedItemType { get; set; }
   ArtistPivotItemtype ArtistSubType { get; set; }

   SelectedArtist TheArtist { get; set; }
 }

  #endregion

}
