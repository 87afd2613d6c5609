/*
 * Describes one entry of a navigation menu together with its per-platform icon paths. Every
 * constructor funnels into the four-argument one, defaulting to an empty IconPath, index -1 and
 * enabled true; the parameterless constructor instead gives a null title and a disabled item.
 * Title is a read-only mirror of DisplayTitle kept by an ObservableAsPropertyHelper, and
 * SelectCommand returns the item itself so a subscriber learns which entry was chosen.
 */
namespace ValroNix.MobileCore.ViewModels
{
    using EightBot.BigBang.ViewModel;
    using FluentValidation;
    using ReactiveUI;
    using System.Reactive;
    using System.Threading.Tasks;

    public class PrimaryNavigationMenuItem : ViewModelBase<PrimaryNavigationMenuItem>
    {
        private bool _enabled;
        private IconPath _iconPath;
        private int _index;
        /// <summary>
        /// No constructor sets this, so it stays 0 until assigned.
        /// </summary>
        private int _sectionIndex;
        private string _displayTitle;
        private ObservableAsPropertyHelper<string> _title;
                                
        public bool Enabled
        {
            get { return _enabled; }
            set { this.RaiseAndSetIfChanged(ref _enabled, value); }
        }

        public IconPath IconPath
        {
            get { return _iconPath; }
            set { this.RaiseAndSetIfChanged(ref _iconPath, value); }
        }

        public int Index
        {
            get { return _index; }
            set { this.RaiseAndSetIfChanged(ref _index, value); }
        }

        public int SectionIndex
        {
            get { return _sectionIndex; }
            set { this.RaiseAndSetIfChanged(ref _sectionIndex, value); }
        }
        
        public string DisplayTitle
        {
            get { return _displayTitle; }
            set { this.RaiseAndSetIfChanged(ref _displayTitle, value); }
        }

        public override string Title { get { return _title.Value; } }
        public override AbstractValidator<PrimaryNavigationMenuItem> Validator { get { return null; } }

        public ReactiveCommand<PrimaryNavigationMenuItem> SelectCommand { get; private set; }

        public PrimaryNavigationMenuItem() : this(null, new IconPath(), -1, false)
        {

        }

        public PrimaryNavigationMenuItem(string title) : this(title, new IconPath(), -1, true)
        {
            
        }

        public PrimaryNavigationMenuItem(string title, IconPath iconPath) : this(title, iconPath, -1, true)
        {
            
        }

        public PrimaryNavigationMenuItem(string title, int index) : this(title, new IconPath(), index, true)
        {
            
        }

        public PrimaryNavigationMenuItem(string title, IconPath iconPath, int index) : this(title, iconPath, index, true)
        {
            
        }

        public PrimaryNavigationMenuItem(string title, int index, bool enabled) : this(title, new IconPath(), index, enabled)
        {

        }

        public PrimaryNavigationMenuItem(string title, IconPath iconPath, int index, bool enabled)
        {
            Initialize(enabled, iconPath, index, title);
        }

        private void Initialize(bool enabled, IconPath iconPath, int index, string title)
        {
            // Enabled, IconPath and Index are written to their fields directly and raise no change
            // notifications, whereas DisplayTitle goes through its setter so Title's pipeline sees
            // it.
            this._enabled = enabled;
            this._iconPath = iconPath;
            this._index = index;
            this.DisplayTitle = title;
        }

        protected override void RegisterObservables()
        {
            this.SelectCommand = ReactiveCommand.CreateAsyncTask(_ => Task.FromResult(this));
            
            // Title follows every DisplayTitle change, starting from whatever _displayTitle holds
            // when this subscription is made.
            this.WhenAnyValue(vm => vm.DisplayTitle)
                .ToProperty(this, vm => vm.Title, out _title, this._displayTitle);
        }
    }

    /// <summary>
    /// A value type: reading IconPath from a menu item yields a copy, so calling SetIconPath on
    /// that copy leaves the item untouched; change a local copy and assign it back to raise the
    /// change.
    /// </summary>
    public struct IconPath
    {
        public string AndroidPath { get; set; }
        public string IOSPath { get; set; }

        public IconPath(string iosPath, string androidPath) : this()
        {
            this.AndroidPath = androidPath;
            this.IOSPath = iosPath;
        }

        /// <summary>
        /// Writes only the path for the chosen platform; the other path keeps its value.
        /// </summary>
        public void SetIconPath(string iconPath, bool isAndroid)
        {
            if(isAndroid)
                this.AndroidPath = iconPath;
            else
                this.IOSPath = iconPath;
        }
    }
}
