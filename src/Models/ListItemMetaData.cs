/*
 * One row of a song, album, artist, genre or playlist list. MusicIndex is the song's position in
 * the library collection it comes from, ItemIndex the row's position in its own list. Plain
 * properties: pages reset the DataContext to show a changed AlbumArt or ExtraObject.
 */
namespace RingToneMaker.Models
{
    public class ListItemMetaData
    {
        public int MusicIndex { get; set; }
        public int ItemIndex { get; set; }
        public string ItemTitle { get; set; }
        public string ItemSubTitle { get; set; }
        public object ExtraObject { get; set; }
        public object AlbumArt { get; set; }
    }
}
