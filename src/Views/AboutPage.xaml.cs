using System;
using System.Windows.Input;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using RingToneMaker.Resources;
using RingToneMaker.Utils;
using System.Xml.Linq;
using System.Xml;
using System.Windows.Resources;

namespace RingToneMaker.Views
{
    public partial class AboutPage : NavigationPage
    {
        public AboutPage()
        {
            InitializeComponent();

            // Shown when the manifest has no App element.
            string version = "(not available)";
            XDocument document;
            // Reads the app's own manifest from the install folder; a missing file throws instead
            // of returning null.
            document = XDocument.Load("WMAppManifest.xml");
            if (document != null)
            {
                XmlReader reader = document.CreateReader();
                // ReadToDescendant leaves the reader at the end when there is no App element, so
                // IsStartElement guards the read.
                reader.ReadToDescendant("App");
                if (reader.IsStartElement())
                {
                    // GetAttribute gives null when Version is absent, and null formats as empty
                    // text.
                    version = reader.GetAttribute("Version");
                }
            }
            softwareVersion.Text = string.Format(AppResources.NwwpRingtoneMakerAboutVersionTextblockText, version);
        }

        private void serviceTerms_Tap(object sender, GestureEventArgs e)
        {
            // Opens the link in the system browser, which suspends the app.
            var webBrowserTask = new WebBrowserTask();

            webBrowserTask.Uri = new Uri("http://www.microsoft.com/mobile/serviceterms");
            webBrowserTask.Show();
        }

        private void privacyPolicy_Tap(object sender, GestureEventArgs e)
        {
            var webBrowserTask = new WebBrowserTask();

            webBrowserTask.Uri = new Uri("http://www.microsoft.com/mobile/privacypolicy");
            webBrowserTask.Show();
        }
    }
}
