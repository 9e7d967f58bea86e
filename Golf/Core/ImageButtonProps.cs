/*
 * What a toolbar image button binds: its command, whether it is enabled and whether it shows.
 * Buttons start visible and enabled.
 */
using System.Windows;
using System.Windows.Input;

namespace Golf.Core
{
    public class ImageButtonProps : BaseViewModel
    {
        private ICommand _command;
        private bool _isEnabled = true;
        private Visibility _visibility = Visibility.Visible;

        public ICommand Command
        {
            get => _command;
            set => SetProperty(ref _command, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public Visibility Visibility
        {
            get => _visibility;
            set => SetProperty(ref _visibility, value);
        }
    }
}
