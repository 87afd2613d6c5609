// Stand-in for Xamarin.Forms' Android activity host: LoadApplication puts the app's pages on this
// activity. It sends Appearing and Disappearing as pages come and go (main page, modals, navigation
// pushes and pops, tab changes), puts the pages shown on the platform and creates their registered
// renderers, shows DisplayAlert and DisplayActionSheet as Android dialogs, passes the back key to the
// pages and turns the activity's lifecycle into the application's start, sleep and resume.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> _renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        readonly HashSet<Page> _watched = new HashSet<Page>();
        List<Page> _shown = new List<Page>();
        Xamarin.Forms.Application _application;
        bool _started;
        bool _paused;

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            _application = application;
            Xamarin.Forms.Application.SetCurrentApplication(application);
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
                {
                    Refresh();
                }
            };
            application.ModalPushed += (sender, e) => Refresh();
            application.ModalPopped += (sender, e) => Refresh();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => ShowAlert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => ShowActionSheet(args));
            Refresh();
        }

        public override void OnBackPressed()
        {
            var navigation = _application?.MainPage?.Navigation;
            var modal = navigation?.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                {
                    navigation.PopModalAsync();
                }
                return;
            }
            if (_application?.MainPage?.SendBackButtonPressed() == true)
            {
                return;
            }
            base.OnBackPressed();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_started)
            {
                _started = true;
                _application?.SendStart();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            _paused = true;
            // Sent on every pause here, so another activity partly covering this one counts as
            // sleep; Forms' activity sends Sleep only once the activity stops.
            _application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_paused)
            {
                _paused = false;
                // Resume follows any pause here; Forms sends it when a stopped activity starts
                // again.
                _application?.SendResume();
            }
        }

        /// <summary>
        /// Works out which pages are on screen now (the top modal or main page, then the current page
        /// of each container) and sends Disappearing and Appearing for the change.
        /// </summary>
        void Refresh()
        {
            var shown = new List<Page>();
            var page = _application?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? _application?.MainPage;
            while (page != null)
            {
                shown.Add(page);
                Watch(page);
                page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            foreach (var gone in _shown.Except(shown).Reverse())
            {
                gone.SendDisappearing();
            }
            foreach (var come in shown.Except(_shown))
            {
                CreateRenderers(come);
                come.IsPlatformEnabled = true;
                come.SendAppearing();
            }
            _shown = shown;
        }

        void Watch(Page page)
        {
            if (!_watched.Add(page))
            {
                return;
            }
            if (page is NavigationPage navigation)
            {
                navigation.Pushed += (sender, e) => Refresh();
                navigation.Popped += (sender, e) => Refresh();
                navigation.PoppedToRoot += (sender, e) => Refresh();
            }
            else if (page is IPageContainer<Page>)
            {
                page.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "CurrentPage")
                    {
                        Refresh();
                    }
                };
            }
            page.DescendantAdded += (sender, e) =>
            {
                if (_shown.Contains(page))
                {
                    CreateRenderers(e.Element);
                }
            };
        }

        /// <summary>Gives each element that has a registered renderer its renderer, once.</summary>
        void CreateRenderers(Element element)
        {
            if (element is VisualElement visual && !_renderers.TryGetValue(visual, out _))
            {
                var renderer = Platform.CreateRendererWithContext(visual, this);
                if (renderer != null)
                {
                    _renderers.Add(visual, renderer);
                    (renderer as IAttachable)?.Attach();
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.Where(c => !(c is Page)))
            {
                CreateRenderers(child);
            }
        }

        void ShowAlert(AlertArguments args)
        {
            var builder = new AlertDialog.Builder(this).SetTitle(args.Title).SetMessage(args.Message)
                .SetPositiveButton(args.Accept, (sender, e) => args.SetResult(true))
                .SetNegativeButton(args.Cancel, (sender, e) => args.SetResult(false));
            var dialog = builder.Create();
            dialog.CancelEvent += (sender, e) => args.SetResult(false);
            dialog.Show();
        }

        void ShowActionSheet(ActionSheetArguments args)
        {
            var builder = new AlertDialog.Builder(this).SetTitle(args.Title)
                .SetItems(args.Buttons.ToArray(), (sender, e) => args.SetResult(args.Buttons.ElementAt(e.Which)))
                .SetPositiveButton(args.Destruction, (sender, e) => args.SetResult(args.Destruction))
                .SetNegativeButton(args.Cancel, (sender, e) => args.SetResult(args.Cancel));
            var dialog = builder.Create();
            dialog.CancelEvent += (sender, e) => args.SetResult(args.Cancel);
            dialog.Show();
        }
    }
}
