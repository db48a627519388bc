/*
 * Checks what the phone shows at start and in the about and settings pages, and how the theme is
 * set. Tests read both the returned screen and the accumulated output. The settings test closes
 * and restarts the phone to show the network choice is stored and takes effect on the next start.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Xunit;

namespace RingToneMaker.Tests
{
    /// <summary>
    /// Start, about, settings, theme.
    /// </summary>
    public class StartTests : PhoneTest
    {
        [Fact]
        public void StartShowsWelcomeAndProgressUntilTheLibraryIsLoaded()
        {
            string screen = Start();
            Assert.Contains("== MainPage ==", screen);
            Assert.Contains("welcome", screen);
            Assert.Contains("[progress customIndeterminateProgressBar]", screen);
            // The background is one of eight asset images, so any digit from 1 to 8 is accepted.
            Assert.Matches(@"\[art LayoutRoot\] /Assets/[1-8]\.jpg", screen);
            Assert.Contains("[analytics] started", Output.ToString());
            Assert.DoesNotContain("[progress", Do("wait"));
        }

        [Fact]
        public void WithoutTheDriverThePopupShowsAndCloses()
        {
            // The first start has the driver, so it shows no close button; the second start,
            // without it, shows the popup.
            Assert.DoesNotContain("buttonClose", Start());
            string screen = Start(noDriver: true);
            Assert.Contains("[button buttonClose]", screen);
            Assert.DoesNotContain("[button buttonClose]", Do("click buttonClose"));
        }

        [Fact]
        public void AboutShowsTheManifestVersionAndOpensBothLinks()
        {
            Start();
            string screen = Do("wait", "tap pickSong", "button about");
            Assert.Contains("Version 1.2.0.0", screen);
            Do("tap serviceTerms", "tap privacyPolicy");
            // Each link writes a "[browser]" line to the output rather than opening a browser.
            Assert.Contains("[browser] http://www.microsoft.com/mobile/serviceterms", Output.ToString());
            Assert.Contains("[browser] http://www.microsoft.com/mobile/privacypolicy", Output.ToString());
        }

        [Fact]
        public void NetworkSettingIsKeptAcrossARestart()
        {
            Start();
            Assert.Contains("[toggle networkSetting]  on", Do("button setting"));
            Assert.Contains("[toggle networkSetting]  off", Do("toggle networkSetting"));
            Phone.Close();
            // Clearing the output makes the analytics check below see only the second start.
            Output.GetStringBuilder().Clear();
            Start();
            // With the network setting off, analytics is not started.
            Assert.DoesNotContain("[analytics] started", Output.ToString());
            Assert.Contains("[toggle networkSetting]  off", Do("button setting"));
        }

        [Fact]
        public void LightThemePhoneGetsTheDarkTheme()
        {
            Start(light: true);
            Do("wait");
            ResourceDictionary resources = Application.Current.Resources;
            // A light-theme phone still gets the dark resources: full dark opacity and black
            // background brushes, including the frame's.
            Assert.Equal(1.0, resources["PhoneDarkThemeOpacity"]);
            Assert.Equal(Color.FromArgb(0xff, 0, 0, 0), ((SolidColorBrush)resources["PhoneBackgroundBrush"]).Color);
            Assert.Equal(Color.FromArgb(0xff, 0, 0, 0), ((SolidColorBrush)Phone.Frame.Background).Color);
        }
    }
}
