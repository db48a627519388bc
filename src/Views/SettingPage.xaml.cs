/*
 * Settings page with one toggle wired by hand to the analytics enabled setting. The toggle starts
 * at the stored value, and each check or uncheck writes the setting and saves it immediately. The
 * settings object comes from the app's Ninject kernel when the page is created. RingToneValue only
 * holds a width and three margins.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Notification;
using RingToneMaker.Models;
using Ninject;

namespace RingToneMaker.Views
{
    public partial class SettingPage : PhoneApplicationPage
    {
        private IApplicationSettings appSetting = (Application.Current as App).Kernel.Get<IApplicationSettings>();

        public SettingPage()
        {
          InitializeComponent();

          // Shows the stored network setting; a change is stored at once.
          networkSetting.IsChecked = appSetting.NacEnabled;
          // Handlers are attached after IsChecked is set, so showing the stored value does not
          // write it back.
          networkSetting.Checked += (o, e) => StoreNetworkSetting(true);
          networkSetting.Unchecked += (o, e) => StoreNetworkSetting(false);
        }

        private void StoreNetworkSetting(bool enabled)
        {
          // Written by key through the indexer, then saved at once.
          appSetting[ApplicationSettingsImp.NacEnabledKey] = enabled;
          appSetting.Save();
        }
    }

    public class RingToneValue
    {
        public double Width { get; set; }
        public Thickness Margin { get; set; }
        public Thickness MarkerTopMargin { get; set; }
        public Thickness MarkerBottomMargin { get; set; }    
    }
}
