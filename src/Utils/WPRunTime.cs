/*
 * Static wrappers around one lazily created native runtime component, used to check the driver,
 * copy files and read song, artist and album data. Every wrapper catches exceptions and returns a
 * fallback instead: false, an empty string, -1, null or 0. The emulator is handled apart: the
 * driver counts as valid, and copying writes a bundled audio asset instead of the source file.
 * Song index lookups first remap the index through WPRandom.librarySongIndex.
 */
using System;
using RingtoneMakerRuntime;
using System.IO;
using System.Windows;
using System.IO.IsolatedStorage;
using System.Windows.Resources;

namespace RingToneMaker.Utils
{
    public class WPRunTime
    {
        static WindowsPhoneRuntimeComponent _runtime;

        /// <summary>
        /// If the constructor throws, _runtime stays null and creation is tried again on the next
        /// call. Meanwhile each wrapper's call on null throws NullReferenceException, which that
        /// wrapper catches and turns into its fallback.
        /// </summary>
        static WindowsPhoneRuntimeComponent Instance()
        {
            try
            {
                if (_runtime == null)
                {
                    _runtime = new WindowsPhoneRuntimeComponent();
                }
            }
            catch (Exception e)
            {
            }
            return _runtime;
        }

        public static bool IsDriverValid()
        {
            try
            {
                if (Microsoft.Devices.Environment.DeviceType == Microsoft.Devices.DeviceType.Emulator)
                {
                    //workaround for emulator
                    return true;
                }
                uint version, revision;
                // The version and revision values are not used. Only the return code matters, and
                // the emulator usage error also counts as valid.
                TRuntimeReturnInfo fetchResult = Instance().FetchDriverInterfaceVersion(out version, out revision);
                return (fetchResult == TRuntimeReturnInfo.DflNoerr ||
                        fetchResult == TRuntimeReturnInfo.DflErrinvalidUsageOnWPEmulator);
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public static bool CopyFile(string src, string dest)
        {
            try
            {
                // On the emulator, src is ignored and the bundled asset is copied into isolated
                // storage at dest in 4096-byte chunks.
                if (Microsoft.Devices.Environment.DeviceType == Microsoft.Devices.DeviceType.Emulator)
                {
                    //workaround for emulator
                    using (System.IO.Stream istream = Application.GetResourceStream(new Uri("Assets/god_gave_me_you.mp3", UriKind.Relative)).Stream)
                    {
                        using (IsolatedStorageFileStream outputStream = IsolatedStorageFile.GetUserStoreForApplication().CreateFile(dest))
                        {
                            byte[] buffer = new byte[4096];
                            int read = -1;

                            // Read returns 0 at the end of the stream, which ends the loop. Only
                            // the bytes read are written, so a short last block is not padded.
                            while ((read = istream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                outputStream.Write(buffer, 0, read);
                            }
                        }
                    }
                }
                else
                {
                    // Any return code other than success gives false, the same as an exception.
                    if (Instance().NCopyFile(src, dest) != TRuntimeReturnInfo.DflNoerr)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        // get the "index"th song's attribute (song name, artist1, artist2, and album)
        // the song is in the songs list in UI(Jumbo)
        public static String GetIndexedStringAttribute(TSongStringAttribute attribute, int songIndex)
        {
            /*
             * We need to use the same list order as the one has been displayed to user.
             */
            songIndex = WPRandom.librarySongIndex[songIndex];
            // songIndex now holds the stored index found at the shown position, so the component
            // sees the order the user was shown. The lookup above is outside the try, so a
            // position outside WPRandom.librarySongIndex throws to the caller instead of returning an
            // empty string.
            try
            {
                return Instance().GetIndexedStringAttribute(attribute, songIndex);
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public static int GetIndexedIntAttribute(TSongIntAttribute attribute, int songIndex)
        {
            /*
             * We need to use the same list order as the one has been displayed to user.
             */
            songIndex = WPRandom.librarySongIndex[songIndex];
            // Same remapping as the string version, and the lookup is also outside the try; -1 is
            // the failure value.

            try
            {
                return Instance().GetIndexedIntAttribute(attribute, songIndex);
            }
            catch (Exception e)
            {
                return -1;
            }
        }

        public static String GetSelectedStringAttribute(TMusicGeneralKeyType generalKey, TMusicSpecificKeyType specificKey, int typeIndex, int songIndex, int Selected_artist_album_index, TSongStringAttribute attribute)
        {
            try
            {
                return Instance().GetSelectedStringAttribute(generalKey, specificKey, typeIndex, songIndex, Selected_artist_album_index, attribute);
            }
            catch (Exception e)
            {
                return "";
            }
        }

        /// <summary>
        /// Differs from the overload above only in the attribute type, which selects the integer
        /// query; it returns -1 on failure.
        /// </summary>
        public static int GetSelectedStringAttribute(TMusicGeneralKeyType generalKey, TMusicSpecificKeyType specificKey, int typeIndex, int songIndex, int Selected_artist_album_index, TSongIntAttribute attribute)
        {
            try
            {
                return Instance().GetSelectedIntAttribute(generalKey, specificKey, typeIndex, songIndex, Selected_artist_album_index, attribute);
            }
            catch (Exception e)
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns null on failure, so callers must check the list before using it.
        /// </summary>
        public static int[] GetAllMp3IndexList(int musicCounter)
        {
            try
            {
                return Instance().GetAllMp3IndexList(musicCounter);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public static int[] GetCatMp3IndexList(TMusicCatKey catKey, int subCatIndex, int musicCounter)
        {
            try
            {
                return Instance().GetCatMp3IndexList(catKey, subCatIndex, musicCounter);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public static int[] GetArtistAlbumMp3IndexList(TMusicSpecificKeyType artistAlbumKey, int artistIndex, int albumIndex, int musicCounter)
        {
            try
            {
                return Instance().GetArtistAlbumMp3IndexList(artistAlbumKey, artistIndex, albumIndex, musicCounter);
            }
            catch (Exception e)
            {
                return null;
            }

        }

        //For getting album and artist image list
        public static string GetTempStringAttribute(TMusicGeneralKeyType catKey, int catIndex)
        {
            try
            {
                return Instance().GetTempStringAttribute(catKey, catIndex);
            }
            catch (Exception e)
            {
                // Returns null on failure, unlike the song string getters, which return an empty
                // string.
                return null;
				}
			}

        //For getting songs list for "artist" category
        public static int[] GetArtistMp3IndexList(int artistIndex, int musicCounter)
        {
            try
            {
                return Instance().GetArtistMp3IndexList(artistIndex, musicCounter);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        //For getting number of songs list for "artist or album" category
        public static int GetCountOfSelectedCat(TMusicCatKey catKey, int selectedIndex)
        {
            try
            {
                return Instance().GetCountOfSelectedCat(catKey, selectedIndex);
            }
            catch (Exception e)
            {
                // Returns 0 on failure, which looks the same as an empty category.
                return 0;
            }
        }
    }
}
