using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValroNix.Core.Areas.Common.ViewModels
{
    /// <summary>
    /// Base of every view model: change notification, and the busy state with its activity text
    /// that the pages show while work runs.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool _isBusy;
        private string _activityText = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string ActivityText
        {
            get => _activityText;
            set => SetProperty(ref _activityText, value);
        }

        /// <summary>
        /// Stores the value and raises a change only when it differs from the current one.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
