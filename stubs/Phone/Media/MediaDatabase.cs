/*
 * Stand-in for the phone's media database: reads library.xml from a library folder (songs with
 * file, name, artist, album, genre, duration, protected flag and size; album art; playlists) and
 * builds the song, album, artist, genre and playlist objects the XNA media library hands out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// Where the phone's music library lives. Loaded lazily on first use; setting Folder (even to
    /// the same value) drops the loaded data, so the next use reads library.xml again.
    /// A missing folder or library.xml gives an empty library.
    /// </summary>
    public static class MediaDatabase
    {
        private static readonly object sync = new object();
        private static string folder = Path.Combine(AppContext.BaseDirectory, "PhoneLibrary");
        private static MediaData data;

        public static string Folder
        {
            get
            {
                lock (sync)
                {
                    return folder;
                }
            }
            set
            {
                lock (sync)
                {
                    folder = value;
                    data = null;
                }
            }
        }

        internal static MediaData Data
        {
            get
            {
                lock (sync)
                {
                    if (data == null)
                    {
                        data = MediaData.Load(folder);
                    }
                    return data;
                }
            }
        }
    }

    /// <summary>
    /// One load of library.xml. Every list keeps the order of first appearance in the document.
    /// </summary>
    internal class MediaData
    {
        internal readonly List<Song> Songs = new List<Song>();
        internal readonly List<Album> Albums = new List<Album>();
        internal readonly List<Artist> Artists = new List<Artist>();
        internal readonly List<Genre> Genres = new List<Genre>();
        internal readonly List<Playlist> Playlists = new List<Playlist>();

        /// <summary>
        /// Builds the library from library.xml in the given folder, whereas the XNA MediaLibrary on
        /// a phone reads the device's own media database; without that file every list stays empty
        /// instead of raising an error.
        /// </summary>
        internal static MediaData Load(string folder)
        {
            MediaData data = new MediaData();
            string file = Path.Combine(folder ?? "", "library.xml");
            if (!File.Exists(file))
            {
                return data;
            }
            XElement root = XDocument.Load(file).Root;

            // Album art, keyed by album name and artist name.
            Dictionary<string, string> artByAlbum = new Dictionary<string, string>();
            foreach (XElement e in root.Elements("album"))
            {
                string art = (string)e.Attribute("art");
                string key = AlbumKey(Text(e, "name"), Text(e, "artist"));
                if (art != null && !artByAlbum.ContainsKey(key))
                {
                    artByAlbum[key] = FullPath(folder, art);
                }
            }

            Dictionary<string, Artist> artists = new Dictionary<string, Artist>();
            Dictionary<string, Album> albums = new Dictionary<string, Album>();
            Dictionary<string, Genre> genres = new Dictionary<string, Genre>();
            Dictionary<string, Song> songsById = new Dictionary<string, Song>();

            foreach (XElement e in root.Elements("song"))
            {
                Song song = new Song();
                song.Name = Text(e, "name");
                song.Duration = TimeSpan.FromSeconds(Number(e, "duration"));
                song.IsProtected = (string)e.Attribute("protected") == "true";
                string songFile = (string)e.Attribute("file");
                if (songFile != null)
                {
                    song.FilePath = FullPath(folder, songFile);
                }
                if (e.Attribute("size") != null)
                {
                    song.ReportedSize = (long)Number(e, "size");
                }

                string artistName = Text(e, "artist");
                Artist artist;
                if (!artists.TryGetValue(artistName, out artist))
                {
                    artist = new Artist(artistName);
                    artists[artistName] = artist;
                    data.Artists.Add(artist);
                }

                string albumKey = AlbumKey(Text(e, "album"), artistName);
                Album album;
                if (!albums.TryGetValue(albumKey, out album))
                {
                    string art;
                    artByAlbum.TryGetValue(albumKey, out art);
                    album = new Album(Text(e, "album"), artist, art);
                    albums[albumKey] = album;
                    data.Albums.Add(album);
                    artist.AlbumList.Add(album);
                }

                string genreName = Text(e, "genre");
                Genre genre;
                if (!genres.TryGetValue(genreName, out genre))
                {
                    genre = new Genre(genreName);
                    genres[genreName] = genre;
                    data.Genres.Add(genre);
                }

                song.Artist = artist;
                song.Album = album;
                song.Genre = genre;
                artist.SongList.Add(song);
                album.SongList.Add(song);
                genre.SongList.Add(song);
                data.Songs.Add(song);

                string id = (string)e.Attribute("id");
                if (id != null && !songsById.ContainsKey(id))
                {
                    songsById[id] = song;
                }
            }

            foreach (XElement e in root.Elements("playlist"))
            {
                Playlist playlist = new Playlist(Text(e, "name"));
                foreach (XElement item in e.Elements("item"))
                {
                    Song song;
                    if (songsById.TryGetValue((string)item.Attribute("song") ?? "", out song))
                    {
                        playlist.SongList.Add(song);
                    }
                }
                data.Playlists.Add(playlist);
            }
            return data;
        }

        private static string AlbumKey(string album, string artist)
        {
            return album + "\n" + artist;
        }

        private static string Text(XElement e, string name)
        {
            return (string)e.Attribute(name) ?? "";
        }

        private static double Number(XElement e, string name)
        {
            string text = (string)e.Attribute(name);
            return text == null ? 0 : double.Parse(text, CultureInfo.InvariantCulture);
        }

        private static string FullPath(string folder, string relative)
        {
            return Path.GetFullPath(Path.Combine(folder, relative));
        }
    }
}
