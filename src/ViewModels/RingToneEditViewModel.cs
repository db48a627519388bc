using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using System.Collections.Generic;
using Microsoft.Phone.Tasks;
using RingToneMaker;
using RingToneMaker.Models;
using RingToneMaker.Utils;
using NAudio.Wave;

namespace RingToneMaker.ViewModels
{
    public class RingToneEditViewModel : ViewModelBase
    {
        // Key to preserve Application run time by rate managers
        readonly string APP_RUN_TIME_KEY = "APP_RUN_TIME";

        // Temporary filename on local storage
        readonly string FILENAME = "songcopy";

        // Temporary file to write split operation
        readonly string TEMPFILENAME = "tempfile";

        // ASF file properties object id
        private byte[] _wmaFileObject = new byte[] { 161, 220, 171, 140, 71, 169, 207, 17, 142, 228, 0, 192, 12, 32, 83, 101 };

        // ASF data object id
        private byte[] _wmaDataObject = new byte[] { 54, 38, 178, 117, 142, 102, 207, 17, 166, 217, 0, 170, 0, 98, 206, 108 };

        // Send time values written to WMA packets
        private int[] _scrDuration = new int[] { 0, 371, 743, 1114, 1486, 1857, 2229, 2600, 2972, 3343, 3715, 4086, 4458, 4829, 5201, 5572, 5944, 6315, 6687, 7058, 7430, 7801, 8173, 8544, 8916, 9287, 9659, 10030, 10402, 10773, 11145, 11516, 11888, 12260, 12631, 13003, 13374, 13746, 14117, 14489, 14860, 15232, 15603, 15975, 16346, 16718, 17089, 17461, 17832, 18204, 18575, 18947, 19318, 19690, 20061, 20433, 20804, 21176, 21547, 21919, 22290, 22662, 23033, 23405, 23777, 24148, 24520, 24891, 25263, 25634, 26006, 26377, 26749, 27120, 27492, 27863, 28235, 28606, 28978, 29349, 29721, 30092, 30464, 30835, 31207, 31578, 31950, 32321, 32693, 33064, 33436, 33807, 34179, 34550, 34922, 35294, 35665, 36037, 36408, 36780, 37151, 37523, 37894, 38266, 38637, 39009, 39380, 39752, 40123, 40495, 40866, 41238, 41609, 41981, 42352, 42724, 43095, 43467, 43838, 44210, 44581, 44953, 45324, 45696, 46067, 46439, 46811, 47182, 47554, 47925, 48297, 48668, 49040, 49411, 49783, 50154, 50526, 50897, 51269, 51640, 52012, 52383, 52755, 53126, 53498, 53869, 54241, 54612, 54984, 55355, 55727, 56098, 56470, 56841, 57213, 57584, 57596, 58328, 58699, 59071, 59442, 59814, 100185, 100557 };

        // For WMA splitting
        private List<int> _frameLength;

        // For WMA splitting
        private int _wmaStartPkt;

        // For WMA splitting
        private int _wmaEndPkt;

        // For WMA splitting
        private UInt64 _wmaHeaderSize;

        // For WMA splitting
        private UInt64 _wmaDataSizeNew;

        // For WMA splitting
        private UInt32[] _presentationTime;

        // To handle isolated storage stream for M4A
        private IsolatedStorageFileStream FileStreamM4A;

        // To handle isolated storage stream for M4R
        private IsolatedStorageFileStream FileStreamM4r;

        // Song copy stream the media element plays from
        private IsolatedStorageFileStream _mediaStream;

        // ftyp for old ftyp box init data
        private byte[] _initDataBuffer;

        // moov box data
        private byte[] _dataBuffer;

        // mdat box data
        private byte[] _MDATBuffer;

        // free box data
        private byte[] _FreeBuffer;

        // free box 2 incase free box has free box
        private byte[] _FreeBuffer2;

        // free box 2 avalibilty flag
        private Boolean _isFreeBuffer2;

        // size of original moov box
        private UInt32 _moovBoxSize;

        // size of ftyp box
        private UInt32 _sizeFTYP;

        // size of mdat box
        private UInt64 _sizeMDAT;

        // overall duration
        private UInt32 _orgDuration;

        // size of free box
        private int _sizeFree;

        // size of free box 2
        private int _sizeFree2;

        // audio timescale
        private int _timescaleAudio;

        // movie timescale
        private UInt32 _timescaleMovie;

        // total audio samples
        private int _totalAudioSamples;

        // Chunk Of First Audio Sample
        private int _whichChunkAudioStart;

        // Chunk Of last Audio Sample
        private int _whichChunkAudioStop;

        // Samples Removed Chunk Of First Audio Sample
        private int _samplesRemovedInChunkAudioStart;

        // Samples Retained Chunk Of last Audio Sample
        private int _samplesRetainedInChunkAudioStop;

        // Audio timestamp offset table
        private int[] _audioFramesTimestampTable;

        // Audio Sample Count
        private int[] _audioSampleCount;

        // Sample Delta
        private int[] _audioSampleDelta;

        // New Audio Sample Count
        private int[] _newAudioSampleCount;

        // New Sample Delta
        private int[] _newAudioSampleDelta;

        // Audio STBL size
        private UInt32 _oldSTBLAudioSize;

        // Number of samples in each chunk
        private int[] _audioSampleToChunk;

        //  chunk firstSample
        private int[] _firstChunkAudio;

        // chunk firstSample
        private int[] _samplesPerChunkAudio;

        // New chunk firstSample
        private int[] _newFirstChunkAudio;

        // New samples per chunk
        private int[] _newSamplesPerChunkAudio;

        // New STSC Entries
        private int _newSTSCAudioEntries;

        // STSC Entry index
        private int[] _indexforSTSCEntries;

        // Audio Sample Size
        private int[] _audioSampleSize;

        // new AudioSampleSize
        private int[] _newAudioSampleSize;

        // Audio Chunks offset
        private UInt64[] _audioChunkOffset;

        // new chunk offset
        private UInt64[] _newAudioChunkOffset;

        // ftyp for new ftyp box init data
        private byte[] _newInitDataBuffer;

        // New MDAT Box
        private byte[] _newMDATBuffer;

        // CTTS Composition Time
        private int[] _audioSampleCompositionTime;

        // CTTS Composition Sample Count
        private int[] _audioSampleCompositionSample;

        // New stts atom
        private byte[] _newSTTSAudio;

        // New stsc atom
        private byte[] _newSTSCAudio;

        // New stsz atom
        private byte[] _newSTSZAudio;

        // New stco atom
        private byte[] _newSTCOAudio;

        // New ctts atom
        private byte[] _newCTTSAudio;

        // New moov box
        private byte[] _newMOOVBox;

        // New number of audio chunks
        private int _newTotalAudioChunks;

        // New number of audio samples
        private int _newTotalAudioSamples;

        // New audio STBL size
        private UInt32 _newSTBLAudioSize;

        // New size of mdat box
        private UInt64 _newSizeMDAT;

        // New overall duration
        private UInt32 _newDuration;

        // New audio duration
        private UInt32 _newAudioDuration;

        // New file size
        private UInt64 _newFileSize;

        // New moov size
        private UInt32 _newMOOVBoxSize;

        // New no of chunk offset
        private int _newTotalAudioChunkOffset;

        // offset of audio stream
        private UInt64[] _offsetAudioStream;

        // trimmed audio sample start
        private int trimmedAudioSampleStart;

        // trimmed audio sample stop
        private int trimmedAudioSampleStop;

        // remaining of sample in chunk
        private int remainingSamplechunk;

        // new duration of m4r
        private UInt64 _newDurationM4r;

        // Show first edit hint
        private bool flickHintConsumed = false;

        // Set picture encoded in BA64
        public ICoverImage coverImage;

        // Set app settings to DI
        public IApplicationSettings appSettings;

        // Set app state to DI
        private IApplicationState appState;

        // Set current collection of song elements
        public ISongCollection songCollection;

        private string ringtoneName = string.Empty;

        private string fileFullName = string.Empty;

        private string tempFileFullName = string.Empty;

        private TSupportedAudioFormatType theSelectedAudioFormat = TSupportedAudioFormatType.ESupportedTypeNone;

        private string ringtoneExt = string.Empty;

        // Public interface to ringtone name
        public string RingtoneName
        {
            get { return ringtoneName; }
            private set { ringtoneName = value; }
        }

        // Public interface to save current storage name
        public string FileFullName
        {
            get { return fileFullName; }
            private set { fileFullName = value; }
        }

        // Public interface to get and protected set storage temp name
        public string TempFileFullName
        {
            get { return tempFileFullName; }
            private set { tempFileFullName = value; }
        }

        // Public interface to get and protected set selected audio format
        public TSupportedAudioFormatType TheSelectedAudioFormat
        {
            get { return theSelectedAudioFormat; }
            private set { theSelectedAudioFormat = value; }
        }

        // Public interface to get and protected set ringtone file extension
        public string RingtoneExt
        {
            get { return ringtoneExt; }
            private set { ringtoneExt = value; }
        }

        // Set time duration to show first hint
        public bool FlickHintConsumed
        {
            get
            {
                // The hint is hidden for good once the stored run count reaches 4. OnClosing never
                // raises it past 4.
                if (appSettings.Contains(APP_RUN_TIME_KEY) && (int)appSettings[APP_RUN_TIME_KEY] >= 4) {
                    return true;
                }
                return flickHintConsumed;
            }
            set
            {
                flickHintConsumed = value;
            }
        }

#region Private Methods
        /// <summary>
        /// Calculates the start/end Sample Times corresponding to the WMA packets
        /// </summary>
        /// <param name="SampleTime">SampleTime</param>
        /// <returns>Indexx</returns>
        private int PacketIndexForWMA(int SampleTime)
        {
            int Index;
            // Integer arithmetic truncates. For example, 7 gives 7000 / 371 = 18. The scaled
            // product overflows int only for values beyond about 2,147,483 seconds.
            Index = (SampleTime * 1000) / 371;
            return Index;
        }

