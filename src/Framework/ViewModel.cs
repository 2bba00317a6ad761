using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AlriRex.Framework
{
    /// <summary>
    /// Base class of the page view models. A property set through SetProperty notifies the views
    /// and marks the configuration as having pending changes.
    /// </summary>
    public abstract class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Set once the page's Init has built its commands and lists.
        /// </summary>
        public bool AlreadyInitialized { get; set; }

        /// <summary>
        /// Stores the value when it differs from the field, notifies the views and sets
        /// PendingChanges. Returns false when the value was equal and nothing changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(propertyName);
            VELVETRAConfigData.Obj.PendingChanges = true;
            return true;
        }

        /// <summary>
        /// Tells the views that the property has a new value.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
