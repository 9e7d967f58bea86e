/*
 * The base of the view models: property change notice, and what the navigator links to the view
 * (the view itself, its arguments, the close action and the Loaded / Closed commands).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Golf.Core
{
    public class BaseViewModel : INotifyPropertyChanged, IViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public object View { get; set; }

        public object Arguments { get; set; }

        public ICommand Loaded { get; set; }

        public ICommand Closed { get; set; }

        public Action CloseView { get; set; }

        public bool InDesignMode()
        {
            return LicenseManager.UsageMode == LicenseUsageMode.Designtime;
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Tells the view that every property may have changed.
        /// </summary>
        protected void UpdateAll()
        {
            OnPropertyChanged(string.Empty);
        }
    }
}
