/*
 * Ties a page to RingToneEditViewModel through BasePage, adding no behavior of its own.
 */
using RingToneMaker.ViewModels;

namespace RingToneMaker.Views
{
    public class RingToneEditPageCore : BasePage<RingToneEditViewModel>
    {
        public RingToneEditPageCore()
        {
        }
    }
}
