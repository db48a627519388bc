/*
 * Stand-in for the phone's XNA media library collections: read-only, indexable views over the
 * lists the media database stand-in built (see MediaDatabase.cs).
 */
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class SongCollection : IEnumerable<Song>
    {
        private readonly List<Song> items;

        internal SongCollection(List<Song> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Song this[int index]
        {
            get { return items[index]; }
        }

        public IEnumerator<Song> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class AlbumCollection : IEnumerable<Album>
    {
        private readonly List<Album> items;

        internal AlbumCollection(List<Album> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Album this[int index]
        {
            get { return items[index]; }
        }

        public IEnumerator<Album> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class ArtistCollection : IEnumerable<Artist>
    {
        private readonly List<Artist> items;

        internal ArtistCollection(List<Artist> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Artist this[int index]
        {
            get { return items[index]; }
        }

        public IEnumerator<Artist> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class GenreCollection : IEnumerable<Genre>
    {
        private readonly List<Genre> items;

        internal GenreCollection(List<Genre> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Genre this[int index]
        {
            get { return items[index]; }
        }

        public IEnumerator<Genre> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class PlaylistCollection : IEnumerable<Playlist>
    {
        private readonly List<Playlist> items;

        internal PlaylistCollection(List<Playlist> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Playlist this[int index]
        {
            get { return items[index]; }
        }

        public IEnumerator<Playlist> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
