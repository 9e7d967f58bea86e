/*
 * What a toolbar text button binds: an image button's properties plus whether it is the selected
 * one of its group (the current mode).
 */
namespace Golf.Core
{
    public class ToolbarTextButtonProps : ImageButtonProps
    {
        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
