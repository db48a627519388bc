/*
 * Stand-in for the phone's XNA media library: the phone's one media source, the library it
 * opens, and the songs, albums, artists, genres and playlists in it, all answered from the media
 * database stand-in (MediaDatabase, library.xml). Objects are created once per load of the
 * database, so the same song is the same Song instance every time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class MediaSource
    {
        private static readonly ReadOnlyCollection<MediaSource> sources =
            new ReadOnlyCollection<MediaSource>(new List<MediaSource> { new MediaSource() });

        private MediaSource()
        {
        }

        /// <summary>
        /// The phone has one source, its own library.
        /// </summary>
        public static IList<MediaSource> GetAvailableMediaSources()
        {
            return sources;
        }
    }

    /// <summary>
    /// Every property reads the current load of MediaDatabase, so a library opened before the
    /// host changes MediaDatabase.Folder answers from the new folder.
    /// </summary>
    public sealed class MediaLibrary
    {
        public MediaLibrary(MediaSource mediaSource)
        {
            if (mediaSource == null)
            {
                throw new ArgumentNullException("mediaSource");
            }
        }

        public SongCollection Songs
        {
            get { return new SongCollection(MediaDatabase.Data.Songs); }
        }

        public AlbumCollection Albums
        {
            get { return new AlbumCollection(MediaDatabase.Data.Albums); }
        }

        public ArtistCollection Artists
        {
            get { return new ArtistCollection(MediaDatabase.Data.Artists); }
        }

        public GenreCollection Genres
        {
            get { return new GenreCollection(MediaDatabase.Data.Genres); }
        }

        public PlaylistCollection Playlists
        {
            get { return new PlaylistCollection(MediaDatabase.Data.Playlists); }
        }
    }

    public sealed class Song
    {
        internal Song()
        {
        }

        public string Name { get; internal set; }
        public Artist Artist { get; internal set; }
        public Album Album { get; internal set; }
        public Genre Genre { get; internal set; }
        public TimeSpan Duration { get; internal set; }
        public bool IsProtected { get; internal set; }

        /// <summary>
        /// Full path of the song's file, or null when the phone has no file path for it.
        /// </summary>
        internal string FilePath { get; set; }

        /// <summary>
        /// The size the device reports, when library.xml gives one.
        /// </summary>
        internal long? ReportedSize { get; set; }

        /// <summary>
        /// File size in bytes: the reported size, else the real file length; 0 without a file.
        /// </summary>
        internal long FileSize
        {
            get
            {
                if (FilePath == null)
                {
                    return 0;
                }
                if (ReportedSize.HasValue)
                {
                    return ReportedSize.Value;
                }
                return File.Exists(FilePath) ? new FileInfo(FilePath).Length : 0;
            }
        }
    }

    public sealed class Album
    {
        internal readonly List<Song> SongList = new List<Song>();
        private readonly string artPath;

        internal Album(string name, Artist artist, string artPath)
        {
            Name = name;
            Artist = artist;
            this.artPath = artPath;
        }

        public string Name { get; private set; }
        public Artist Artist { get; private set; }

        public SongCollection Songs
        {
            get { return new SongCollection(SongList); }
        }

        public bool HasArt
        {
            get { return ArtPath != null; }
        }

        /// <summary>
        /// Full path of the album art file, or null when the album has none (or the file is gone).
        /// </summary>
        internal string ArtPath
        {
            get { return artPath != null && File.Exists(artPath) ? artPath : null; }
        }

        /// <summary>
        /// A stream of the art file, owned by the caller; null when the album has no art.
        /// </summary>
        public Stream GetThumbnail()
        {
            string path = ArtPath;
            return path == null ? null : File.OpenRead(path);
        }
    }

    public sealed class Artist
    {
        internal readonly List<Song> SongList = new List<Song>();
        internal readonly List<Album> AlbumList = new List<Album>();

        internal Artist(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public SongCollection Songs
        {
            get { return new SongCollection(SongList); }
        }

        public AlbumCollection Albums
        {
            get { return new AlbumCollection(AlbumList); }
        }
    }

    public sealed class Genre
    {
        internal readonly List<Song> SongList = new List<Song>();

        internal Genre(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public SongCollection Songs
        {
            get { return new SongCollection(SongList); }
        }
    }

    public sealed class Playlist
    {
        internal readonly List<Song> SongList = new List<Song>();

        internal Playlist(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public SongCollection Songs
        {
            get { return new SongCollection(SongList); }
        }
    }
}
