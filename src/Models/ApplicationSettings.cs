using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Xml;
using System.Xml.Linq;

namespace RingToneMaker.Models
{
    /// <summary>
    /// Application settings kept in IsolatedStorageSettings; the Nac values and the app facts are
    /// read-only.
    /// </summary>
    public class ApplicationSettingsImp : IApplicationSettings
    {
        /// <summary>
        /// Key of the network (analytics) setting that the setting page's toggle stores.
        /// </summary>
        public const string NacEnabledKey = "NacEnabled";

        private readonly IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        private string version;

        public int NacBundleSize { get { return 10; } }

        public string NacKey { get { return "ringtonemaker"; } }

        // Allowed until the user turns it off.
        public bool NacEnabled
        {
            get { return !Contains(NacEnabledKey) || (bool)this[NacEnabledKey]; }
        }

        public string Territory { get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; } }

        public string Language { get { return CultureInfo.CurrentUICulture.Name; } }

        // The App element's Version in the app's manifest.
        public string Version
        {
            get
            {
                if (version == null)
                {
                    XmlReader reader = XDocument.Load("WMAppManifest.xml").CreateReader();
                    reader.ReadToDescendant("App");
                    version = reader.GetAttribute("Version") ?? "";
                }
                return version;
            }
        }

        public bool Contains(string key) { return settings.Contains(key); }

        public void Add(string key, object value) { settings.Add(key, value); }

        public void Remove(string key) { settings.Remove(key); }

        public object this[string key]
        {
            get { return settings[key]; }
            set { settings[key] = value; }
        }

        public void Save() { settings.Save(); }
    }
}
