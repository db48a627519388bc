using System.ComponentModel;
using System.Windows;
using System.Windows.Navigation;
using RingToneMaker.DependencyInjection;
using RingToneMaker.Utils;
using RingToneMaker.ViewModels;

namespace RingToneMaker.Views
{
    /// <summary>
    /// Base for pages whose data context is a view model taken from ViewModelLocator; the view
    /// model is created on first navigation, not in the constructor.
    /// </summary>
    public class BasePage<TViewModel> : 
        NavigationPage where TViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by a back key press; decides whether unloading releases the view model.
        /// </summary>
        private bool _isGoingBack;

        protected TViewModel ViewModel { get; private set; }

        protected virtual TViewModel GetViewModel()
        {
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Enter);
            return ViewModelLocator.Get<TViewModel>();
        }

        public BasePage()
        {
            this.Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Unload also fires on forward navigation, so cleanup runs only after a back press;
        /// otherwise the page keeps its view model for when the user returns.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs args)
        {
            if (!_isGoingBack)
                return;

            // Only unhook while going back, so the previous page is preserved
            // while navigating forward (so it's present when we go back)

            this.Unloaded -= OnUnloaded;

            // To keep singleton behavior for view models
            if (!IsSingletonViewModel && ViewModel != null)
                ViewModelLocator.Release(ViewModel);

            // Clears both references so a later OnNavigatedTo fetches a fresh view model.
            ViewModel = null;
            DataContext = null;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Enter);
            base.OnNavigatedTo(e);

            // Lazy instantiate our singleton pageModel here because at page ctor time,
            // there is no NavigationServce passed to the view model factory
            if (ViewModel == null)
            {
                // Runs only once per page instance, since ViewModel stays set until a
                // back-navigation unload.
                ViewModel = GetViewModel();
                this.DataContext = ViewModel;
            }

            ViewModel.NavigatedTo();
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Exit);
        }

        // Note: You can override this in a derived page to restore the ability 
        // for that page to be a non-singleton view model (e.g. MainPage)
        protected virtual bool IsSingletonViewModel
        {
            get { return true; }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Assumes OnNavigatedTo already ran; ViewModel is null here otherwise.
            ViewModel.NavigatedFrom();
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Must be set before the page unloads so OnUnloaded does its cleanup.
            _isGoingBack = true;
            base.OnBackKeyPress(e);
            // The view model may set e.Cancel to stop the back navigation.
            ViewModel.BackKeyPress(e);
        }
    }
}
