/*
 * Holds the song-selection state shared by the app's screens and checks a chosen file before it is
 * used. A subclass sets SelectedSongPath and then calls StripInformation with the file's byte
 * size. That method flags a zero size as corrupted and looks up the lowercased extension in
 * AudioDictionary through SelectedAudioFormat. It then applies a size limit that depends on the
 * format. The flag properties raise no change notice themselves, so subclasses call
 * NotifyPropertyChanged when bindings must refresh.
 */
using RingToneMaker.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace RingToneMaker.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        #region member variables
        #region static member variables
        /// <summary>
        /// Size limit in bytes for MP3 files. It is checked with a strict greater-than, so a file
        /// of exactly 100,000,000 bytes passes.
        /// </summary>
        private const int MAXMP3FILESIZEBYTE = 100000000;
        /// <summary>
        /// Size limit in bytes for WMA, M4A, M4R and AAC files. The other recognised formats get no
        /// size check at all.
        /// </summary>
        private const int MAXOTHERAUDIOSIZE = 30000000;
        #endregion

        private int theSongIndex = -1;
        private bool isFileCorrupted = false;
        private bool isDrmProtected = false;
        private bool isFileOversize = false;
        private bool isFormatSupported = true;

        private string selectedSongPath;

        private bool isFilePathEmpty = false;
        private bool isFilePathTooLong = false;
        #endregion

        #region properties
        /// <summary>
        /// A new dictionary is built on every read, so StripInformation and SelectedAudioFormat
        /// each work on their own fresh copy. Keys are lowercase with the leading dot, which
        /// matches Path.GetExtension output after ToLower. Callers must handle a null result if
        /// construction fails.
        /// </summary>
        public static Dictionary<string, TSupportedAudioFormatType> AudioDictionary
        {
            get
            {
                Dictionary<string, TSupportedAudioFormatType> audios;
                try
                {
                    audios = new Dictionary<string, TSupportedAudioFormatType>();
                }
                catch (Exception dictEx)
                {
                    RingtoneMakerLogger.Log("Exception: " + dictEx.Message);
                    return null;
                }

                audios.Add(".mp3", TSupportedAudioFormatType.ESupportedTypeMP3);
                audios.Add(".wma", TSupportedAudioFormatType.ESupportedTypeWMA);
                audios.Add(".m4r", TSupportedAudioFormatType.ESupportedTypeAACM4R);
                audios.Add(".m4a", TSupportedAudioFormatType.ESupportedTypeAACM4A);
                audios.Add(".m4b", TSupportedAudioFormatType.ESupportedTypeAACM4B);
                audios.Add(".3gp", TSupportedAudioFormatType.ESupportedTypeAAC3GP);
                audios.Add(".m4p", TSupportedAudioFormatType.ESupportedTypeAACM4P);
                audios.Add(".mp4", TSupportedAudioFormatType.ESupportedTypeAACMP4);
                audios.Add(".m4v", TSupportedAudioFormatType.ESupportedTypeAACM4V);
                audios.Add(".aac", TSupportedAudioFormatType.ESupportedTypeAACaac);
                audios.Add("", TSupportedAudioFormatType.ESupportedTypeError);

                return audios;
            }
        }

        public int TheSongIndex
        {
            get { return theSongIndex; }
            set { theSongIndex = value; }
        }

        public bool IsFormatSupported
        {
            get { return isFormatSupported; }
            set { isFormatSupported = value; }
        }

        public bool IsFileCorrupted
        {
            get { return isFileCorrupted; }
            set { isFileCorrupted = value; }
        }

        public bool IsDrmProtected
        {
            get { return isDrmProtected; }
            set { isDrmProtected = value; }
        }

        public bool IsFileOversize
        {
            get { return isFileOversize; }
            set { isFileOversize = value; }
        }

        public string SelectedSongPath
        {
            get
            {
                return selectedSongPath;
            }
            set { selectedSongPath = value; }
        }

        public bool IsFilePathEmpty
        {
            get { return isFilePathEmpty; }
            set { isFilePathEmpty = value; }
        }

        public bool IsFilePathTooLong
        {
            get { return isFilePathTooLong; }
            set { isFilePathTooLong = value; }
        }

        #endregion

        #region basic functions

        /// <summary>
        /// Navigation hooks with empty bodies, meant to be overridden by screens that need to react
        /// when shown or left.
        /// </summary>
        public virtual void NavigatedTo()
        {

        }

        public virtual void NavigatedFrom()
        {

        }

        /// <summary>
        /// Back-key hook with an empty body; the base class never cancels the navigation.
        /// </summary>
        public virtual void BackKeyPress(CancelEventArgs cancelEventArgs)
        {

        }

        /// <summary>
        /// Error is -2 and None is -1. MP3 starts at 0 and the following members count up by one,
        /// so WMA is 1 and AACaac is 9.
        /// </summary>
        public enum TSupportedAudioFormatType
        {
            ESupportedTypeError = -2,
            ESupportedTypeNone = -1,
            ESupportedTypeMP3 = 0,
            ESupportedTypeWMA,
            ESupportedTypeAACM4R,
            ESupportedTypeAACM4A,
            ESupportedTypeAACM4B,
            ESupportedTypeAAC3GP,
            ESupportedTypeAACM4P,
            ESupportedTypeAACMP4,
            ESupportedTypeAACM4V,
            ESupportedTypeAACaac
        };

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(String propertyName)
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {

                // Logging happens only when at least one listener is attached, so unbound models
                // write nothing.
                RingtoneMakerLogger.Log(this.GetType().FullName + " model notifyPropertyChanged");

                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region class methods

        /// <summary>
        /// Sets the validation flags for SelectedSongPath from fileSize, which the caller supplies
        /// in bytes. SelectedSongPath must already be set before this is called.
        /// </summary>
        protected void StripInformation(int fileSize)
        {
            IsFileCorrupted = fileSize == 0 ? true : false;
            IsFilePathEmpty = (SelectedSongPath != null) ? false : true;
            Int32 selectedPathLen = (selectedSongPath != null) ? selectedSongPath.Length : 0;
            IsFilePathTooLong = false;

            try
            {
                var selectedAudioFileExt =
                    System.IO.Path.GetExtension(SelectedSongPath).ToLower();
                // IsFormatSupported is true only when the lowercased extension is a key, so ".MP3"
                // is treated the same as ".mp3", and the key is not the error type of a file with
                // no extension.
                IsFormatSupported = AudioDictionary.ContainsKey(selectedAudioFileExt) &&
                    SelectedAudioFormat(selectedAudioFileExt) != TSupportedAudioFormatType.ESupportedTypeError;

                // Example: a 40,000,000-byte .wma exceeds 30,000,000 and is flagged oversize,
                // while the same size as .mp3 stays under 100,000,000. Formats that fall to
                // default get no size check and are never oversize.
                switch (SelectedAudioFormat(selectedAudioFileExt))
                {
                    case TSupportedAudioFormatType.ESupportedTypeMP3:
                        {
                            IsFileOversize = fileSize > MAXMP3FILESIZEBYTE;
                        }
                        break;
                    case TSupportedAudioFormatType.ESupportedTypeWMA:
                    case TSupportedAudioFormatType.ESupportedTypeAACM4A:
                    case TSupportedAudioFormatType.ESupportedTypeAACM4R:
                    case TSupportedAudioFormatType.ESupportedTypeAACaac:
                        {
                            IsFileOversize = fileSize > MAXOTHERAUDIOSIZE;
                        }
                        break;
                    default:
                        {
                            IsFileOversize = false;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // A failure in the extension lookup is logged and swallowed, so the flags already
                // set above keep their values.
                RingtoneMakerLogger.Log("song selection exception: " + ex.Message);
            }
        }

        #endregion

        #region file checks

        /// <summary>
        /// Maps an extension to its format type. A null extension, or an exception such as a null
        /// dictionary, gives ESupportedTypeError; an extension that is not a key gives
        /// ESupportedTypeNone.
        /// </summary>
        private TSupportedAudioFormatType SelectedAudioFormat(string fileExt)
        {
            if (fileExt == null)
            {
                return TSupportedAudioFormatType.ESupportedTypeError;
            }

            TSupportedAudioFormatType found = TSupportedAudioFormatType.ESupportedTypeNone;
            try
            {
                if (!AudioDictionary.TryGetValue(fileExt, out found))
                {
                    found = TSupportedAudioFormatType.ESupportedTypeNone;
                }
            }
            catch (Exception ex)
            {
                RingtoneMakerLogger.Log("Launcher MatchDialCode exception: " + ex.Message);
                found = TSupportedAudioFormatType.ESupportedTypeError;
            }

            return found;
        }

        #endregion
    }
}
