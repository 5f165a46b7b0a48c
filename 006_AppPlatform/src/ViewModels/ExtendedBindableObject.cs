using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace App.Platform.ViewModels
{
    /// <summary>
    /// Base for bindable models: a changed property raises PropertyChanged.
    /// </summary>
    public class ExtendedBindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged; returns false when the value is unchanged.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
