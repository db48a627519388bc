/*
 * Stand-ins for services around the app: the isolated storage settings store of the phone, the
 * analytics service (it queues events and prints each bundle it sends) and NAudio's MP3 reader,
 * whose ACM-based original cannot load here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PhoneStandIn;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The app's settings store, kept as a file in the app's isolated storage; the phone saves it
    /// when the app closes.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings ?? (applicationSettings = Load()); }
        }

        /// <summary>
        /// Forgets the loaded settings, as a new start of the app does.
        /// </summary>
        internal static void Reset()
        {
            applicationSettings = null;
        }

        public bool Contains(string key) { return values.ContainsKey(key); }
        public void Add(string key, object value) { values.Add(key, value); }
        public bool Remove(string key) { return values.Remove(key); }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public void Save()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.CreateFile(FileName)))
            {
                foreach (var pair in values)
                {
                    writer.WriteLine(pair.Key + "\t" + pair.Value.GetType().FullName + "\t" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                }
            }
        }

        private static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                {
                    return settings;
                }
                using (var reader = new StreamReader(store.OpenFile(FileName, FileMode.Open)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] parts = line.Split(new[] { '\t' }, 3);
                        settings.values[parts[0]] = Convert.ChangeType(parts[2], Type.GetType(parts[1]), CultureInfo.InvariantCulture);
                    }
                }
            }
            return settings;
        }
    }
}

namespace Nokia.Analytics
{
    public class AnalyticsSendStatusArgs : EventArgs
    {
        public AnalyticsSendStatusArgs(bool success, int eventCount)
        {
            Success = success;
            EventCount = eventCount;
        }

        public bool Success { get; private set; }
        public int EventCount { get; private set; }
    }

    /// <summary>
    /// The analytics service: once started it queues logged events and sends them in bundles of
    /// BundleSize; the phone prints each bundle.
    /// </summary>
    public class AnalyticsClient
    {
        private readonly List<string> queue = new List<string>();

        public AnalyticsClient(string key, string appVersion, string territory, string language)
        {
            Key = key;
            Description = appVersion + " " + territory + " " + language;
        }

        public string Key { get; private set; }
        public string Description { get; private set; }
        public int BundleSize { get; set; } = 10;
        public bool IsStarted { get; private set; }

        public event EventHandler<AnalyticsSendStatusArgs> SendCompleted;

        public void Start()
        {
            IsStarted = true;
            Device.Print("[analytics] started (" + Description + ")");
        }

        public void LogEvent(string viewName, string eventName)
        {
            if (!IsStarted)
            {
                return;
            }
            queue.Add(viewName + "/" + eventName);
            if (queue.Count >= BundleSize)
            {
                Send();
            }
        }

        public void Send()
        {
            int count = queue.Count;
            Device.Print("[analytics] sent " + string.Join(", ", queue));
            queue.Clear();
            SendCompleted?.Invoke(this, new AnalyticsSendStatusArgs(true, count));
        }
    }
}

namespace NAudio.Wave
{
    /// <summary>
    /// MP3 reader over NAudio.Core's frame reader; the frames are only read, never decoded.
    /// </summary>
    public class Mp3FileReader : Mp3FileReaderBase
    {
        public Mp3FileReader(Stream inputStream) : base(inputStream, format => new NoDecompressor(format), false)
        {
        }

        private class NoDecompressor : IMp3FrameDecompressor
        {
            public NoDecompressor(WaveFormat format) { OutputFormat = new WaveFormat(format.SampleRate, 16, format.Channels); }
            public WaveFormat OutputFormat { get; private set; }
            public int DecompressFrame(Mp3Frame frame, byte[] dest, int destOffset) { return 0; }
            public void Reset() { }
            public void Dispose() { }
        }
    }
}
