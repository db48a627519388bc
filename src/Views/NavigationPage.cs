/*
 * Base page that plays a flip or slide-down transition around in-app navigation. Navigate runs an
 * outgoing animation and navigates only when it completes. OnNavigatedTo plays the matching
 * incoming animation. OnBackKeyPress cancels the system back, plays a backward-out animation, then
 * calls GoBack. CreateAnimation turns the animation type into a direction and a sign that the
 * effect builders use for opacity and projection values, PageTransition keeps the last chosen
 * effect, and IsAnimationEnabled turns all of this off.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

using System.ComponentModel;
using RingToneMaker.Models;

using Ninject;

namespace RingToneMaker.Views
{
    public class NavigationPage : PhoneApplicationPage
    {
        private IClientAnalytics _nac;
        /// <summary>
        /// Resolved lazily from the application's Ninject kernel on first read, then cached.
        /// </summary>
        public IClientAnalytics Nac
        {
            get
            {
                if (_nac == null)
                {
                    _nac = ((App)Application.Current).Kernel.Get<IClientAnalytics>();
                }
                return _nac;
            }
        }

        public enum EffectType
        {
            Flip = 0x01,
            SlideDown = 0x02
        }

        public enum AnimationType
        {
            ForwardIn = 0x01,
            BackwardIn = 0x02,
            ForwardOut = 0x03,
            BackwardOut = 0x04
        }

        /// <summary>
        /// Holds the storyboard created most recently; each transition replaces it.
        /// </summary>
        public Storyboard animation;

        private bool isAlreadyGoingBack;
        
        /// <summary>
        /// Kept on the page so the incoming animation after a Back navigation uses the effect the
        /// page left with.
        /// </summary>
        public EffectType PageTransition { get; set; }
        
        public NavigationPage()
        {
            this.PageTransition = EffectType.Flip;
            isAlreadyGoingBack = false;
            IsAnimationEnabled = true;
        }

        /// <summary>
        /// With animation disabled, this navigates at once. Otherwise navigation waits for the
        /// ForwardOut storyboard's Completed event, and navigation errors raised there are
        /// swallowed.
        /// </summary>
        public void Navigate(Uri uri, EffectType effect)
        {
            if (!IsAnimationEnabled)
            {
                NavigationService.Navigate(uri);
                return;
            }

            this.PageTransition = effect;
            this.animation = CreateAnimation(effect, AnimationType.ForwardOut);

            this.animation.Completed += (s, e) =>
            {
                try
                {
                    NavigationService.Navigate(uri);
                }
                catch(System.Exception)
                {

                }
            };
            this.animation.Begin();
        }
        
        public bool IsAnimationEnabled { get; set; }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (!IsAnimationEnabled)
            {
                return;
            }
            // Only navigations this app initiated animate; when IsNavigationInitiator is false the
            // page is shown without a transition.
            if (e.IsNavigationInitiator)
            {
                if (e.NavigationMode == NavigationMode.Back)
                {
                    this.animation = CreateAnimation(this.PageTransition, AnimationType.BackwardIn);
                }
                else
                {
                    this.animation = CreateAnimation(this.PageTransition, AnimationType.ForwardIn);
                }

                this.animation.Begin();
            }
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // Animates only when a back entry exists and animation is on; otherwise the press
            // passes to the base handler uncancelled.
            if (!isAlreadyGoingBack && NavigationService.CanGoBack && IsAnimationEnabled)
            {
                e.Cancel = true;
                
                // This flag stops repeated back presses from stacking animations; the presses
                // that come after it are cancelled, so only the pending GoBack pops a page.
                isAlreadyGoingBack = true;
                this.animation = CreateAnimation(this.PageTransition, AnimationType.BackwardOut);
                this.animation.Completed += (s, a) =>
                {
                    try
                    {
                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                        }
                    }
                    catch(System.Exception)
                    {

                    }
                };
                this.animation.Begin();
            }
            else if (isAlreadyGoingBack)
            {
                e.Cancel = true;
            }
            base.OnBackKeyPress(e);
        }

        protected Storyboard CreateAnimation(EffectType effect, AnimationType animation)
        {
            // direction is 1 for incoming and 0 for outgoing; navigation is 1 for forward and -1
            // for backward. Opacity starts at 0 for incoming and at 1 for outgoing, matching each
            // animation's start value. Any effect other than the two handled returns null.
            int direction = (animation == AnimationType.ForwardIn || animation == AnimationType.BackwardIn) ? 1 : 0;
            int navigation = (animation == AnimationType.ForwardIn || animation == AnimationType.ForwardOut) ? 1 : -1;
            this.Opacity = (1 - direction);

            switch (effect)
            {
                case EffectType.Flip:
                    return CreateFlipAnimation(this, direction, navigation);

                case EffectType.SlideDown:
                    return CreateSlideDownAnimation(this, direction, navigation);
            }

            return null;
        }

        /// <summary>
        /// Flips around the left edge (CenterOfRotationX 0). RotationY runs from -120 to 0 for
        /// ForwardIn, 120 to 0 for BackwardIn, 0 to 120 for ForwardOut and 0 to -120 for
        /// BackwardOut. Opacity fades in or out over 0.3 s after a 10 ms start delay.
        /// </summary>
        private Storyboard CreateFlipAnimation(FrameworkElement element, int direction, int navigation)
        {
            Storyboard storyboard = new Storyboard();

            PlaneProjection projection = new PlaneProjection();
            projection.CenterOfRotationX = 0;

            element.Projection = projection;

            storyboard.BeginTime = TimeSpan.FromMilliseconds(10);

            storyboard.Children.Add(CreatePropertyAnimation(-120 * direction * navigation, 120 * (1 - direction) * navigation, 0.3, projection, "RotationY"));
            storyboard.Children.Add(CreatePropertyAnimation(1 - direction, direction, 0.3, element, "Opacity"));

            return storyboard;
        }

        /// <summary>
        /// Incoming pages drop from GlobalOffsetY 800 to 0 and outgoing pages move from 0 to 800,
        /// with a quadratic ease and the same opacity fade.
        /// </summary>
        private Storyboard CreateSlideDownAnimation(FrameworkElement element, int direction, int navigation)
        {
            Storyboard storyboard = new Storyboard();

            PlaneProjection projection = new PlaneProjection();

            element.Projection = projection;

            storyboard.BeginTime = TimeSpan.FromMilliseconds(10);

            storyboard.Children.Add(CreatePropertyAnimation(1 - direction, direction, 0.3, element, "Opacity", new QuadraticEase()));
            storyboard.Children.Add(CreatePropertyAnimation(800 * direction, 800 * (1 - direction), 0.3, projection, "GlobalOffsetY", new QuadraticEase()));

            return storyboard;
        }

        /// <summary>
        /// Builds one DoubleAnimation bound by name to targetProperty on target. Without an easing
        /// function it uses SineEase, and the duration is given in seconds.
        /// </summary>
        private DoubleAnimation CreatePropertyAnimation(double from, double to, double duration, DependencyObject target, string targetProperty, IEasingFunction easingFunction = null)
        {
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = from;
            animation.To = to;
            animation.EasingFunction = (easingFunction != null) ? easingFunction : new SineEase();
            animation.Duration = TimeSpan.FromSeconds(duration);

            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath(targetProperty));

            return animation;
        }
    }
}
