using Microsoft.Phone.Shell;
using RingToneMaker.Resources;
using RingToneMaker.Utils;
using RingToneMaker.ViewModels;
using System.Windows;

namespace RingToneMaker.Views
{
    /// <summary>
    /// Non-generic base so the XAML root can name the page type.
    /// </summary>
    public class SelectedListPageCore : BasePage<SelectedListViewModel>
    {
    }
}
