using System.Windows;
using Ninject;

namespace RingToneMaker.DependencyInjection
{
    /// <summary>
    /// Hands out view models from the App's Ninject kernel.
    /// </summary>
    public static class ViewModelLocator
    {
        public static T Get<T>()
        {
            return ((App)Application.Current).Kernel.Get<T>();
        }

        public static void Release(object viewModel)
        {
            ((App)Application.Current).Kernel.Release(viewModel);
        }
    }
}
