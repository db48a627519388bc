using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Ninject;
using RingToneMaker.Models;
using RingToneMaker.Resources;
using RingToneMaker.Utils;
using RingToneMaker.ViewModels;

namespace RingToneMaker
{
    public partial class App : Application
    {
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        public static PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Resolves the services and view models of the pages.
        /// </summary>
        public IKernel Kernel { get; private set; }

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Enter);

            // Standard XAML initialization
            InitializeComponent();

            InitializeKernel();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Language display initialization
            InitializeLanguage();

            // The app is designed for the dark theme; a light-theme phone gets the dark values.
            ThemeManager.ApplyTheme();

            RingtoneMakerLogger.LogWhen(RingtoneMakerLogger.LogTiming.Exit);
        }

        private void InitializeKernel()
        {
            Kernel = new StandardKernel();
            Kernel.Bind<ISongCollection>().To<SongCollectionImp>().InSingletonScope();
            Kernel.Bind<IApplicationState>().To<ApplicationStateImp>().InSingletonScope();
            Kernel.Bind<IApplicationSettings>().To<ApplicationSettingsImp>().InSingletonScope();
            Kernel.Bind<ICoverImage>().To<CoverImageImp>().InSingletonScope();
            Kernel.Bind<IClientAnalytics>().To<ClientAnalyticsImp>().InSingletonScope();

            // Each page instance gets its own view model; the editor's one subscribes to Closing
            // in its constructor, so there is only one.
            Kernel.Bind<MainViewModel>().ToSelf();
            Kernel.Bind<PickSongViewModel>().ToSelf();
            Kernel.Bind<SelectedListViewModel>().ToSelf();
            Kernel.Bind<RingToneEditViewModel>().ToSelf().InSingletonScope();
        }

        #region Phone application initialization

        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion

        // Initialize the app's font and flow direction as defined in its localized resource strings.
        private void InitializeLanguage()
        {
            RootFrame.Language = XmlLanguage.GetLanguage(AppResources.ResourceLanguage);
            RootFrame.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
        }
    }
}
