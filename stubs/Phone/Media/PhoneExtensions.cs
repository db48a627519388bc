/*
 * Stand-in for the phone's XNA media library extensions: the song's file path on the phone,
 * answered from the media database stand-in (MediaDatabase, library.xml).
 */

namespace Microsoft.Xna.Framework.Media.PhoneExtensions
{
    public static class SongExtensions
    {
        /// <summary>
        /// Full path of the song's file, or null when the phone has no file path for it.
        /// </summary>
        public static string GetPath(this Song song)
        {
            return song.FilePath;
        }
    }
}