        /// <summary>
        /// Confirms if data object is in buffer
        /// </summary>
        /// <param name="buffer">buffer</param>
        /// <returns>If found</returns>
        private Boolean WMADataObjectFound(byte[] buffer)
        {
            // The buffer must hold at least 16 bytes. Only the first 16 are compared.
            for (int i = 0; i < 16; i++)
            {
                if (buffer[i] != _wmaDataObject[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Confirms if file object is in buffer
        /// </summary>
        /// <param name="buffer">buffer</param>
        /// <returns>If found</returns>
        private Boolean WMAFileObjectFound(byte[] buffer)
        {
            for (int i = 0; i < 16; i++)
            {
                if (buffer[i] != _wmaFileObject[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// compares 4 character code
        /// </summary>
        /// <param name="i"> box offset</param>
        /// <param name="fcc">string to compare</param>
        /// <returns>Is match</returns>
        private bool fourccMatch(uint i, string fcc)
        {
            // Bytes are compared numerically with the chars, which works for ASCII box names. The
            // caller must keep i + 3 inside _dataBuffer.
            return (_dataBuffer[i+0] == fcc[0] &&
                _dataBuffer[i+1] == fcc[1] &&
                _dataBuffer[i+2] == fcc[2] &&
                _dataBuffer[i+3] == fcc[3]);
        }

        /// <summary>
        /// locates a mpeg4 box
        /// </summary>
        /// <param name="i"> box offset</param>
        /// <param name="fcc">string to match</param>
        /// <param name="alternate_fcc">A different string to match</param>
        /// <returns></returns>
        private bool locateBox(ref uint i, string fcc, string alternate_fcc = null)
        {
            // The last position tried is Length - 4, so all four compared bytes stay inside the
            // buffer. If nothing matches, i is left past that position.
            while (i < _dataBuffer.Length - 4 + 1)
            {
                if (fourccMatch(i, fcc))
                {
                    return true;
                }

                if (alternate_fcc != null && fourccMatch(i, alternate_fcc))
                {
                    return true;
                }

                i++;
            }

            return false;
        }

        /// <summary>
        /// Checks that a table of entries lies inside the moov box buffer
        /// </summary>
        /// <param name="offset">offset of first entry</param>
        /// <param name="entryCount">number of entries</param>
        /// <param name="entrySize">size of one entry in bytes</param>
        /// <returns>Is inside</returns>
        private bool TableFits(uint offset, int entryCount, int entrySize)
        {
            // Dividing the remaining bytes by the entry size avoids overflowing entryCount ×
            // entrySize. For example, offset 100 in a 1000-byte buffer allows at most 112 entries
            // of 8 bytes.
            return entryCount >= 0 && offset <= _dataBuffer.Length &&
                entryCount <= (_dataBuffer.Length - offset) / entrySize;
        }
  
        /// <summary>
        /// Inserts mp4 box name
        /// </summary>
        /// <param name="buffer">buffer</param>
        /// <param name="a">character</param>
        /// <param name="b">character</param>
        /// <param name="c">character</param>
        /// <param name="d">character</param>
        /// <param name="offset">Byte array offset</param>
        private void InsertBoxTypeBytes(byte[] buffer, char a, char b, char c, char d, ref uint offset)
        {
            buffer[offset++] = (byte)a;
            buffer[offset++] = (byte)b;
            buffer[offset++] = (byte)c;
            buffer[offset++] = (byte)d;
        }
        
        /// <summary>
        /// Inserts big-endian value in buffer
        /// </summary>
        /// <param name="buffer">buffer</param>
        /// <param name="value">value</param>
        /// <param name="offset">Byte array offset</param>
        private void InsertUInt64(byte[] buffer, UInt64 value, ref uint offset)
        {
            buffer[offset++] = (byte)(value >> 56);
            buffer[offset++] = (byte)(value >> 48);
            buffer[offset++] = (byte)(value >> 40);
            buffer[offset++] = (byte)(value >> 32);
            buffer[offset++] = (byte)(value >> 24);
            buffer[offset++] = (byte)(value >> 16);
            buffer[offset++] = (byte)(value >> 8);
            buffer[offset++] = (byte)value;
        }

        /// <summary>
        /// Inserts big-endian value in buffer
        /// </summary>
        /// <param name="buffer">buffer</param>
        /// <param name="value">value</param>
        /// <param name="offset">Byte array offset</param> 
        private void InsertUInt64L(byte[] buffer, UInt64 value, ref UInt64 offset)
        {
            buffer[offset++] = (byte)(value >> 56);
            buffer[offset++] = (byte)(value >> 48);
            buffer[offset++] = (byte)(value >> 40);
            buffer[offset++] = (byte)(value >> 32);
            buffer[offset++] = (byte)(value >> 24);
            buffer[offset++] = (byte)(value >> 16);
            buffer[offset++] = (byte)(value >> 8);
            buffer[offset++] = (byte)value;
        }

        /// <summary>
        /// Inserts big-endian value in buffer
        /// </summary>
        /// <param name="buffer">buffer</param>
        /// <param name="value">value</param>
        /// <param name="offset">Byte array offset</param>   
        private void InsertUInt32(byte[] buffer, UInt32 value, ref uint offset)
        {
            buffer[offset++] = (byte)(value >> 24);
            buffer[offset++] = (byte)(value >> 16);
            buffer[offset++] = (byte)(value >> 8);
            buffer[offset++] = (byte)value;
        }

        /// <summary>
        /// Inserts big-endian value in buffer
        /// </summary>
        /// <param name="buffer">buffer</param>
        /// <param name="value">value</param>
        /// <param name="offset">Byte array offset</param> 
        private void InsertInt32(byte[] buffer, Int32 value, ref uint offset)
        {
            buffer[offset++] = (byte)(value >> 24);
            buffer[offset++] = (byte)(value >> 16);
            buffer[offset++] = (byte)(value >> 8);
            buffer[offset++] = (byte)value;
        }

        /// <summary>
        /// Returns following big-endian value from buffer as 64bit 
        /// </summary>
        /// <param name="data">buffer</param>
        /// <param name="index">index of byte in buffer</param>
        /// <returns>64 bit big-endian value</returns>
        private UInt64 GetUInt64(byte[] data, uint index)
        {
            UInt64 ret = 0;

            // OR-ing with the UInt64 ret widens each byte before the shift, so shifts of 32 and
            // above do not wrap.
            ret = ((ret | data[0 + index]) << 56
                  | (ret | data[1 + index]) << 48
                  | (ret | data[2 + index]) << 40
                  | (ret | data[3 + index]) << 32
                  | (ret | data[4 + index]) << 24
                  | (ret | data[5 + index]) << 16
                  | (ret | data[6 + index]) << 8
                  | (ret | data[7 + index]));

            return ret;
        }

        /// <summary>
        /// Returns following big-endian value from buffer as 32 bit 
        /// </summary>
        /// <param name="data">buffer</param>
        /// <param name="index">index of byte in buffer</param>
        /// <returns>32 bit big-endian value</returns>
        private UInt32 GetUInt32(byte[] data, uint index)
        {
            UInt32 ret = 0;

            ret = ((ret | data[0 + index]) << 24
                  | (ret | data[1 + index]) << 16
                  | (ret | data[2 + index]) << 8
                  | (ret | data[3 + index]));

            return ret;
        }

        /// <summary>
        /// Returns following big-endian value from buffer as 32 bit int
        /// </summary>
        /// <param name="data">buffer</param>
        /// <param name="index">index of byte in buffer</param>
        /// <returns>32 bit big-endian value</returns>
        private Int32 GetInt32(byte[] data, uint index)
        {
            Int32 ret = 0;

            // Bytes are shifted as int, so a first byte of 0x80 or more gives a negative result.
            // Callers treat negative counts and sizes as invalid.
            ret = (data[0 + index] << 24)
                  | (data[1 + index] << 16)
                  | (data[2 + index] << 8)
                  | (data[3 + index]);

            return ret;
        }

        /// <summary>
        /// Returns following big-endian value from buffer as 16 bit int
        /// </summary>
        /// <param name="data">buffer</param>
        /// <param name="index">index of byte in buffer</param>
        /// <returns>32 bit big-endian value</returns>
        private Int32 GetInt16(byte[] data, uint index)
        {
            Int32 ret = 0;

            ret = (data[0 + index] << 16)
                  | (data[1 + index]);

            return ret;
        }

        /// <summary>
        /// Returns ringtone extention depending on type
        /// </summary>
        /// <returns>ringtone extension</returns>
        private string RingtoneExtension()
        {
            string ext = string.Empty;

            switch (TheSelectedAudioFormat)
            {
                case TSupportedAudioFormatType.ESupportedTypeMP3:
                    ext = ".mp3";
                    break;
                case TSupportedAudioFormatType.ESupportedTypeWMA:
                    ext = ".wma";
                    break;
                case TSupportedAudioFormatType.ESupportedTypeAACM4A:
                    ext = ".m4a";
                    break;
                case TSupportedAudioFormatType.ESupportedTypeAACM4R:
                    ext = ".m4r";
                    break;
                case TSupportedAudioFormatType.ESupportedTypeAACaac:
                    ext = ".aac";
                    break;
                default:
                    // An unknown format gives an empty extension. The Set methods throw on it, so
                    // InitializeTargets returns false.
                    TheSelectedAudioFormat = TSupportedAudioFormatType.ESupportedTypeNone;
                    break;
            }

            return ext;
        }

        /// <summary>
        /// Parses AAC/M4A/M4R Header and build Sam[le size table, Chunk Offset Table
        /// duration table ,Samples per chunk table and ftyp, moov and mdat box buffers
        /// </summary>
        /// <returns></returns>
        private bool ParseSampleTables()
        {
            try
            {
                // locateBox carries BoxOffset forward, so mvhd and mdhd are searched only after
                // moov. The table searches restart from mdhd so they find the audio track's
                // tables. The search is a plain byte scan that matches the four-character name
                // anywhere after the start point.
                uint BoxOffset = 0;

                // Parse moov box for audio
                locateBox(ref BoxOffset, "moov");
                // locateBox leaves the offset on the type field, so the box size sits 4 bytes
                // before it.
                _moovBoxSize = GetUInt32(_dataBuffer, BoxOffset - 4); //get moov box size

                // mvhd
                locateBox(ref BoxOffset, "mvhd");
                // mvhd timescale and duration lie 16 and 20 bytes past the type field (type,
                // version/flags, creation and modification times). This is the version 0 layout.
                _timescaleMovie = GetUInt32(_dataBuffer, BoxOffset + 16);
                _orgDuration = GetUInt32(_dataBuffer, BoxOffset + 20);

                // mdhd
                locateBox(ref BoxOffset, "mdhd");
                uint audioMediaHeaderOffset = BoxOffset;
                // The mdhd timescale lies 16 bytes past the type field.
                _timescaleAudio = GetInt32(_dataBuffer, BoxOffset + 16);

                //find audio moov
                BoxOffset = audioMediaHeaderOffset;

                // stts atom
                locateBox(ref BoxOffset, "stts");
                int audioFrameTimestamp = 0;

                
                  // _oldSTBLAudioSize sums the sizes of every table that will be replaced: stts,
                  // stsc, stsz, stco, plus ctts for M4R. BuildNewMOOVBox skips exactly this many
                  // bytes.
                  _oldSTBLAudioSize = GetUInt32(_dataBuffer, BoxOffset - 4);

                  // The entry count follows type and version/flags at +8. Entries start at +12, 8
                  // bytes each.
                  int temp_entryCount = GetInt32(_dataBuffer, BoxOffset + 8);

                  if (!TableFits(BoxOffset + 12, temp_entryCount, 8))
                  {
                      return false;
                  }

                  _audioSampleCount = new int[temp_entryCount];
                  _audioSampleDelta = new int[temp_entryCount];

                  uint sttsoffsetsize = 4;
                  int sampleCount = 0;

                  int i;

                  for (i = 0; i < temp_entryCount; i++)
                  {
                      _audioSampleCount[i] = GetInt32(_dataBuffer, BoxOffset + 8 + sttsoffsetsize);
                      _audioSampleDelta[i] = GetInt32(_dataBuffer, BoxOffset + 12 + sttsoffsetsize);
                      sampleCount += _audioSampleCount[i];
                      sttsoffsetsize += 8;
                  }

                  // Capping the total by a quarter of the buffer length bounds the allocations
                  // below. It also rejects totals that wrapped negative.
                  if (sampleCount < 0 || sampleCount > _dataBuffer.Length / 4)
                  {
                      return false;
                  }

                  _totalAudioSamples = sampleCount;

                    _audioFramesTimestampTable = new int[_totalAudioSamples];

                    sampleCount = 0;

                  for (i = 0; i < temp_entryCount; i++)
                  {
                      for (int j = 0; j < _audioSampleCount[i]; j++)
                      {
                          audioFrameTimestamp = audioFrameTimestamp + _audioSampleDelta[i];
                          // The table holds each sample's end time as a running sum. For example,
                          // with delta 1024 it holds 1024, 2048, 3072 and so on.
                          _audioFramesTimestampTable[sampleCount++] = audioFrameTimestamp; // 1024, 2048, 3072, 4096, 5120, 6144...
                      }
                  }

                // stsc atom
                BoxOffset = audioMediaHeaderOffset;
                locateBox(ref BoxOffset, "stsc");

                _oldSTBLAudioSize += GetUInt32(_dataBuffer, BoxOffset - 4);

                temp_entryCount = GetInt32(_dataBuffer, BoxOffset + 8);

                if (!TableFits(BoxOffset + 12, temp_entryCount, 12))
                {
                    return false;
                }

                sttsoffsetsize = 4;
                _firstChunkAudio = new int[temp_entryCount];
                _samplesPerChunkAudio = new int[temp_entryCount];

                int mappedSamples = 0;

                // Each stsc entry is 12 bytes: first chunk, samples per chunk, description index.
                // The index is skipped by the += 8.
                for (i = 0; i < temp_entryCount; i++)
                {
                    _firstChunkAudio[i] = GetInt32(_dataBuffer, BoxOffset + 8 + sttsoffsetsize);
                    sttsoffsetsize += 4;
                    _samplesPerChunkAudio[i] = GetInt32(_dataBuffer, BoxOffset + 8 + sttsoffsetsize);
                    sttsoffsetsize += 8;
                }

                if (temp_entryCount == 0 || _firstChunkAudio[temp_entryCount - 1] < 0 ||
                    _firstChunkAudio[temp_entryCount - 1] > _dataBuffer.Length / 4)
                {
                    return false;
                }

                _audioSampleToChunk = new int[_firstChunkAudio[temp_entryCount - 1]];

                sttsoffsetsize = 0;

               
                // This expands stsc runs into one count per chunk. For example, entries (1, 10)
                // and (3, 5) give chunks [10, 10, 5]. The last run covers only its first chunk.
                for (int k = 0; k < temp_entryCount; k++)
                {
                    if ((k != temp_entryCount - 1) && (_firstChunkAudio[k + 1] - _firstChunkAudio[k] > 1))
                    {
                        for (int j = 0; j < (_firstChunkAudio[k + 1] - _firstChunkAudio[k]); j++)
                        {
                            _audioSampleToChunk[sttsoffsetsize++] = _samplesPerChunkAudio[k];
                            mappedSamples += _samplesPerChunkAudio[k];
                        }
                    }
                    else
                    {
                        _audioSampleToChunk[sttsoffsetsize++] = _samplesPerChunkAudio[k];
                        mappedSamples += _samplesPerChunkAudio[k];
                    }
                }
               

                // When the expanded chunks hold fewer samples than stts reports, chunks with the
                // last run's count are added. For example, 40 total, 25 mapped and 5 per chunk add
                // 3 chunks.
                if (mappedSamples < _totalAudioSamples)
                {
                    int newEntries = (_totalAudioSamples - mappedSamples) / _samplesPerChunkAudio[temp_entryCount - 1];
                    temp_entryCount = _firstChunkAudio[temp_entryCount - 1] + newEntries;

                    _firstChunkAudio = new int[temp_entryCount];
                    _samplesPerChunkAudio = new int[temp_entryCount];

                    for (i = 0; i < _audioSampleToChunk.Length; i++)
                    {
                        _firstChunkAudio[i] = i + 1;
                        _samplesPerChunkAudio[i] = _audioSampleToChunk[i];
                    }

                    for (; i < temp_entryCount; i++)
                    {
                        _firstChunkAudio[i] = i + 1;
                        _samplesPerChunkAudio[i] = _audioSampleToChunk[_audioSampleToChunk.Length - 1];
                    }

                    _audioSampleToChunk = new int[_firstChunkAudio[temp_entryCount - 1]];

                    for (i = 0; i < temp_entryCount; i++)
                    {
                        _audioSampleToChunk[i] = _samplesPerChunkAudio[i];
                    }
                }

                // stsz atom
                BoxOffset = audioMediaHeaderOffset;
                locateBox(ref BoxOffset, "stsz");
                sttsoffsetsize = 0;
                _oldSTBLAudioSize += GetUInt32(_dataBuffer, BoxOffset - 4);
               
                    _audioSampleSize = new int[_totalAudioSamples];
                    for (i = 0; i < _totalAudioSamples; i++)
                    {
                        // Per-sample sizes start at +16, past the fixed sample size and count
                        // fields. One size is read per stts sample.
                        _audioSampleSize[i] = GetInt32(_dataBuffer, BoxOffset + 16 + sttsoffsetsize);
                        sttsoffsetsize += 4;
                    }

                // stco atom
                BoxOffset = audioMediaHeaderOffset;
                // Either name is accepted. Entries start at +12, as 4-byte offsets in stco and
                // 8-byte offsets in co64.
                locateBox(ref BoxOffset, "stco", "co64");
                sttsoffsetsize = 0;
                uint chunkOffsetSize = fourccMatch(BoxOffset, "co64") ? 8u : 4u;

                _oldSTBLAudioSize += GetUInt32(_dataBuffer, BoxOffset - 4);

                // get offset table entry count
                temp_entryCount = GetInt32(_dataBuffer, BoxOffset + 8);

                if (!TableFits(BoxOffset + 12, temp_entryCount, (int)chunkOffsetSize))
                {
                    return false;
                }

                // create the offset table
                _audioChunkOffset = new UInt64[temp_entryCount];

                // create the offset table
                for (int k = 0; k < temp_entryCount; k++)
                {
                    _audioChunkOffset[k] = chunkOffsetSize == 8 ? GetUInt64(_dataBuffer, BoxOffset + 12 + sttsoffsetsize) : GetUInt32(_dataBuffer, BoxOffset + 12 + sttsoffsetsize);
                    sttsoffsetsize += chunkOffsetSize;
                }

                if (RingtoneExt == ".m4r")
                {
                    sttsoffsetsize = 0;
                    BoxOffset = audioMediaHeaderOffset;
                    locateBox(ref BoxOffset, "ctts");
                    _oldSTBLAudioSize += GetUInt32(_dataBuffer, BoxOffset - 4);

                    int cttsEntryCount = GetInt32(_dataBuffer, BoxOffset + 8);

                    if (!TableFits(BoxOffset + 12, cttsEntryCount, 8))
                    {
                        return false;
                    }
                    _audioSampleCompositionTime = new int[cttsEntryCount];
                    _audioSampleCompositionSample = new int[cttsEntryCount];

                    for (int k = 0; k < cttsEntryCount; k++)
                    {
                        _audioSampleCompositionSample[k] = (int)GetUInt32(_dataBuffer, BoxOffset + 12 + sttsoffsetsize);
                        _audioSampleCompositionTime[k] = (int)GetUInt32(_dataBuffer, BoxOffset + 12 + sttsoffsetsize + 4);
                        sttsoffsetsize += 8;
                    }
                }
              }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// returns audio offset table
        /// </summary>
        /// <param name="trimmedAudioSampleStart">start sample </param>
        /// <param name="trimmedAudioSampleStop">stop sample </param>
        /// <returns>offset table</returns>
        private bool GetAudioOffsetTable(int trimmedAudioSampleStart, int trimmedAudioSampleStop)
        {
            try
            {
                _newTotalAudioChunkOffset = 0;

                //find which chunk is the first_sample for the edit window in 
                int tempAudioSampleNo = 0;
                int i; 

                for (i = 0; i < _audioSampleToChunk.Length; i++)
                {
                    tempAudioSampleNo += _audioSampleToChunk[i];

                    if (tempAudioSampleNo >= trimmedAudioSampleStart)
                    {
                        _whichChunkAudioStart = i;
                        // Sample numbers are 1-based. This finds the first chunk whose cumulative
                        // count reaches the start sample and its position in that chunk. For
                        // example, with 10 samples per chunk and start 25, that is chunk index 2,
                        // position 5.
                        _samplesRemovedInChunkAudioStart = trimmedAudioSampleStart - (tempAudioSampleNo - _audioSampleToChunk[i]);
                        break;
                    }
                }

                // After the decrement this is the number of samples before the start sample that
                // are dropped. In the example, samples 21 to 24 go (4), leaving
                // remainingSamplechunk = 6.
                _samplesRemovedInChunkAudioStart--;
                //find which chunk is the trimmedAudioSampleStop for the edit window out 
                tempAudioSampleNo = 0;

                for (i = 0; i < _audioSampleToChunk.Length; i++)
                {
                    tempAudioSampleNo += _audioSampleToChunk[i];

                    if (tempAudioSampleNo >= trimmedAudioSampleStop)
                    {
                        _whichChunkAudioStop = i;
                        // For example, with 10 per chunk and stop 47, that is chunk index 4, with
                        // 7 samples retained.
                        _samplesRetainedInChunkAudioStop = trimmedAudioSampleStop - (tempAudioSampleNo - _audioSampleToChunk[i]);
                        break;
                    }
                }

                UInt64 newOffsetStart = _audioChunkOffset[_whichChunkAudioStart];

                UInt32 newOffsetStartsz = 0;

                tempAudioSampleNo = 0;
                remainingSamplechunk = 0;

                for (i = 0; i < _whichChunkAudioStart; i++)
                {
                    tempAudioSampleNo += _audioSampleToChunk[i];
                }

                remainingSamplechunk = _audioSampleToChunk[_whichChunkAudioStart] - _samplesRemovedInChunkAudioStart;

                for (i = 0; i < _samplesRemovedInChunkAudioStart; i++)
                {
                    newOffsetStartsz += (UInt32)_audioSampleSize[tempAudioSampleNo + i];
                }

                if (remainingSamplechunk > 0)
                {
                    _newTotalAudioChunkOffset++;
                    _newTotalAudioChunks++;
                }

                if (_samplesRetainedInChunkAudioStop > 0)
                {
                    _newTotalAudioChunkOffset++;
                    _newTotalAudioChunks++;
                }

                 // The chunk count is the partial first chunk, the partial last chunk and the
                 // whole chunks between them. In the example that is 1 + 1 + 1 = 3.
                 _newTotalAudioChunkOffset += _whichChunkAudioStop - _whichChunkAudioStart - 1;

                _newAudioChunkOffset = new UInt64[_newTotalAudioChunkOffset];

                _newTotalAudioChunks = _newTotalAudioChunkOffset;

                _newSamplesPerChunkAudio = new int[_newTotalAudioChunks];
                _newFirstChunkAudio = new int[_newTotalAudioChunks];

                //resample table 
                int newSampleNo = 0;
                int SampleNo = 0;
                int newFirstSampleNo = 0;
                int temp_totalsample = 0;

                int total_newSampleCounts_At_Audio = 0;

                for (int j = 0; j < _audioSampleCount.Length; j++)
                {
                    newSampleNo += _audioSampleCount[j];

                    if (newSampleNo >= trimmedAudioSampleStart && newSampleNo <= trimmedAudioSampleStop)
                    {
                        total_newSampleCounts_At_Audio++;
                    }
                }

                newSampleNo = 0;

                for (int j = 0; j < _audioSampleCount.Length; j++)
                {
                    newSampleNo += _audioSampleCount[j];

                    if (newSampleNo > trimmedAudioSampleStop)
                    {
                        temp_totalsample = trimmedAudioSampleStop - (newSampleNo - _audioSampleCount[j]);
                        break;
                    }
                }

                if (temp_totalsample > 0)
                {
                    total_newSampleCounts_At_Audio++; //last chunk has unique samples
                }

                // The new stts always has a single entry. All kept samples share the delta of the
                // entry holding the start sample.
                total_newSampleCounts_At_Audio = 1;

                _newAudioSampleCount = new int[total_newSampleCounts_At_Audio];
                _newAudioSampleDelta = new int[total_newSampleCounts_At_Audio];

                newSampleNo = 0;

                for (int j = 0; j < _audioSampleCount.Length; j++)
                {
                    newSampleNo += _audioSampleCount[j];

                    if (newSampleNo >= trimmedAudioSampleStart)
                    {
                        SampleNo = j;
                        _newAudioSampleCount[newFirstSampleNo] = (newSampleNo - trimmedAudioSampleStart) + 1;
                        _newAudioSampleDelta[newFirstSampleNo] = _audioSampleDelta[SampleNo];
                        newFirstSampleNo++;
                        break;
                    }
                }

                for (int j = SampleNo + 1; j < SampleNo + total_newSampleCounts_At_Audio; j++)
                {
                    if (temp_totalsample > 0)
                    {
                        if (newFirstSampleNo == total_newSampleCounts_At_Audio - 1)
                        {
                            _newAudioSampleCount[newFirstSampleNo] = temp_totalsample;
                        }
                        else
                        { 
                            _newAudioSampleCount[newFirstSampleNo] = _audioSampleCount[j]; 
                        }
                    }
                    else
                    {
                      
                        _newAudioSampleCount[newFirstSampleNo] = _audioSampleCount[j];
                       

                    }

                    _newAudioSampleDelta[newFirstSampleNo] = _audioSampleDelta[j];
                    newFirstSampleNo++;
                }

                // The single count is the inclusive number of kept samples. For example, 25 to 47
                // gives 23.
                _newAudioSampleCount[0] = (trimmedAudioSampleStop - trimmedAudioSampleStart) + 1;
                // The source offset of the first kept sample is the chunk offset plus the sizes of
                // the dropped samples before it.
                newOffsetStart += newOffsetStartsz;

                UInt64 newOffsetstop = _audioChunkOffset[_whichChunkAudioStop];
                newOffsetStartsz = 0;
                int stopChunkSampleNo = 0;

                for (i = 0; i < _whichChunkAudioStop; i++)
                {
                    stopChunkSampleNo += _audioSampleToChunk[i];
                }

               
                for (i = 0; i < _samplesRetainedInChunkAudioStop-1; i++)
                {
                    newOffsetStartsz += (UInt32)_audioSampleSize[stopChunkSampleNo + i];
                }
               

                newOffsetstop += newOffsetStartsz;

                int keptFirstChunkSize = 0;
                for (i = 0; i < remainingSamplechunk; i++)
                {
                    keptFirstChunkSize += _audioSampleSize[tempAudioSampleNo + _samplesRemovedInChunkAudioStart + i];
                }

                //resample audio chunk
                int p = 0;
                int chunkFirstSample = tempAudioSampleNo + _samplesRemovedInChunkAudioStart;

                int m = 0;
                int x = 0;
                int start = 1;
                int q = 0;

                // For every kept sample, _newAudioSampleSize and _offsetAudioStream get the size
                // and source byte offset in output order. The save methods read the audio from
                // these.
                for (i = 0; i < remainingSamplechunk; i++)
                {
                    _newAudioSampleSize[m++] = _audioSampleSize[chunkFirstSample + i];
                    _offsetAudioStream[p++] = newOffsetStart;
                    newOffsetStart += (UInt32)_audioSampleSize[chunkFirstSample + i]; //old chunks
                }

                _newFirstChunkAudio[q++] = start++;
                _newSamplesPerChunkAudio[x++] = remainingSamplechunk;
                chunkFirstSample = tempAudioSampleNo + _samplesRemovedInChunkAudioStart + remainingSamplechunk;

                for (int k = 0; k < (_whichChunkAudioStop - _whichChunkAudioStart - 1); k++)
                {
                    // Whole middle chunks restart at their own source offset, because chunks need
                    // not be adjacent in the source.
                    newOffsetStart = _audioChunkOffset[_whichChunkAudioStart + 1 + k];
                    _newFirstChunkAudio[q++] = start++;
                    _newSamplesPerChunkAudio[x++] = _audioSampleToChunk[_whichChunkAudioStart + 1 + k];

                    for (i = 0; i < _audioSampleToChunk[_whichChunkAudioStart + 1 + k]; i++)
                    {
                        _newAudioSampleSize[m++] = _audioSampleSize[chunkFirstSample + i];
                        _offsetAudioStream[p++] = newOffsetStart;
                        newOffsetStart += (UInt32)_audioSampleSize[chunkFirstSample + i]; //old chunks
                    }

                    chunkFirstSample += i;
                }

                if (q < _newFirstChunkAudio.Length) //for last chunk
                {
                    _newFirstChunkAudio[q++] = start++;
                }

                newOffsetStart = _audioChunkOffset[_whichChunkAudioStop];

                for (i = 0; i < _samplesRetainedInChunkAudioStop; i++)
                {
                    _newAudioSampleSize[m++] = _audioSampleSize[chunkFirstSample + i];
                    _offsetAudioStream[p++] = newOffsetStart;
                    newOffsetStart += (UInt32)_audioSampleSize[chunkFirstSample + i];
                }

                if (x < _newSamplesPerChunkAudio.Length) //for last chunk
                {
                    _newSamplesPerChunkAudio[x++] = _samplesRetainedInChunkAudioStop;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Build new table
        /// </summary>
        /// <returns>Success status</returns>
        private bool BuildNewAudioOffsetTable()
        {
            try
            {
                _newSTSCAudioEntries = 1;

                _indexforSTSCEntries = new int[_newSamplesPerChunkAudio.Length];

                int k = 0;
                _indexforSTSCEntries[k] = 0;
                k++;

                for (int j = 1; j < _newSamplesPerChunkAudio.Length; j++)
                {
                    // A new stsc entry starts only where samples-per-chunk changes. For example,
                    // [6, 10, 10, 7] gives entries at chunks 0, 1 and 3.
                    if (_newSamplesPerChunkAudio[j] != _newSamplesPerChunkAudio[j - 1])
                    {
                        _newSTSCAudioEntries++;
                        _indexforSTSCEntries[k] = j;
                        k++;
                    }
                }

                //get size to compute expected moov box size           
                if (RingtoneExt == ".m4r")
                {
                    // Each stts entry takes 8 bytes (count, delta) after a 16-byte header. M4R
                    // doubles the space so the extra (1, 384) entry fits.
                    _newSTTSAudio = new byte[(_newAudioSampleCount.Length * 4 * 2) + (_newAudioSampleDelta.Length * 4 * 2) + 16];
                }
                else
                {
                    _newSTTSAudio = new byte[(_newAudioSampleCount.Length * 4) + (_newAudioSampleDelta.Length * 4) + 16];
                }

                _newSTBLAudioSize += (UInt32)_newSTTSAudio.Length;

                // Sizes of the new tables: stsc is 16 + 12 per entry, stsz is 20 + 4 per sample,
                // stco is 16 + 4 per chunk. The M4R ctts is 16 + two 8-byte entries.
                _newSTSCAudio = new byte[16 + (_newSTSCAudioEntries * 12)];
                _newSTBLAudioSize += (UInt32)_newSTSCAudio.Length;

                _newSTSZAudio = new byte[(_newAudioSampleSize.Length * 4) + 20];
                _newSTBLAudioSize += (UInt32)_newSTSZAudio.Length;

                _newSTCOAudio = new byte[(_newAudioChunkOffset.Length * 4) + 16];

                if (RingtoneExt == ".m4r")
                {
                    _newCTTSAudio = new byte[32];
                    _newSTBLAudioSize += (UInt32)_newCTTSAudio.Length;

                    // Only the first two ctts entries are written. The second covers the cut's
                    // sample span with zero offset, so the source ctts must have at least two
                    // entries.
                    _audioSampleCompositionSample[1] = trimmedAudioSampleStop - trimmedAudioSampleStart;
                    _audioSampleCompositionTime[1] = 0;
                }

                _newSTBLAudioSize += (UInt32)_newSTCOAudio.Length;

                // calculate new moov box size
                _newMOOVBoxSize = _moovBoxSize - _oldSTBLAudioSize + _newSTBLAudioSize;

                // make new audio chunk offset table
                if (RingtoneExt == ".m4r")
                {
                    // In M4R the output layout is ftyp, mdat, moov. The first sample sits just
                    // past the 8-byte mdat header.
                    _newAudioChunkOffset[0] = _sizeFTYP + 8; // first audio stream offset
                }
                else
                {
                    // In M4A the output layout is ftyp, moov, free, optional second free, mdat.
                    // For example, ftyp 32, moov 5000 and free 8 give 32 + 5000 + 8 + 8 = 5048.
                    _newAudioChunkOffset[0] = (UInt64)(_sizeFTYP) + (UInt64)(_newMOOVBoxSize) + (UInt64)(_sizeFree) + 8;

                    if (_isFreeBuffer2)
                    {
                        _newAudioChunkOffset[0] += (UInt64)(_sizeFree2);
                    }
                }

                int keptFirstChunkSize = 0;

                int i;
                // Sample numbers are 1-based, hence the -1. The sum is the byte length of the
                // samples kept from the first chunk.
                for (i = trimmedAudioSampleStart - 1; i < trimmedAudioSampleStart + remainingSamplechunk - 1; i++)
                {
                    keptFirstChunkSize += _audioSampleSize[i];
                }

                // Writing index 1 assumes the cut spans at least two chunks. With one chunk the
                // write throws and the method returns false.
                _newAudioChunkOffset[1] = (UInt64)keptFirstChunkSize + _newAudioChunkOffset[0];

                int start = 2;

                for (int j = _whichChunkAudioStart + 2; j <= _whichChunkAudioStop; j++)
                {
                    // Later chunks keep the byte gaps they had in the source, because the source
                    // chunks are copied back to back.
                    _newAudioChunkOffset[start] = _newAudioChunkOffset[start - 1] + (_audioChunkOffset[j] - _audioChunkOffset[j - 1]);
                    start++;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds new MOOV box
        /// </summary>
        /// <returns>Success status</returns>
        private bool BuildNewMOOVBox()
        {
            try
            {
                uint SampleBoxOffset = 0;

                // generate new _newSTTSAudio,_newSTSCAudio,_newSTSZAudio and _newSTCOAudio
                if (!BuildNewAudioSampleTable())
                {
                    return false;
                }

                // calculate new moov box size
                _newMOOVBoxSize = _moovBoxSize - _oldSTBLAudioSize + _newSTBLAudioSize;

                // make new MOOV box
                _newMOOVBox = new byte[_newMOOVBoxSize];

                // put new movie box length
                InsertUInt32(_newMOOVBox, _newMOOVBoxSize, ref SampleBoxOffset);

                uint tempOffset = SampleBoxOffset;
                uint count = 0;
                uint destOffset = 0;

                //     locate the MOOV atom
                count = tempOffset;
                destOffset = tempOffset;

                uint durationOffset = 0;

                // This walks the old moov byte by byte and copies each byte to the new box. At
                // each position it checks for box names whose header fields must change.
                while (count < _moovBoxSize - tempOffset)
                {
                    if (fourccMatch(count, "mvhd"))
                    {
                        // mvhd duration lies 20 bytes past the type field (type, version/flags,
                        // creation and modification times, timescale). It is patched in
                        // _dataBuffer ahead of count, so the byte copy below carries the new value
                        // over.
                        durationOffset = count + 20;

                        if (RingtoneExt == ".m4r")
                        {
                            // _newDuration is rescaled from the audio to the movie timescale,
                            // multiplying first so no fraction of a second is lost. For example,
                            // 479,232 × 90000 / 48000 = 898,560.
                            _newDurationM4r = (UInt64)_newDuration * _timescaleMovie / (UInt64)_timescaleAudio;
                            InsertUInt32(_dataBuffer, (UInt32)_newDurationM4r, ref durationOffset);
                        }
                        else
                        {
                            InsertUInt32(_dataBuffer, (UInt32)((UInt64)_newDuration * _timescaleMovie / (UInt64)_timescaleAudio), ref durationOffset);
                        }
                    }

                    if (fourccMatch(count, "trak"))
                    {
                        uint tempTrakSize = GetUInt32(_dataBuffer, count - 4);
                        // The old box size has already been copied to the 4 bytes before
                        // destOffset. It is overwritten in place with the size adjusted by the
                        // change in sample table bytes.
                        SampleBoxOffset = destOffset - 4;
                        InsertUInt32(_newMOOVBox, tempTrakSize - _oldSTBLAudioSize + _newSTBLAudioSize, ref SampleBoxOffset);
                        destOffset = SampleBoxOffset;
                    }

                    if (fourccMatch(count, "tkhd"))
                    {
                        // tkhd duration lies 24 bytes past the type field, after the track id and
                        // a reserved word.
                        durationOffset = count + 24;

                        if (RingtoneExt == ".m4r")
                        {
                            _newDurationM4r = (UInt64)_newDuration * _timescaleMovie / (UInt64)_timescaleAudio;
                            InsertUInt32(_dataBuffer, (UInt32)_newDurationM4r, ref durationOffset);
                        }
                        else
                        {
                            InsertUInt32(_dataBuffer, (UInt32)((UInt64)_newDuration * _timescaleMovie / (UInt64)_timescaleAudio), ref durationOffset);
                        }
                    }

                    if (fourccMatch(count, "mdia"))
                    {
                        uint tempMediaSize = GetUInt32(_dataBuffer, count - 4);
                        SampleBoxOffset = destOffset - 4;
                        InsertUInt32(_newMOOVBox, tempMediaSize - _oldSTBLAudioSize + _newSTBLAudioSize, ref SampleBoxOffset);
                        destOffset = SampleBoxOffset;
                    }

                    if (fourccMatch(count, "mdhd"))
                    {
                        durationOffset = count + 20;
                        // The media header duration is written in the media timescale, as summed
                        // in BuildNewAudioSampleTable.
                        InsertUInt32(_dataBuffer, _newAudioDuration, ref durationOffset);
                    }

                    if (fourccMatch(count, "minf"))
                    {
                        uint tempMediaInfoSize = GetUInt32(_dataBuffer, count - 4);
                        SampleBoxOffset = destOffset - 4;
                        InsertUInt32(_newMOOVBox, tempMediaInfoSize - _oldSTBLAudioSize + _newSTBLAudioSize, ref SampleBoxOffset);
                        destOffset = SampleBoxOffset;
                    }

                    if (fourccMatch(count, "stbl"))
                    {
                        uint tempSampleInfoSize = GetUInt32(_dataBuffer, count - 4);
                        SampleBoxOffset = destOffset - 4;
                        InsertUInt32(_newMOOVBox, tempSampleInfoSize - _oldSTBLAudioSize + _newSTBLAudioSize, ref SampleBoxOffset);
                        destOffset = SampleBoxOffset;
                    }

                    if (fourccMatch(count, "stts"))
                    {
                        // The stts size was already copied, so the position backs up 4 bytes. All
                        // new tables are then written where the old stts started.
                        destOffset = destOffset - 4;

                        for (int k = 0; k < _newSTTSAudio.Length; k++)
                        {
                            _newMOOVBox[destOffset] = _newSTTSAudio[k];
                            destOffset++;
                        }

                        // M4R output puts stsz before stsc. M4A keeps stsc before stsz.
                        if (RingtoneExt == ".m4r")
                        {
                            for (int k = 0; k < _newSTSZAudio.Length; k++)
                            {
                                _newMOOVBox[destOffset] = _newSTSZAudio[k];
                                destOffset++;
                            }

                            for (int k = 0; k < _newSTSCAudio.Length; k++)
                            {
                                _newMOOVBox[destOffset] = _newSTSCAudio[k];
                                destOffset++;
                            }
                        }
                        else
                        {
                            for (int k = 0; k < _newSTSCAudio.Length; k++)
                            {
                                _newMOOVBox[destOffset] = _newSTSCAudio[k];
                                destOffset++;
                            }

                            for (int k = 0; k < _newSTSZAudio.Length; k++)
                            {
                                _newMOOVBox[destOffset] = _newSTSZAudio[k];
                                destOffset++;
                            }
                        }

                        for (int k = 0; k < _newSTCOAudio.Length; k++)
                        {
                            _newMOOVBox[destOffset] = _newSTCOAudio[k];
                            destOffset++;
                        }

                        if (RingtoneExt == ".m4r")
                        {
                            for ( int k = 0; k < _newCTTSAudio.Length; k++)
                            {
                                _newMOOVBox[destOffset] = _newCTTSAudio[k];
                                destOffset++;
                            }
                        }

                        // This skips the rest of the old tables in one jump. It assumes the old
                        // stts, stsc, stsz, stco (and ctts) are contiguous starting at stts,
                        // because their combined size is _oldSTBLAudioSize.
                        count += _oldSTBLAudioSize - 4;
                    }

                    _newMOOVBox[destOffset] = _dataBuffer[count];
                    count++;
                    destOffset++;
                }

                // The loop ends 4 bytes short of the old size so fourccMatch never reads past the
                // buffer. The last 4 bytes are copied here.
                for (int k = 0; k < 4; k++)
                {
                    _newMOOVBox[destOffset] = _dataBuffer[count];
                    destOffset++;
                    count++;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Puts ftype box details in buffer
        /// </summary>
        /// <param name="buffer">byte buffer</param>
        /// <param name="offset">array offset</param>
        /// <returns>Success status</returns>
        private bool FTYPBoxBuild(byte[] buffer, ref uint offset)
        {
            try
            {
                // Copies exactly _sizeFTYP bytes, so _initDataBuffer must hold at least that many.
                // The offset ends just past ftyp.
                for (int k = 0; k < _sizeFTYP; k++)
                {
                    buffer[k] = _initDataBuffer[k];
                    offset++;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds new ftyp header and mdat box
        /// </summary>
        /// <returns>Success status</returns>
        private bool BuildNewFTYPMDATBox()
        {
            try
            {
                uint InitBoxOffset = 0;
                int i = 0;

                // Sample numbers are 1-based. The mdat size is the sum of the kept sample sizes
                // plus its 8-byte header.
                for (i = trimmedAudioSampleStart - 1; i < trimmedAudioSampleStop; i++)
                {
                    _newSizeMDAT += (UInt64)_audioSampleSize[i];
                }

                _newSizeMDAT += 8;
                i = (int)_sizeFTYP;

                if (RingtoneExt == ".m4r")
                {
                    // The M4R buffer holds ftyp followed by the 8-byte mdat header, so the audio
                    // written after it starts where the first chunk offset points.
                    _newInitDataBuffer = new byte[i + 8];
                }
                else
                {
                    _newInitDataBuffer = new byte[i];
                }

                // build ftyp box buffer
                if (!FTYPBoxBuild(_newInitDataBuffer, ref InitBoxOffset))
                {
                    return false;
                }

                if (RingtoneExt == ".m4r")
                {
                    InsertUInt32(_newInitDataBuffer, (UInt32)_newSizeMDAT,ref InitBoxOffset);
                    InsertBoxTypeBytes(_newInitDataBuffer, 'm', 'd', 'a', 't',ref InitBoxOffset);

                    return true;
                }

                InitBoxOffset = 0;

                _newMDATBuffer = new byte[_newSizeMDAT];

                InsertUInt32(_newMDATBuffer, (UInt32)_newSizeMDAT, ref InitBoxOffset);
                InsertBoxTypeBytes(_newMDATBuffer, 'm', 'd', 'a', 't', ref InitBoxOffset);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds new audio tables and returns buffer
        /// </summary>
        /// <returns>New audio table buffer</returns>
        private bool BuildNewAudioSampleTable()
        {
            try
            {
                // stts for new Audio
                uint stts_Offset = 0;

                // Every new box starts with its own size and four-character type. Offset 12 skips
                // the version/flags word, which stays zero.
                InsertInt32(_newSTTSAudio, _newSTTSAudio.Length, ref stts_Offset);
                InsertBoxTypeBytes(_newSTTSAudio, 's', 't', 't', 's', ref stts_Offset);

                stts_Offset = 12;

                if (RingtoneExt == ".m4r")
                {
                    InsertInt32(_newSTTSAudio, 2, ref stts_Offset);
                }
                else
                {
                    InsertInt32(_newSTTSAudio, _newAudioSampleCount.Length, ref stts_Offset);
                }

                for (int i = 0; i < _newAudioSampleCount.Length; i++)
                {
                    if (RingtoneExt == ".m4r")
                    {
                        // M4R stores count - 1 here and then appends a one-sample entry with delta
                        // 384, so the total sample count is unchanged.
                        InsertInt32(_newSTTSAudio, _newAudioSampleCount[i] - 1, ref stts_Offset);
                    }
                    else
                    {
                        InsertInt32(_newSTTSAudio, _newAudioSampleCount[i], ref stts_Offset);
                    }

                    InsertInt32(_newSTTSAudio, _newAudioSampleDelta[i], ref stts_Offset);
                    // _newAudioDuration is a running sum, which is why EditM4A_M4R zeroes it
                    // before each edit.
                    _newAudioDuration += (uint)(_newAudioSampleCount[i] * _newAudioSampleDelta[i]);
                }

                if (RingtoneExt == ".m4r")
                {
                    InsertInt32(_newSTTSAudio, 1, ref stts_Offset);
                    InsertInt32(_newSTTSAudio, 384, ref stts_Offset);
                }

                _newDuration = _newAudioDuration;

              //   stsc for new Audio
                stts_Offset = 0;
                InsertInt32(_newSTSCAudio, _newSTSCAudio.Length, ref stts_Offset);
                InsertBoxTypeBytes(_newSTSCAudio, 's', 't', 's', 'c', ref stts_Offset);

                stts_Offset = 12;
                InsertInt32(_newSTSCAudio, _newSTSCAudioEntries, ref stts_Offset);


                for (int i = 0; i < _newSTSCAudioEntries; i++)
                {
                    InsertInt32(_newSTSCAudio, _newFirstChunkAudio[_indexforSTSCEntries[i]], ref stts_Offset);
                    InsertInt32(_newSTSCAudio, _newSamplesPerChunkAudio[_indexforSTSCEntries[i]], ref stts_Offset);
                    InsertInt32(_newSTSCAudio, 1, ref stts_Offset);
                }
               
              //   stsz for new Audio
                stts_Offset = 0;
                InsertInt32(_newSTSZAudio, _newSTSZAudio.Length, ref stts_Offset);
                InsertBoxTypeBytes(_newSTSZAudio, 's', 't', 's', 'z', ref stts_Offset);

                // The sample size field at 12 stays zero, which marks a per-sample size table.
                stts_Offset = 16;
                InsertInt32(_newSTSZAudio, _newAudioSampleSize.Length, ref stts_Offset);

                for (int i = 0; i < _newAudioSampleSize.Length; i++)
                {
                    InsertInt32(_newSTSZAudio, _newAudioSampleSize[i], ref stts_Offset);
                }
               
              //   stco for new Audio
                stts_Offset = 0;
                InsertInt32(_newSTCOAudio, _newSTCOAudio.Length, ref stts_Offset);
                InsertBoxTypeBytes(_newSTCOAudio, 's', 't', 'c', 'o', ref stts_Offset);

                stts_Offset = 12;
                InsertInt32(_newSTCOAudio, _newAudioChunkOffset.Length, ref stts_Offset);

                for (int i = 0; i < _newAudioChunkOffset.Length; i++)
                {
                    // Chunk offsets are written as 32-bit, so output offsets must stay below 4
                    // GiB.
                    InsertUInt32(_newSTCOAudio, (UInt32)_newAudioChunkOffset[i], ref stts_Offset);
                }

                stts_Offset = 0;

                if (RingtoneExt == ".m4r")
                {
                    //   ctts for new Audio
                    InsertInt32(_newCTTSAudio, _newCTTSAudio.Length, ref stts_Offset);
                    InsertBoxTypeBytes(_newCTTSAudio, 'c', 't', 't', 's', ref stts_Offset);

                    stts_Offset = 12;
                    InsertInt32(_newCTTSAudio, 2, ref stts_Offset);

                    for (int i = 0; i < 2; i++)
                    {
                        InsertInt32(_newCTTSAudio, _audioSampleCompositionSample[i], ref stts_Offset);
                        InsertInt32(_newCTTSAudio, _audioSampleCompositionTime[i], ref stts_Offset);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Edits <code>M4a</code> <code>input</code> file to file
        /// in a range <code>start</code>-<code>end</code>
        /// </summary>
        /// <param name="start">start</param>
        /// <param name="end">end</param>
        /// <param name="inputFilename">input filename</param>
        /// <returns>Success status</returns>
        private bool EditM4A_M4R(int start, int end, ref string inputFilename)
        {
            // Initialize new file values
            _newTotalAudioChunks = 0;
            _newTotalAudioSamples = 0;
            _newSTBLAudioSize = 0;
            _newSizeMDAT = 0;
            _newDuration = 0;
            _newAudioDuration = 0;
            _newFileSize = 0;
            _newMOOVBoxSize = 0;
            _newTotalAudioChunkOffset = 0;

            if (end <= start)
            {
                return false;
            }

            trimmedAudioSampleStart = 0;
            trimmedAudioSampleStop = 0;

            double startSampleMs = 0;
            double stopSampleMs = 0;

            // The start is the first sample whose end time reaches start × 1000 ms, moved back by
            // one sample and held at 1 or more. For example, with timescale 44100 and delta 1024
            // (about 23.2 ms) and start 10 s, sample 430 is chosen.
            while (startSampleMs < start * 1000)
            {
                startSampleMs = ((1000.0 * _audioFramesTimestampTable[trimmedAudioSampleStart]) / _timescaleAudio);
                trimmedAudioSampleStart++;
            }

            if (trimmedAudioSampleStart > 1)
            {
                trimmedAudioSampleStart--;
            }
            else
            {
                trimmedAudioSampleStart = 1;
            }

            while (stopSampleMs < end * 1000)
            {
                // The stop scan also ends at the last sample or at a zero entry, so an end past
                // the track is clamped.
                if (trimmedAudioSampleStop >= _totalAudioSamples || _audioFramesTimestampTable[trimmedAudioSampleStop] == 0)
                {
                    break;
                }

                stopSampleMs = ((1000.0 * _audioFramesTimestampTable[trimmedAudioSampleStop]) / _timescaleAudio);
                trimmedAudioSampleStop++;
            }

            // back to previous sample
            trimmedAudioSampleStop--;

            _newTotalAudioSamples = trimmedAudioSampleStop - trimmedAudioSampleStart + 1;
            _newAudioSampleSize = new int[_newTotalAudioSamples];
            _offsetAudioStream = new UInt64[_newTotalAudioSamples];

            // get new video chunk offset table
            if (!GetAudioOffsetTable(trimmedAudioSampleStart, trimmedAudioSampleStop))
            {
                return false;
            }

            // build new vide/audio chunk offset table
            if (!BuildNewAudioOffsetTable())
            {
                return false;
            }

            //  build new moov box
            if (!BuildNewMOOVBox())
            {
                return false;
            }

            if (!BuildNewFTYPMDATBox())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves M4R date
        /// </summary>
        /// <param name="inputFilename">input filename</param>
        /// <param name="outputFilename">output filename</param>
        /// <returns>Success status</returns>
        private bool SaveM4R(string inputFilename, string outputFilename)
        {
            // seek to begin
            FileStreamM4r.Seek(0, SeekOrigin.Begin);
            _newFileSize = _sizeFTYP + _newSizeMDAT + _newMOOVBoxSize;

            byte[] MDATBuffer;

            using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // create output stream
                using (IsolatedStorageFileStream outputStream = new IsolatedStorageFileStream(outputFilename, FileMode.Create, appStorage))
                {
                    // write inital data buffer to output stream
                    outputStream.Write(_newInitDataBuffer, 0, _newInitDataBuffer.Length);

                    //write moov box
                    outputStream.Seek(_sizeFTYP + (long)_newSizeMDAT, SeekOrigin.Begin);
                    outputStream.Write(_newMOOVBox, 0, _newMOOVBox.Length);

                    outputStream.Seek(_newInitDataBuffer.Length, SeekOrigin.Begin);

                    // create input binary reader
                    using (BinaryReader br = new BinaryReader(FileStreamM4r))
                    {
                        // copy audio stream
                        int sampleIndex = 0;

                        for (int j = 0; j < _newAudioChunkOffset.Length; j++)
                        {
                            Int64 chunkSize = 0;

                            // The body runs once per chunk. It seeks to the source offset of the
                            // chunk's first kept sample and reads the chunk's total size in one
                            // go, so the samples of a chunk must be contiguous in the source.
                            for (br.BaseStream.Seek((long)_offsetAudioStream[sampleIndex], SeekOrigin.Begin); br.BaseStream.Position < (long)_offsetAudioStream[sampleIndex] + 1; )
                            {
                                for (int h = 0; h < _newSamplesPerChunkAudio[j]; h++)
                                {
                                    chunkSize += _newAudioSampleSize[sampleIndex];
                                    sampleIndex++;
                                }
                                
                                break;
                            }

                            MDATBuffer = br.ReadBytes((int)chunkSize);
                            // write input buffer to output stream                           
                            outputStream.Write(MDATBuffer, 0, MDATBuffer.Length);
                        }

                        br.Close();
                    }

                    FileStreamM4r.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// Saves M4A date
        /// </summary>
        /// <param name="inputFilename">input filename</param>
        /// <param name="outputFilename">output filename</param>
        /// <returns>Success status</returns>
        private bool SaveM4A(string inputFilename, string outputFilename)
        {
            byte[] MDATBuffer;

            // seek to begin
            FileStreamM4A.Seek(0, SeekOrigin.Begin);
            _newFileSize = _sizeFTYP + _newSizeMDAT + _newMOOVBoxSize + ((UInt32)_sizeFree);

            using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // create output stream
                using (IsolatedStorageFileStream outputStream = new IsolatedStorageFileStream(outputFilename, FileMode.Create, appStorage))
                {
                    // write inital data buffer to output stream
                    outputStream.Write(_newInitDataBuffer, 0, _newInitDataBuffer.Length);

                    //write moov box
                    outputStream.Seek(_sizeFTYP, SeekOrigin.Begin);
                    outputStream.Write(_newMOOVBox, 0, _newMOOVBox.Length);

                    // write free buffer
                    outputStream.Seek(_sizeFTYP + (long)_newMOOVBoxSize, SeekOrigin.Begin);
                    outputStream.Write(_FreeBuffer, 0, _FreeBuffer.Length);

                    // write free buffer2
                    if (_isFreeBuffer2)
                    {
                        outputStream.Write(_FreeBuffer2, 0, _FreeBuffer2.Length);
                        outputStream.Seek(_sizeFTYP + (long)_newMOOVBoxSize + _sizeFree + _sizeFree2, SeekOrigin.Begin);
                    }
                    else
                    {
                        outputStream.Seek(_sizeFTYP + (long)_newMOOVBoxSize + _sizeFree, SeekOrigin.Begin);
                    }

                    // write mdat header
                    outputStream.Write(_newMDATBuffer, 0, 8);

                    // create input binary reader
                    using (BinaryReader br = new BinaryReader(FileStreamM4A))
                    {
                        // copy audio stream
                        int sampleIndex = 0;

                        for (int j = 0; j < _newAudioChunkOffset.Length; j++)
                        {
                            Int64 chunkSize = 0;

                            for (br.BaseStream.Seek((long)_offsetAudioStream[sampleIndex], SeekOrigin.Begin); br.BaseStream.Position < (long)_offsetAudioStream[sampleIndex] + 1; )
                            {
                                for (int h = 0; h < _newSamplesPerChunkAudio[j]; h++)
                                {
                                    chunkSize += _newAudioSampleSize[sampleIndex];
                                    sampleIndex++;
                                }                                   
                                break;
                            }

                            MDATBuffer = br.ReadBytes((int)chunkSize);
                            // write input buffer to output stream                           
                            outputStream.Write(MDATBuffer, 0, MDATBuffer.Length);
                        }

                        br.Close();
                    }
                }
            }

            FileStreamM4A.Close();

            return true;
        }
#endregion
     
        /// <summary>
        /// Initializes new instance of RingToneEditViewModel
        /// </summary>
        /// <param name="art">Object with cover image</param>
        /// <param name="songs">songs collection</param>
        /// <param name="app">Application settings</param>
        /// <param name="state">Application state</param>
        public RingToneEditViewModel(ICoverImage art, ISongCollection songs, IApplicationSettings app, IApplicationState state)
        {
            if(art == null)
            {
                throw new ArgumentNullException();
            }
            coverImage = art;

            if (songs == null)
            {
                throw new ArgumentNullException();
            }
            songCollection = songs;

            if (app == null)
            {
                throw new ArgumentNullException();
            }
            appSettings = app;

            if (state == null)
            {
                throw new ArgumentNullException();
            }
            appState = state;

            // The handler counts app runs for the hint. It unsubscribes itself in OnClosing.
            appState.Closing += OnClosing;
        }

        /// <summary>
        /// Initializes target file names
        /// </summary>
        /// <returns></returns>
        public bool InitializeTargets()
        {
            // The format must be set first, because the extension and every target name derive
            // from it.
            TheSelectedAudioFormat = SelectedAudioFormat(songCollection.SelectedSongPath);
            RingtoneExt = RingtoneExtension();

            try
            {
                SetFileName();
                SetTempName();
                SetRingtoneName();
            }
            catch (Exception ex)
            {
                RingtoneMakerLogger.Log("Exception: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get select song format type
        /// </summary>
        /// <param name="path">Song path</param>
        /// <returns>TSupportedAudioFormatType</returns>
        private TSupportedAudioFormatType SelectedAudioFormat(string path)
        {
            // A null path yields Error rather than None.
            if(path == null)
            {
                return TSupportedAudioFormatType.ESupportedTypeError;
            }

            TSupportedAudioFormatType type = TSupportedAudioFormatType.ESupportedTypeNone;

            // extracting name format for MediaItem case
            string extension = System.IO.Path.GetExtension(path);

            // get audio stream format
            try
            {
                AudioDictionary.TryGetValue(extension, out type);
            }
            catch (Exception ex)
            {
                RingtoneMakerLogger.Log("Launcher MatchDialCode exception: " + ex.Message);
                type = TSupportedAudioFormatType.ESupportedTypeError;
            }

            return type;
        }

        /// <summary>
        /// Defines temp file name
        /// </summary>
        private void SetFileName()
        {
            if (string.IsNullOrEmpty(RingtoneExt))
            {
                throw new Exception("FileName got empty extension");
            }
                     
            // Initalize FileFullName property if needed
            if (!string.IsNullOrEmpty(FileFullName))
            {
                FileFullName = string.Empty;
            }

            FileFullName = FILENAME + RingtoneExt;
        }
        
        /// <summary>
        /// Defines temp file name
        /// </summary>
        private void SetTempName()
        {
            if (string.IsNullOrEmpty(RingtoneExt))
            {
                throw new Exception("TempName got empty extension");
            }

            // Initalize TempFileFullName property if needed
            if (!string.IsNullOrEmpty(TempFileFullName))
            {
                TempFileFullName = string.Empty;
            }
   
            TempFileFullName = TEMPFILENAME + RingtoneExt;
        }

        /// <summary>
        /// Defines ringtone name
        /// </summary>
        private void SetRingtoneName()
        {
            char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();

            // Verify extention 
            if (string.IsNullOrEmpty(RingtoneExt))
            {
                throw new Exception("RingtoneName got empty extension");
            }

            // Initalize fileFullName property if needed
            if (!string.IsNullOrEmpty(RingtoneName))
            {
                RingtoneName = string.Empty;
            }

            // A song name with any invalid file name character falls back to "ringtone".
            // CleanUserStore also deletes that fallback name.
            if (songCollection.SelectedSong.Name.IndexOfAny(invalidChars) != -1)
            {
                RingtoneName = "ringtone";
            }
            else
            {
                RingtoneName = songCollection.SelectedSong.Name;
            }

            //  fix file extension
            if (RingtoneExt == ".m4a" || RingtoneExt == ".aac")
            {
                RingtoneName = RingtoneName + ".m4r";
            }
            else
            {
                RingtoneName = RingtoneName + RingtoneExt;
            }
        }

        /// <summary>
        /// Applicaption closing event handler
        /// </summary>
        private void OnClosing()
        {
            // The first close stores 1 and returns while still subscribed. Later closes add one up
            // to 4, then unsubscribe. The fourth close stores 4, so the hint is gone from the
            // fifth launch.
            if(!appSettings.Contains(APP_RUN_TIME_KEY))
            {
                appSettings.Add(APP_RUN_TIME_KEY, 1);
                return;
            }
            else
            {
                int val = (int)appSettings[APP_RUN_TIME_KEY];
                RingtoneMakerLogger.Log("app runt for " + val + " times");
                if(val < 4)
                {
                    appSettings[APP_RUN_TIME_KEY] = val + 1;
                }
            }

            appState.Closing -= OnClosing;
        }

        /// <summary>
        /// Cleans app storage
        /// </summary>
        public void CleanUserStore()
        {
            try
            {
                // The media element reads the song copy while it plays, so its stream is closed
                // here, before the copy is deleted.
                if (_mediaStream != null)
                {
                    _mediaStream.Close();
                    _mediaStream = null;
                }

                using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (appStorage.FileExists(FileFullName))
                    {
                        appStorage.DeleteFile(FileFullName);
                    }

                    if (appStorage.FileExists(TempFileFullName))
                    {
                        appStorage.DeleteFile(TempFileFullName);
                    }

                    if (appStorage.FileExists("ringtone" + RingtoneExt))
                    {
                        appStorage.DeleteFile("ringtone" + RingtoneExt);
                    }

                    if (appStorage.FileExists(RingtoneName))
                    {
                        appStorage.DeleteFile(RingtoneName);
                    }
                }
            }
            catch (Exception ex)
            {
                RingtoneMakerLogger.Log("CleanSharedDirectory failed: " + ex);
            }
        }

        public bool SplitMp3(string inputFilename, string outputFilename, int start, int end)
        {
            using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream inputStream = new IsolatedStorageFileStream(inputFilename, FileMode.Open, appStorage))
                {
                    using (IsolatedStorageFileStream outputStream = new IsolatedStorageFileStream(outputFilename, FileMode.Create, appStorage))
                    {
                        var length = Math.Abs(end - start);

                        double currentTime = 0;

                        using (Mp3FileReader reader = new Mp3FileReader(inputStream))
                        {
                            Mp3Frame frame;

                            // Frames are skipped until the elapsed time reaches start. Kept frames
                            // begin on a frame boundary at or just after start.
                            while (TimeSpan.FromMilliseconds(currentTime) < TimeSpan.FromSeconds(start))
                            {
                                if ((frame = reader.ReadNextFrame()) == null)
                                    break;

                                int sampleCount = frame.SampleCount;
                                int sampleRate = frame.SampleRate;
                                // Frame duration in ms is samples × 1000 / rate. For example, 1152
                                // × 1000 / 44100 ≈ 26.12 ms.
                                double frameSeconds = ((double)sampleCount) * 1000 / sampleRate;
                                currentTime += frameSeconds;
                            }

                            // The comparison is <= and time is added after the write, so the frame
                            // that crosses end is still written. The output is raw MP3 frames
                            // only.
                            while (TimeSpan.FromMilliseconds(currentTime) <= TimeSpan.FromSeconds(end))
                            {
                                if ((frame = reader.ReadNextFrame()) == null)
                                    break;
                                int sampleCount = frame.SampleCount;
                                int sampleRate = frame.SampleRate;
                                double frameSeconds = ((double)sampleCount) * 1000 / sampleRate;

                                outputStream.Write(frame.RawData, 0, frame.RawData.Length);
                                currentTime += frameSeconds;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Check for song file creation in IsolatedStorage
        /// </summary>
        /// <returns></returns>
        public bool IsSongFileCopied()
        {
            try
            {
                using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (appStorage.FileExists(FileFullName))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                RingtoneMakerLogger.Log("IsSongFileCopied check failed: " + ex);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Prepare song file for edit
        /// </summary>
        public void PrepareSongFileForEditing()
        {
            using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                switch (TheSelectedAudioFormat)
                {
                    case TSupportedAudioFormatType.ESupportedTypeMP3:
                    case TSupportedAudioFormatType.ESupportedTypeWMA:
                    case TSupportedAudioFormatType.ESupportedTypeAACM4R:
                    case TSupportedAudioFormatType.ESupportedTypeAACM4A:
                        // These formats are edited from a temp copy. The copy is made only once,
                        // so an existing temp file is kept.
                        if (appStorage.FileExists(FileFullName) &&
                            !appStorage.FileExists(TempFileFullName))
                        {
                            appStorage.CopyFile(FileFullName, TempFileFullName);
                        }
                        break;
                    case TSupportedAudioFormatType.ESupportedTypeAACaac:
                        if (appStorage.FileExists(FileFullName) &&
                            !appStorage.FileExists(RingtoneName))
                        {
                            // AAC is copied straight to the ringtone name, again only if that file
                            // does not already exist.
                            appStorage.CopyFile(FileFullName, RingtoneName);
                        }
                        break;
                    default:
                        RingtoneMakerLogger.Log("Unsupported format: nothing to prepare");
                        break;
                }
            }
        }
        
        public bool SetMediaSource(MediaElement audioClip, string path)
        {
            // The song is copied into app storage and attached only the first time, or again once
            // CleanUserStore has closed its stream. Later calls return true without copying.
            if (audioClip.Source == null || _mediaStream == null)
            {
                try
                {
                    if (!WPRunTime.CopyFile(path, FileFullName))
                    {
                        throw new Exception("WinPRT copy file failed");
                    }

                    using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // The media element reads the stream while it plays, so it stays open
                        // until CleanUserStore closes it. It is shared for reading, so that the
                        // copy for editing and the AAC cut can read the song copy meanwhile.
                        _mediaStream = new IsolatedStorageFileStream(FileFullName, FileMode.Open, FileAccess.Read, FileShare.Read, appStorage);
                        audioClip.SetSource(_mediaStream);
                    }


                }
                catch (Exception ex)
                {
                    RingtoneMakerLogger.Log("SetMediaSource failed with exception: " + ex);
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Edits WMA using start and end time of ringtone
        /// </summary>
        /// <param name="inputFilename">Input filename</param>
        /// <param name="outputFilename">Output filename</param>
        /// <param name="start">Start time</param>
        /// <param name="end">End time</param>
        /// <returns>Success operation status</returns>
        public bool SplitWMA(string inputFilename, string outputFilename, int start, int end)
        {
            UInt64 dataObjectSize = 0;
            UInt64 packetSize = 0;
            int packetCount = 0;

            //Initialize file timestamps for WMA
            _dataBuffer = new byte[40];
            _presentationTime = new UInt32[200];

            // calculate packet indexes for 7 second WMA
            _wmaStartPkt = PacketIndexForWMA(start);
            _wmaEndPkt = PacketIndexForWMA(end);

            using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream inputStream = new IsolatedStorageFileStream(inputFilename, FileMode.Open, appStorage))
                {
                    using (IsolatedStorageFileStream outputStream = new IsolatedStorageFileStream(outputFilename, FileMode.Create, appStorage))
                    {
                        using (BinaryReader br = new BinaryReader(inputStream))
                        {
                            // go to header object size in input file
                            inputStream.Seek(16, SeekOrigin.Begin);
                            // get header object size
                            _dataBuffer = br.ReadBytes(4);
                            _wmaHeaderSize = (UInt64)BitConverter.ToInt32(_dataBuffer, 0);

                            //go to end of header object
                            inputStream.Seek((long)_wmaHeaderSize, SeekOrigin.Begin);

                            // get id of next object
                            _dataBuffer = br.ReadBytes(16);

                            if (WMADataObjectFound(_dataBuffer))
                            {
                                // get size of data object
                                _dataBuffer = br.ReadBytes(4);
                                dataObjectSize = (UInt64)BitConverter.ToInt32(_dataBuffer, 0);

                                // pakcet count + data Id + sizeof DataObject + reserved
                                _dataBuffer = br.ReadBytes(20);

                                //get the current packet size from packet header
                                _dataBuffer = br.ReadBytes(4);
                                packetCount = BitConverter.ToInt32(_dataBuffer, 0);
                                // Packet size is the data object's payload (size minus its 50-byte
                                // header) divided by the packet count just read. For example,
                                // 597,650 bytes over 100 packets gives 5976 bytes per packet.
                                // Every offset computed below assumes that all packets have this
                                // one size.
                                packetSize = (dataObjectSize - 50) / (UInt64)packetCount;
                            }

                            // calculate new data len with the packet index values and current packet size

                            _wmaDataSizeNew = (UInt64)(_wmaEndPkt - _wmaStartPkt + 1) * packetSize;

                            //seek to the start of the outputStream stream
                            inputStream.Seek(0, SeekOrigin.Begin);

                            // read is the header and write it to file after editing                           
                            inputStream.Seek(16, SeekOrigin.Begin);

                            // get the size of the header
                            _dataBuffer = br.ReadBytes(4);
                            _wmaHeaderSize = (UInt64)BitConverter.ToInt32(_dataBuffer, 0);

                            // write the header upto the data object and edit later
                            inputStream.Seek(0, SeekOrigin.Begin);


                            // write first 30 bytes from the file as is
                            outputStream.Write(br.ReadBytes(30), 0, 30);

                            //read first 16 of asf object id
                            _dataBuffer = br.ReadBytes(16);

                            // write the first 16 bytes
                            outputStream.Write(_dataBuffer, 0, 16);

                            // keep going until DataObject ID is found, to retain other objects
                            while (!WMADataObjectFound(_dataBuffer))
                            {
                                UInt64 nextObjSize = 0;

                                // file properties object found, edit it
                                if (WMAFileObjectFound(_dataBuffer))
                                {
                                    // write up to fiel size
                                    outputStream.Write(br.ReadBytes(24), 0, 24);

                                    // calculate new file size and write it
                                    UInt64 fileSize = _wmaDataSizeNew + 50 + _wmaHeaderSize;

                                    _dataBuffer = BitConverter.GetBytes((int)fileSize);

                                    //read the file size from input
                                    br.ReadBytes(4);

                                    outputStream.Write(_dataBuffer, 0, 4);

                                    // write from ID to creation time
                                    outputStream.Write(br.ReadBytes(12), 0, 12);

                                    // get the file packet size
                                    _dataBuffer = br.ReadBytes(4);
                                    // packetCount now holds the low word of the original packet count. The
                                    // scan loop below stops after that many packets.
                                    packetCount = BitConverter.ToInt32(_dataBuffer, 0);

                                    // caluclation start packet and end packet size
                                    _dataBuffer = BitConverter.GetBytes(_wmaEndPkt - _wmaStartPkt + 1);
                                    outputStream.Write(_dataBuffer, 0, 4);

                                    // read and write packet count
                                    outputStream.Write(br.ReadBytes(4), 0, 4);

                                    // read play duartion from input file
                                    br.ReadBytes(4);

                                    // calculate and write play duration and send time
                                    UInt64 playDuration = (UInt64)((end - start) * 1000 * 10000);
                                    _dataBuffer = BitConverter.GetBytes((int)playDuration);
                                    outputStream.Write(_dataBuffer, 0, 4);

                                    // write the rest of the file properties object
                                    outputStream.Write(br.ReadBytes(36), 0, 36);
                                }
                                else
                                {
                                    // we don't a rer interested in this object, so copy it as is
                                    _dataBuffer = br.ReadBytes(4);
                                    nextObjSize = (UInt64)BitConverter.ToInt32(_dataBuffer, 0);

                                    // Any other header object is copied whole. Its 16-byte id is
                                    // already written, so the size must cover at least the id and
                                    // the 4 bytes just read (20), and it may not run past the end
                                    // of the input. A negative low word is read as a huge value
                                    // and also fails this check.
                                    if (nextObjSize < 20 || nextObjSize > (UInt64)(inputStream.Length - inputStream.Position) + 20)
                                    {
                                        return false;
                                    }

                                    outputStream.Write(_dataBuffer, 0, 4);
                                    // The remaining size - 20 bytes include the high 4 bytes of
                                    // the 8-byte size field, so the object is reproduced byte for
                                    // byte.
                                    outputStream.Write(br.ReadBytes((int)nextObjSize - 20), 0, (int)nextObjSize - 20);
                                }

                                // read the Id of next object
                                _dataBuffer = br.ReadBytes(16);
                                outputStream.Write(_dataBuffer, 0, 16);
                            }

                            // data object found, calculate new data object size and write it
                            // first 4 bytes of dataobject are the size

                            br.ReadBytes(4);

                            // The new data object size is the kept payload plus the 50-byte data
                            // object header.
                            _dataBuffer = BitConverter.GetBytes((int)(_wmaDataSizeNew + 50));
                            outputStream.Write(_dataBuffer, 0, 4);

                            // write data object ID, object size and packet count
                            outputStream.Write(br.ReadBytes(20), 0, 20);
                            // read number of packets and replace wiht new start and end packet index   
                            br.ReadBytes(4);
                            _dataBuffer = BitConverter.GetBytes(_wmaEndPkt - _wmaStartPkt + 1);
                            outputStream.Write(_dataBuffer, 0, 4);
                            // write the 6 reserved bytes of data object as is
                            outputStream.Write(br.ReadBytes(6), 0, 6);

                            // calculate the position of start and end packet in input stream - for later use in the loop
                            UInt64 startPkt = _wmaHeaderSize + 50 + ((UInt64)_wmaStartPkt) * packetSize;
                            UInt64 endPkt = _wmaHeaderSize + 50 + ((UInt64)_wmaEndPkt + 1) * packetSize;
                            //go to the start of the data object
                            inputStream.Seek((long)_wmaHeaderSize + 50, SeekOrigin.Begin);

                           
                            // audio WMA frame has 162 frames, with the next byte indicating padding value
                            for (int j = 0; j < 162; j++)
                            {
                                if (j == packetCount)
                                {                             
                                    break;
                                }

                                // Packets of 5976 bytes keep their presentation time at byte 23 as
                                // 4 bytes. Every other size is read with a 2-byte time at byte 24
                                // and skips packetSize - 26 bytes.
                                if (packetSize == 5976)
                                {
                                    // read leftallign, presentationTime
                                    br.ReadBytes(23);
                                    _dataBuffer = br.ReadBytes(4);
                                    _presentationTime[j] = (UInt32)BitConverter.ToInt32(_dataBuffer, 0);

                                    // skip the frame
                                    br.ReadBytes(5949);
                                }
                                else
                                {
                                    try
                                    {
                                        // get framepresent time.
                                        br.ReadBytes(24);
                                        _dataBuffer = br.ReadBytes(2);
                                        _presentationTime[j] = (UInt32)BitConverter.ToInt16(_dataBuffer, 0);

                                        // skip the frame: fixed size of packetSize
                                        br.ReadBytes((int)packetSize - 26);
                                    }
                                    catch (Exception)
                                    {
                                        return false;
                                    }
                                }
                            }

                            // now go to the start frame in input stream
                            inputStream.Seek((long)startPkt, SeekOrigin.Begin);

                            // write the packet frames
                            for (int i = 0; i < _wmaEndPkt - _wmaStartPkt + 1; i++)
                            {
                                if (packetSize == 5976)
                                {
                                    // copy left align
                                    outputStream.Write(br.ReadBytes(6), 0, 6);

                                    // write the new static "desp_sample" value
                                    _dataBuffer = BitConverter.GetBytes(_scrDuration[i]);
                                    outputStream.Write(_dataBuffer, 0, 4);

                                    // copy padding value and length value
                                    br.ReadBytes(4);
                                    outputStream.Write(br.ReadBytes(3), 0, 3);

                                    // calculate new padding value
                                    br.ReadByte();
                                    // The padding byte becomes the low byte of i + 1. In the other
                                    // packet layout below it is i.
                                    _dataBuffer = BitConverter.GetBytes(i + 1);
                                    outputStream.Write(_dataBuffer, 0, 1);

                                    // copy error correction and packet header
                                    outputStream.Write(br.ReadBytes(9), 0, 9);

                                    // calculate new presentation time!
                                    br.ReadBytes(4);
                                    _dataBuffer[0] = 0;
                                    _dataBuffer = BitConverter.GetBytes((int)_presentationTime[i]);
                                    outputStream.Write(_dataBuffer, 0, 4);

                                    // copy the data
                                    outputStream.Write(br.ReadBytes(5949), 0, 5949);
                                }
                                else
                                {
                                    try
                                    {
                                        // copy all payload until compressed length
                                        outputStream.Write(br.ReadBytes(7), 0, 7);

                                        // write the static "desp_sample" -> 371 and store it.
                                        _dataBuffer = BitConverter.GetBytes((short)_scrDuration[i]);
                                        outputStream.Write(_dataBuffer, 0, 2);

                                        // copy 2 bytes of payload len
                                        br.ReadBytes(2);
                                        outputStream.Write(br.ReadBytes(5), 0, 5);

                                        // calculate the new padding value
                                        _dataBuffer = BitConverter.GetBytes(i);
                                        outputStream.Write(_dataBuffer, 0, 1);

                                        // read old padding values, we don't need them
                                        br.ReadBytes(1);

                                        // we don't need the remainder of packet header
                                        outputStream.Write(br.ReadBytes(9), 0, 9);

                                        // calculate and write new presentation time!
                                        // let old time sink in
                                        _dataBuffer = BitConverter.GetBytes((int)_presentationTime[i]);
                                        outputStream.Write(_dataBuffer, 0, 2);

                                        // copy audio payload as is until compressed bytes
                                        br.ReadBytes(2);
                                        outputStream.Write(br.ReadBytes((int)packetSize - 26), 0, (int)packetSize - 26);
                                    }
                                    catch (Exception)
                                    {
                                        return false;
                                    }
                                }
                            }

                            br.Close();
                        }
                    }
                }
            }

            return true;
        }

        public bool SplitM4A_M4R(string inputFilename, string outputFilename, int start, int end)
        {
            int moovSize = 0;

            using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream inputStream = new IsolatedStorageFileStream(inputFilename, FileMode.Open, appStorage))
                {
                    using (BinaryReader input = new BinaryReader(inputStream))
                    {
                        // M4R and M4A read different amounts of init data. Only the ftyp tag at
                        // bytes 4 to 7 is checked. The stream is kept for SaveM4R or SaveM4A,
                        // which read sample data from it later.
                        if (RingtoneExt == ".m4r")
                        {
                            FileStreamM4r = inputStream;
                            _initDataBuffer = input.ReadBytes(40);
                        }
                        else
                        {
                            FileStreamM4A = inputStream;
                            _initDataBuffer = input.ReadBytes(32);
                        }

                        // check if its 'ftyp'
                        if (((_initDataBuffer[4] != 'f') || (_initDataBuffer[5] != 't')) || ((_initDataBuffer[6] != 'y') || (_initDataBuffer[7] != 'p')))
                        {
                            return false;
                        }

                        input.BaseStream.Seek(0, SeekOrigin.Begin);

                        byte[] FTYPBuffer = input.ReadBytes(4);

                        // The ftyp size is big-endian, as are all MP4 box fields read through
                        // GetUInt32 and GetInt32.
                        _sizeFTYP = GetUInt32(FTYPBuffer, 0);

                        if (_sizeFTYP > input.BaseStream.Length)
                        {
                            return false;
                        }

                        input.BaseStream.Seek(_sizeFTYP, SeekOrigin.Begin);

                        if (RingtoneExt == ".m4r")
                        {
                            byte[] mdatBuffer = input.ReadBytes(4);
                            byte[] type_byte = input.ReadBytes(4);

                            if (((type_byte[0] != 'm') || (type_byte[1] != 'd')) || ((type_byte[2] != 'a') || (type_byte[3] != 't')))
                            {
                                return false;
                            }

                            // M4R input is expected in the layout ftyp, mdat, moov, so moov is
                            // found past the mdat size.
                            _sizeMDAT = GetUInt32(mdatBuffer, 0);
                            // moov box is placed after mdat box
                            input.BaseStream.Seek(_sizeFTYP + (long)_sizeMDAT, SeekOrigin.Begin);

                            byte[] moovBuffer = input.ReadBytes(4);
                            moovSize = GetInt32(moovBuffer, 0);

                            // A moov size below 8 cannot hold its own header, and one past the
                            // file end cannot be read in full. A negative size from GetInt32 also
                            // fails here.
                            if (moovSize < 8 || moovSize > input.BaseStream.Length - (_sizeFTYP + (long)_sizeMDAT))
                            {
                                return false;
                            }

                            // moov.....
                            input.BaseStream.Seek(_sizeFTYP + (long)_sizeMDAT, SeekOrigin.Begin);

                            // _dataBuffer holds the whole moov including its 8-byte header. All
                            // box offsets used by the parser are relative to it.
                            _dataBuffer = input.ReadBytes(moovSize);
                        }
                        else
                        {
                            // M4A input is expected in the layout ftyp, moov, free, optional
                            // second free, mdat.
                            byte[] moovBuffer = input.ReadBytes(4);
                            moovSize = GetInt32(moovBuffer, 0);

                            if (moovSize < 8 || moovSize > input.BaseStream.Length - _sizeFTYP)
                            {
                                return false;
                            }

                            input.BaseStream.Seek(_sizeFTYP, SeekOrigin.Begin);

                            _dataBuffer = input.ReadBytes(moovSize);

                            // moov box is followed by free box
                            input.BaseStream.Seek(moovSize + _sizeFTYP, SeekOrigin.Begin);
                            byte[] freeBuffer = input.ReadBytes(4);

                            _sizeFree = GetInt32(freeBuffer, 0);

                            if (_sizeFree < 0 || _sizeFree > input.BaseStream.Length - (moovSize + _sizeFTYP))
                            {
                                return false;
                            }

                            _FreeBuffer = new byte[_sizeFree];
                            input.BaseStream.Seek(moovSize + _sizeFTYP, SeekOrigin.Begin);

                            _FreeBuffer = input.ReadBytes(_sizeFree);

                            // check if one more freee box is exists
                            input.BaseStream.Seek(moovSize + _sizeFTYP + _sizeFree, SeekOrigin.Begin);

                            freeBuffer = input.ReadBytes(8);

                            // A second free box is detected only by its type tag. Its size is then
                            // bounds-checked like the first.
                            if ((freeBuffer[4] == 'f') && (freeBuffer[5] == 'r') && (freeBuffer[6] == 'e') && (freeBuffer[7] == 'e'))
                            {
                                _sizeFree2 = GetInt32(freeBuffer, 0);

                                if (_sizeFree2 < 0 || _sizeFree2 > input.BaseStream.Length - (moovSize + _sizeFTYP + _sizeFree))
                                {
                                    return false;
                                }

                                input.BaseStream.Seek(moovSize + _sizeFTYP + _sizeFree, SeekOrigin.Begin);

                                _FreeBuffer2 = new byte[_sizeFree2];
                                _FreeBuffer2 = input.ReadBytes(_sizeFree2);

                                input.BaseStream.Seek(moovSize + _sizeFTYP + _sizeFree + _sizeFree2, SeekOrigin.Begin);

                                _isFreeBuffer2 = true;
                            }
                            else
                            {
                                input.BaseStream.Seek(moovSize + _sizeFTYP + _sizeFree, SeekOrigin.Begin);
                                _isFreeBuffer2 = false;
                            }

                            byte[] mdatBuffer = input.ReadBytes(4);
                            byte[] type_byte = input.ReadBytes(4);

                            if (((type_byte[0] != 'm') || (type_byte[1] != 'd')) || ((type_byte[2] != 'a') || (type_byte[3] != 't')))
                            {
                                return false;
                            }

                            _sizeMDAT = GetUInt32(mdatBuffer, 0);

                            if (_sizeMDAT > (UInt64)input.BaseStream.Length)
                            {
                                return false;
                            }

                            _MDATBuffer = new byte[_sizeMDAT];

                            input.BaseStream.Seek(moovSize + _sizeFTYP + _sizeFree, SeekOrigin.Begin);
                            _MDATBuffer = input.ReadBytes((int)_sizeMDAT);
                        }

                        // parse sample tables
                        if (!ParseSampleTables())
                        {
                            return false;
                        }

                        // edit sample tables
                        if (!EditM4A_M4R(start, end, ref inputFilename))
                        {
                            return false;
                        }

                        // Parsing, editing and saving must run in this order, because each step
                        // fills the fields the next one reads.
                        if (RingtoneExt == ".m4r")
                        {
                            // save M4R data
                            if (!SaveM4R(inputFilename, outputFilename))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // save M4A data
                            if (!SaveM4A(inputFilename, outputFilename))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Edits AAC using start and end time of ringtone
        /// </summary>
        /// <param name="inputFilename">Input filename</param>
        /// <param name="outputFilename">Output filename</param>
        /// <param name="start">Start time</param>
        /// <param name="end">End time</param>
        /// <returns>Success operation status</returns>
        public bool SplitAAC(string inputFilename, string outputFilename, int start, int end)
        {
            long StartBytePos = 0;
            long CutByteLength = 0;
            bool retVal = false;

            // The cut is measured in frames at a fixed 43 per second (44100 / 1024 is about 43.07).
            // For example, 5 to 20 seconds gives frames 215 to 860.
            int startFrm = start * 43, endFrm = end * 43;

            if (AACFrameCount(inputFilename) <= 0)
            {
                return retVal;
            }

            // Indexing past the frames found throws, so the requested span must lie within the
            // counted frames.
            for (int i = 0; i < startFrm; i++)
            {
               StartBytePos += _frameLength[i];
            }

           
            // CutByteLength is the byte length of the cut, not an end position. It is used as the
            // read count after seeking to StartBytePos.
            for (int i = startFrm; i < endFrm; i++)
            {
              CutByteLength += _frameLength[i];
            }

            using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                IsolatedStorageFileStream inputStream = new IsolatedStorageFileStream(inputFilename, FileMode.Open, FileAccess.Read, FileShare.Read, appStorage);

                inputStream.Seek(StartBytePos, SeekOrigin.Begin);
                using (IsolatedStorageFileStream outputStream = new IsolatedStorageFileStream(outputFilename, FileMode.Create, appStorage))
                {
                    using (BinaryReader input = new BinaryReader(inputStream))
                    {
                        outputStream.Write(input.ReadBytes((int)CutByteLength), 0, (int)CutByteLength);
                    }
                }

                inputStream.Close();
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// It calulcates the exact frame numbers in the file. IT also store corresponding framelength
        /// for each frame, for future use.
        /// </summary>
        /// <param name="inputFilename">Input filename</param>
        private int AACFrameCount(string inputFilename)
        {
            _frameLength = new List<int>();
            int frameCount = 0;

            using (IsolatedStorageFile appStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream inputStream = new IsolatedStorageFileStream(inputFilename, FileMode.Open, FileAccess.Read, FileShare.Read, appStorage))
                {
                    using (BinaryReader input = new BinaryReader(inputStream))
                    {
                        while (input.BaseStream.Position < input.BaseStream.Length)
                        {
                            // && stops at the first mismatching byte, so only the bytes read so
                            // far are consumed and the scan moves on from there. The header must
                            // match these four exact bytes.
                            if (input.ReadByte() == 0xff && input.ReadByte() == 0xf1 && input.ReadByte() == 0x50 && input.ReadByte() == 0x80)
                            {
                                // The frame length is built from the next byte plus the top 3 bits
                                // of the byte after it, an 11-bit value of at most 2047. The
                                // leading "00" does not change it.
                                string ch1 = Convert.ToString(input.ReadByte(), 2).PadLeft(8, '0');
                                string ch2 = Convert.ToString(input.ReadByte(), 2).PadLeft(8, '0');

                                string subStr = "00" + ch1 + ch2.Substring(0, 3);
                                int frameLength = Convert.ToInt32(subStr, 2);

                                _frameLength.Add(frameLength);
                                frameCount++;
                            }
                        }
                    }
                }
            }

            return frameCount;
        }
    }
}
