/*
 * Stand-in for the app's native device bridge (the ringtone maker runtime component), which
 * cannot be had. It answers from the media database stand-in (MediaDatabase, library.xml): song
 * file paths and sizes, index lists ending in -1, category counts and album art paths, and it
 * copies a song file into the app's isolated storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Media;

namespace RingtoneMakerRuntime
{
    public enum TRuntimeReturnInfo
    {
        DflNoerr = 0,
        DflErrinvalidUsageOnWPEmulator,
        /// <summary>
        /// Any other failure: no driver installed, or a missing source file.
        /// </summary>
        DflErrgeneralFailure
    }

    public enum TSongStringAttribute
    {
        EnumSongStringAttribute_FileName
    }

    public enum TSongIntAttribute
    {
        EnumSongIntAttribute_Length
    }

    public enum TMusicGeneralKeyType
    {
        EnumMusicGeneral_Ground,
        EnumMusicGeneral_Album,
        EnumMusicGeneral_Genre,
        EnumMusicGeneral_PlayList,
        EnumMusicGeneral_Artist
    }

    public enum TMusicSpecificKeyType
    {
        EnumMusicSpecificKey_TOP,
        EnumMusicSpecificKey_SongsByAlbum,
        EnumMusicSpecificKey_SongsByGenre,
        EnumMusicSpecificKey_SongsInPlayList,
        EnumMusicSpecificKey_SongsByArtist,
        EnumMusicSpecificKey_AlbumsByArtist
    }

    public enum TMusicCatKey
    {
        EnumMusicCat_Album,
        EnumMusicCat_Genre,
        EnumMusicCat_PlayList,
        EnumMusicCat_Artist
    }

    /// <summary>
    /// Song indexes are positions in MediaLibrary.Songs; category indexes are positions in
    /// MediaLibrary.Albums / Genres / Playlists / Artists. An index out of range throws.
    /// </summary>
    public sealed class WindowsPhoneRuntimeComponent
    {
        /// <summary>
        /// Whether the device driver is installed; the host sets false for --no-driver.
        /// </summary>
        public static bool DriverInstalled { get; set; } = true;

        public WindowsPhoneRuntimeComponent()
        {
        }

        public TRuntimeReturnInfo FetchDriverInterfaceVersion(out uint version, out uint revision)
        {
            if (!DriverInstalled)
            {
                version = 0;
                revision = 0;
                return TRuntimeReturnInfo.DflErrgeneralFailure;
            }
            version = 1;
            revision = 0;
            return TRuntimeReturnInfo.DflNoerr;
        }

        /// <summary>
        /// Every song of the library, in library order, then -1. musicCounter is not needed.
        /// </summary>
        public int[] GetAllMp3IndexList(int musicCounter)
        {
            return IndexList(MediaDatabase.Data.Songs.Count);
        }

        public string GetIndexedStringAttribute(TSongStringAttribute attribute, int songIndex)
        {
            return StringAttribute(MediaDatabase.Data.Songs[songIndex], attribute);
        }

        public int GetIndexedIntAttribute(TSongIntAttribute attribute, int songIndex)
        {
            return IntAttribute(MediaDatabase.Data.Songs[songIndex], attribute);
        }

        /// <summary>
        /// Positions within the songs of that album, genre, playlist or artist, then -1.
        /// </summary>
        public int[] GetCatMp3IndexList(TMusicCatKey catKey, int subCatIndex, int musicCounter)
        {
            return IndexList(CatSongs(catKey, subCatIndex).Count);
        }

        public int[] GetArtistMp3IndexList(int artistIndex, int musicCounter)
        {
            return IndexList(MediaDatabase.Data.Artists[artistIndex].SongList.Count);
        }

        /// <summary>
        /// Positions within the songs of the artist's albumIndex-th album, then -1.
        /// </summary>
        public int[] GetArtistAlbumMp3IndexList(TMusicSpecificKeyType artistAlbumKey, int artistIndex, int albumIndex, int musicCounter)
        {
            return IndexList(MediaDatabase.Data.Artists[artistIndex].AlbumList[albumIndex].SongList.Count);
        }

        public string GetSelectedStringAttribute(TMusicGeneralKeyType generalKey, TMusicSpecificKeyType specificKey, int typeIndex, int songIndex, int artistAlbumIndex, TSongStringAttribute attribute)
        {
            return StringAttribute(SelectedSong(generalKey, specificKey, typeIndex, songIndex, artistAlbumIndex), attribute);
        }

        public int GetSelectedIntAttribute(TMusicGeneralKeyType generalKey, TMusicSpecificKeyType specificKey, int typeIndex, int songIndex, int artistAlbumIndex, TSongIntAttribute attribute)
        {
            return IntAttribute(SelectedSong(generalKey, specificKey, typeIndex, songIndex, artistAlbumIndex), attribute);
        }

        public int GetCountOfSelectedCat(TMusicCatKey catKey, int index)
        {
            return CatSongs(catKey, index).Count;
        }

        /// <summary>
        /// The art file path of the album (Album), or of the artist's first album with art
        /// (Artist); otherwise empty.
        /// </summary>
        public string GetTempStringAttribute(TMusicGeneralKeyType catKey, int catIndex)
        {
            if (catKey == TMusicGeneralKeyType.EnumMusicGeneral_Album)
            {
                return MediaDatabase.Data.Albums[catIndex].ArtPath ?? "";
            }
            if (catKey == TMusicGeneralKeyType.EnumMusicGeneral_Artist)
            {
                foreach (Album album in MediaDatabase.Data.Artists[catIndex].AlbumList)
                {
                    if (album.ArtPath != null)
                    {
                        return album.ArtPath;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Copies the file at src into the app's isolated storage as dest, overwriting it.
        /// </summary>
        public TRuntimeReturnInfo NCopyFile(string src, string dest)
        {
            if (string.IsNullOrEmpty(src) || !File.Exists(src))
            {
                return TRuntimeReturnInfo.DflErrgeneralFailure;
            }
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                string folder = Path.GetDirectoryName(dest);
                if (!string.IsNullOrEmpty(folder))
                {
                    store.CreateDirectory(folder);
                }
                using (Stream input = File.OpenRead(src))
                using (IsolatedStorageFileStream output = store.CreateFile(dest))
                {
                    input.CopyTo(output);
                }
            }
            return TRuntimeReturnInfo.DflNoerr;
        }

        private static int[] IndexList(int count)
        {
            int[] list = new int[count + 1];
            for (int i = 0; i < count; i++)
            {
                list[i] = i;
            }
            list[count] = -1;
            return list;
        }

        private static List<Song> CatSongs(TMusicCatKey catKey, int index)
        {
            switch (catKey)
            {
                case TMusicCatKey.EnumMusicCat_Album:
                    return MediaDatabase.Data.Albums[index].SongList;
                case TMusicCatKey.EnumMusicCat_Genre:
                    return MediaDatabase.Data.Genres[index].SongList;
                case TMusicCatKey.EnumMusicCat_PlayList:
                    return MediaDatabase.Data.Playlists[index].SongList;
                case TMusicCatKey.EnumMusicCat_Artist:
                    return MediaDatabase.Data.Artists[index].SongList;
                default:
                    throw new ArgumentOutOfRangeException("catKey");
            }
        }

        /// <summary>
        /// Ground means the whole library; Artist looks in the artist's songs, or, for
        /// AlbumsByArtist, in the songs of the artist's artistAlbumIndex-th album.
        /// </summary>
        private static Song SelectedSong(TMusicGeneralKeyType generalKey, TMusicSpecificKeyType specificKey, int typeIndex, int songIndex, int artistAlbumIndex)
        {
            MediaData data = MediaDatabase.Data;
            switch (generalKey)
            {
                case TMusicGeneralKeyType.EnumMusicGeneral_Ground:
                    return data.Songs[songIndex];
                case TMusicGeneralKeyType.EnumMusicGeneral_Album:
                    return data.Albums[typeIndex].SongList[songIndex];
                case TMusicGeneralKeyType.EnumMusicGeneral_Genre:
                    return data.Genres[typeIndex].SongList[songIndex];
                case TMusicGeneralKeyType.EnumMusicGeneral_PlayList:
                    return data.Playlists[typeIndex].SongList[songIndex];
                case TMusicGeneralKeyType.EnumMusicGeneral_Artist:
                    if (specificKey == TMusicSpecificKeyType.EnumMusicSpecificKey_AlbumsByArtist)
                    {
                        return data.Artists[typeIndex].AlbumList[artistAlbumIndex].SongList[songIndex];
                    }
                    return data.Artists[typeIndex].SongList[songIndex];
                default:
                    throw new ArgumentOutOfRangeException("generalKey");
            }
        }

        private static string StringAttribute(Song song, TSongStringAttribute attribute)
        {
            if (attribute != TSongStringAttribute.EnumSongStringAttribute_FileName)
            {
                throw new ArgumentOutOfRangeException("attribute");
            }
            return song.FilePath;
        }

        private static int IntAttribute(Song song, TSongIntAttribute attribute)
        {
            if (attribute != TSongIntAttribute.EnumSongIntAttribute_Length)
            {
                throw new ArgumentOutOfRangeException("attribute");
            }
            return (int)Math.Min(song.FileSize, int.MaxValue);
        }
    }
}
