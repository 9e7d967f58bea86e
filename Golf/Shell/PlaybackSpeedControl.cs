/*
 * A playback speed selector made of four image buttons. Each button's props carry a command that
 * passes one PlaybackSpeed value to the control's Command. When Speed changes, the button of the
 * new speed is disabled and the other three are enabled. The control does not switch speed itself;
 * whoever handles Command must feed the new value back into Speed.
 */
using Golf.Core;
using Golf.Player;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Golf.Shell
{
    public class PlaybackSpeedControl : ContentControl
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command", typeof(ICommand), typeof(PlaybackSpeedControl),
            new FrameworkPropertyMetadata());

        /// <summary>
        /// The callback runs only when the value changes. Because the default is FullSpeed, all
        /// four buttons stay enabled until Speed is set to a different value.
        /// </summary>
        public static readonly DependencyProperty SpeedProperty = DependencyProperty.Register(
            "Speed", typeof(int), typeof(PlaybackSpeedControl),
            new FrameworkPropertyMetadata(PlaybackSpeed.FullSpeed, new PropertyChangedCallback(speedWasChanged)));

        /// <summary>
        /// Props18 sends EighthSpeed, Props14 QuarterSpeed, Props12 HalfSpeed and Props11
        /// FullSpeed, as wired in the constructor.
        /// </summary>
        public static readonly DependencyProperty Props18Property = DependencyProperty.Register(
            "Props18", typeof(ImageButtonProps), typeof(PlaybackSpeedControl),
            new FrameworkPropertyMetadata(new ImageButtonProps()));

        public static readonly DependencyProperty Props14Property = DependencyProperty.Register(
            "Props14", typeof(ImageButtonProps), typeof(PlaybackSpeedControl),
            new FrameworkPropertyMetadata(new ImageButtonProps()));

        public static readonly DependencyProperty Props12Property = DependencyProperty.Register(
            "Props12", typeof(ImageButtonProps), typeof(PlaybackSpeedControl),
            new FrameworkPropertyMetadata(new ImageButtonProps()));

        public static readonly DependencyProperty Props11Property = DependencyProperty.Register(
            "Props11", typeof(ImageButtonProps), typeof(PlaybackSpeedControl),
            new FrameworkPropertyMetadata(new ImageButtonProps()));

        /// <summary>
        /// Receives the chosen speed as an int parameter. It must be set before any button is
        /// clicked, because the button commands call it directly.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public int Speed
        {
            get { return (int)GetValue(SpeedProperty); }
            set { SetValue(SpeedProperty, value); }
        }

        public ImageButtonProps Props18
        {
            get { return (ImageButtonProps)GetValue(Props18Property); }
            set { SetValue(Props18Property, value); }
        }

        public ImageButtonProps Props14
        {
            get { return (ImageButtonProps)GetValue(Props14Property); }
            set { SetValue(Props14Property, value); }
        }

        public ImageButtonProps Props12
        {
            get { return (ImageButtonProps)GetValue(Props12Property); }
            set { SetValue(Props12Property, value); }
        }

        public ImageButtonProps Props11
        {
            get { return (ImageButtonProps)GetValue(Props11Property); }
            set { SetValue(Props11Property, value); }
        }

        public PlaybackSpeedControl()
        {
            // Each control takes buttons of its own, not the one default object that the properties share.
            this.Props11 = new ImageButtonProps();
            this.Props12 = new ImageButtonProps();
            this.Props14 = new ImageButtonProps();
            this.Props18 = new ImageButtonProps();

            // The lambda reads this.Command at click time, so a Command bound after construction
            // still receives the value.
            this.Props11.Command = new Command(() =>
            {
                this.Command.Execute(PlaybackSpeed.FullSpeed);
            });

            this.Props12.Command = new Command(() =>
            {
                this.Command.Execute(PlaybackSpeed.HalfSpeed);
            });

            this.Props14.Command = new Command(() =>
            {
                this.Command.Execute(PlaybackSpeed.QuarterSpeed);
            });

            this.Props18.Command = new Command(() =>
            {
                this.Command.Execute(PlaybackSpeed.EighthSpeed);
            });
        }

        private static void speedWasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlaybackSpeedControl control = (PlaybackSpeedControl)d;
            int value = (int)e.NewValue;

            // For example, setting Speed to HalfSpeed disables only Props12. A value matching no
            // constant enables all four buttons.
            control.Props18.IsEnabled = (value != PlaybackSpeed.EighthSpeed);
            control.Props14.IsEnabled = (value != PlaybackSpeed.QuarterSpeed);
            control.Props12.IsEnabled = (value != PlaybackSpeed.HalfSpeed);
            control.Props11.IsEnabled = (value != PlaybackSpeed.FullSpeed);
        }
    }
}
