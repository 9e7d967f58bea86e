/*
 * A toolbar button that shows an image, and its hover image while the pointer is over it; its
 * command, enabled state and visibility follow its Props.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Golf.Core
{
    public class ToolbarImageButton : Button
    {
        /// <summary>
        /// Setting Props rebinds the button's Command, IsEnabled and Visibility to the new object
        /// through propsChanged.
        /// </summary>
        public static readonly DependencyProperty PropsProperty = DependencyProperty.Register(
            "Props", typeof(ImageButtonProps), typeof(ToolbarImageButton), new PropertyMetadata(null, propsChanged));

        /// <summary>
        /// Image and ImageHover share imageChanged, so a new source is shown at once, without
        /// waiting for the pointer to move.
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            "Image", typeof(ImageSource), typeof(ToolbarImageButton), new PropertyMetadata(null, imageChanged));

        public static readonly DependencyProperty ImageHoverProperty = DependencyProperty.Register(
            "ImageHover", typeof(ImageSource), typeof(ToolbarImageButton), new PropertyMetadata(null, imageChanged));

        /// <summary>
        /// This is the button's only content; Uniform stretch keeps the picture's aspect ratio
        /// inside the button.
        /// </summary>
        private readonly Image _image = new Image { Stretch = Stretch.Uniform };

        public ToolbarImageButton()
        {
            Content = _image;
            // Enter and leave both call showImage, which reads IsMouseOver to choose the image.
            MouseEnter += (s, e) => showImage();
            MouseLeave += (s, e) => showImage();
        }

        public ImageButtonProps Props
        {
            get => (ImageButtonProps)GetValue(PropsProperty);
            set => SetValue(PropsProperty, value);
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public ImageSource ImageHover
        {
            get => (ImageSource)GetValue(ImageHoverProperty);
            set => SetValue(ImageHoverProperty, value);
        }

        private void showImage()
        {
            // Without a hover image, Image stays shown while the pointer is over the button.
            _image.Source = IsMouseOver && ImageHover != null ? ImageHover : Image;
        }

        private static void imageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ToolbarImageButton)d).showImage();
        }

        private static void propsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (ToolbarImageButton)d;
            // Each binding's path is the dependency property's name, which matches a property of
            // ImageButtonProps; SetBinding replaces the binding the previous Props set.
            foreach (var property in new[] { CommandProperty, IsEnabledProperty, VisibilityProperty })
                BindingOperations.SetBinding(button, property, new Binding(property.Name) { Source = e.NewValue });
        }
    }
}
