using RingToneMaker.DependencyInjection;
using RingToneMaker.Utils;
using RingToneMaker.ViewModels;


namespace RingToneMaker.Views
{
    /// <summary>
    /// Non-generic base so the XAML root can name the page type.
    /// </summary>
    public class PickSongPageCore : BasePage<PickSongViewModel>
    {
    }
}
