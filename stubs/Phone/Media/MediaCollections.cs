/*
 * Stand-in for the phone's XNA media library collections: read-only, indexable views over the
 * lists the media database stand-in built (see MediaDatabase.cs).
 */
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// Unlike the XNA collections, which implement IDisposable, these have no Dispose, and they
    /// wrap the loader's own list rather than a copy.
    /// </summary>
    public abstract class MediaCollection<T> : IEnumerable<T>
    {
        private readonly List<T> items;

        internal MediaCollection(List<T> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public T this[int index]
        {
            get { return items[index]; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class SongCollection : MediaCollection<Song>
    {
        internal SongCollection(List<Song> items) : base(items) { }
    }

    public sealed class AlbumCollection : MediaCollection<Album>
    {
        internal AlbumCollection(List<Album> items) : base(items) { }
    }

    public sealed class ArtistCollection : MediaCollection<Artist>
    {
        internal ArtistCollection(List<Artist> items) : base(items) { }
    }

    public sealed class GenreCollection : MediaCollection<Genre>
    {
        internal GenreCollection(List<Genre> items) : base(items) { }
    }

    public sealed class PlaylistCollection : MediaCollection<Playlist>
    {
        internal PlaylistCollection(List<Playlist> items) : base(items) { }
    }
}
