using System.Windows;
using System.Windows.Controls;

namespace RingToneMaker.Controls
{
    /// <summary>
    /// Tells that the phone's software is too old for the app; the close button hides it.
    /// </summary>
    public partial class InvalidDriverPopup : UserControl
    {
        public InvalidDriverPopup()
        {
            InitializeComponent();
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
