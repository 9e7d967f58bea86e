/*
 * Holds one props object per 2D display mode and keeps exactly one of them selected. The
 * constructor picks the starting selection from the stored Draw2DMode. Each Select method, run
 * through its button's command, writes that mode's visibility flags to AppSetting, saves, flips
 * the three IsSelected values, then dispatches a redraw so the drawer reads the new flags.
 * Toolbar2DTextButton binds its own state to whichever props object it is given, and
 * Toolbar2DTextButtonProps raises the change notifications that keep the button and the view model
 * in step.
 */
using Golf.Apps;
using Golf.Bl.Acts;
using Golf.Core;
using BrisaVo.App;
using BrisaVo.App.Acts.Store;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Golf.Player._2D
{
    /// <summary>
    /// Holds the three exclusive 2D display-mode buttons and writes the chosen mode's visibility
    /// flags to settings.
    /// </summary>
    public class Painter2DViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved from Di only outside design mode and used only to dispatch Act.REDRAW after a
        /// mode's settings are saved.
        /// </summary>
        private readonly IDispatcher dispatcher;
        private Toolbar2DTextButtonProps feetMode;
        private Toolbar2DTextButtonProps coPMode;
        private Toolbar2DTextButtonProps feetTraceMode;

        /// <summary>
        /// Nothing is initialised in the designer, so the dispatcher and buttons stay null there.
        /// </summary>
        public Painter2DViewModel()
        {
            if (this.InDesignMode())
            {
                return;
            }
            this.dispatcher = Di.Get<IDispatcher>();
            AppSetting apps = AppSetting.Create();
            // Each button's command is assigned in the object initializer, so it is already set
            // when the props object is created.
            this.FeetMode = new Toolbar2DTextButtonProps
            {
                Command = new Command(this.SelectFeetMode)
            };
            // These repeat the defaults from the Props constructor, so all three buttons start
            // unselected and enabled until the switch below picks one.
            this.FeetMode.IsSelected = false;
            this.FeetMode.IsEnabled = true;
            this.CoPMode = new Toolbar2DTextButtonProps
            {
                Command = new Command(this.SelectCoPMode)
            };
            this.CoPMode.IsSelected = false;
            this.CoPMode.IsEnabled = true;
            this.FeetTraceMode = new Toolbar2DTextButtonProps
            {
                Command = new Command(this.SelectFeetTraceMode)
            };
            this.FeetTraceMode.IsSelected = false;
            this.FeetTraceMode.IsEnabled = true;
            // Draw2DMode 1, 2 and 3 select feet, CoP and feet-trace mode; any other stored value
            // leaves no button selected.
            switch (apps.Draw2DMode)
            {
                // Each case returns, which ends the constructor; nothing follows the switch, so
                // this acts the same as a break.
                case 1:
                    this.FeetMode.IsSelected = true;
                    return;
                case 2:
                    this.CoPMode.IsSelected = true;
                    return;
                case 3:
                    this.FeetTraceMode.IsSelected = true;
                    return;
            }
        }

        /// <summary>
        /// These setters raise no PropertyChanged, so swapping in a new props object is not
        /// announced to bindings; the view model only assigns them once, in the constructor.
        /// </summary>
        public Toolbar2DTextButtonProps FeetMode
        {
            get
            {
                return this.feetMode;
            }
            set
            {
                this.feetMode = value;
            }
        }

        public Toolbar2DTextButtonProps CoPMode
        {
            get
            {
                return this.coPMode;
            }
            set
            {
                this.coPMode = value;
            }
        }

        public Toolbar2DTextButtonProps FeetTraceMode
        {
            get
            {
                return this.feetTraceMode;
            }
            set
            {
                this.feetTraceMode = value;
            }
        }

        /// <summary>
        /// Each Select method writes a full set of flags, saves, updates the button states so
        /// exactly one is selected, then requests a redraw.
        /// </summary>
        private void SelectFeetMode()
        {
            // Every flag is set explicitly rather than left from the previous mode, so switching
            // modes in any order gives the same result; e.g. feet mode sets ShowHistoryPlayerCoG
            // false, so the drawer skips both the trace and the history point.
            AppSetting apps = AppSetting.Create();
            apps.Draw2DMode = 1;
            apps.ShowPlayerCoG = true;
            apps.ShowHistoryPlayerCoG = false;
            apps.ShowLegsCoG = true;
            apps.ShowLegsCoGLine = true;
            apps.ShowInsideLegCoG = true;
            apps.ShowInsideLegCoGLine = true;
            apps.Show2D = true;
            // Save runs before the REDRAW dispatch; the drawer builds its own AppSetting on each
            // draw, so the flags must already be written when it redraws.
            apps.Save();
            // IsSelected goes through SetProperty, so each button bound to these props through its
            // TwoWay binding shows the new selection.
            this.FeetMode.IsSelected = true;
            this.CoPMode.IsSelected = false;
            this.FeetTraceMode.IsSelected = false;
            this.dispatcher.Dispatch(Act.REDRAW);
        }

        private void SelectCoPMode()
        {
            AppSetting apps = AppSetting.Create();
            // CoP mode keeps only the player point, the history point and the trace; every leg
            // point and leg line is turned off.
            apps.Draw2DMode = 2;
            apps.ShowPlayerCoG = true;
            apps.ShowHistoryPlayerCoG = true;
            apps.ShowLegsCoG = false;
            apps.ShowLegsCoGLine = false;
            apps.ShowInsideLegCoG = false;
            apps.ShowInsideLegCoGLine = false;
            apps.Show2D = true;
            apps.Save();
            this.FeetMode.IsSelected = false;
            this.CoPMode.IsSelected = true;
            this.FeetTraceMode.IsSelected = false;
            this.dispatcher.Dispatch(Act.REDRAW);
        }

        /// <summary>
        /// Like feet mode but with the history point and trace on and the leg connecting line off.
        /// </summary>
        private void SelectFeetTraceMode()
        {
            AppSetting apps = AppSetting.Create();
            apps.Draw2DMode = 3;
            apps.ShowPlayerCoG = true;
            apps.ShowHistoryPlayerCoG = true;
            apps.ShowLegsCoG = true;
            apps.ShowLegsCoGLine = false;
            apps.ShowInsideLegCoG = true;
            apps.ShowInsideLegCoGLine = true;
            apps.Show2D = true;
            apps.Save();
            this.FeetMode.IsSelected = false;
            this.CoPMode.IsSelected = false;
            this.FeetTraceMode.IsSelected = true;
            this.dispatcher.Dispatch(Act.REDRAW);
        }
    }
    /// <summary>
    /// Binds its IsSelected, IsEnabled, Command and Visibility to the same properties of its Props,
    /// both ways.
    /// </summary>
    public class Toolbar2DTextButton : Button
    {
        /// <summary>
        /// Every binding uses the button itself as Source with a path through Props, so replacing
        /// Props through its dependency property re-points all four bindings to the new object.
        /// </summary>
        public Toolbar2DTextButton()
        {
            Binding isSelectedBinding = new Binding
            {
                Source = this,
                Path = new PropertyPath("Props.IsSelected", new object[0]),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            // TwoWay means a change to the button's IsSelected is also written back to
            // Props.IsSelected, not only the other way.
            BindingOperations.SetBinding(this, Toolbar2DTextButton.IsSelectedProperty, isSelectedBinding);
            Binding isEnabledBinding = new Binding
            {
                Source = this,
                Path = new PropertyPath("Props.IsEnabled", new object[0]),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            // Binding the inherited IsEnabled property here replaces any value set directly on the
            // button, as long as the binding holds.
            BindingOperations.SetBinding(this, Button.IsEnabledProperty, isEnabledBinding);
            Binding commandBinding = new Binding
            {
                Source = this,
                Path = new PropertyPath("Props.Command", new object[0]),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            // Props.Command raises no change notification, so the button takes the command present
            // when Props is set and misses a later reassignment.
            BindingOperations.SetBinding(this, Button.CommandProperty, commandBinding);
            Binding visibilityBinding = new Binding
            {
                Source = this,
                Path = new PropertyPath("Props.Visibility", new object[0]),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            BindingOperations.SetBinding(this, Button.VisibilityProperty, visibilityBinding);
        }

        /// <summary>
        /// Button has no selection state of its own, and nothing in this class reacts to this
        /// value; it only holds what the binding supplies.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(Toolbar2DTextButton), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// The default value object is one shared instance for every button that never sets Props.
        /// </summary>
        public static readonly DependencyProperty PropsProperty = DependencyProperty.Register("Props", typeof(Toolbar2DTextButtonProps), typeof(Toolbar2DTextButton), new FrameworkPropertyMetadata(new Toolbar2DTextButtonProps()));

        public bool IsSelected
        {
            get
            {
                return (bool)base.GetValue(Toolbar2DTextButton.IsSelectedProperty);
            }
            set
            {
                base.SetValue(Toolbar2DTextButton.IsSelectedProperty, value);
            }
        }

        public Toolbar2DTextButtonProps Props
        {
            get
            {
                return (Toolbar2DTextButtonProps)base.GetValue(Toolbar2DTextButton.PropsProperty);
            }
            set
            {
                base.SetValue(Toolbar2DTextButton.PropsProperty, value);
            }
        }
    }
    /// <summary>
    /// A notifying state holder shared by one view-model entry and the button bound to it; the view
    /// model writes IsSelected, and the button reads all four values.
    /// </summary>
    public class Toolbar2DTextButtonProps : BaseViewModel
    {
        private Visibility visibility;
        private bool isEnabled;
        private bool isSelected;
        private System.Windows.Input.ICommand command;

        /// <summary>
        /// Buttons start visible and enabled; IsSelected defaults to false.
        /// </summary>
        public Toolbar2DTextButtonProps()
        {
            this.Visibility = Visibility.Visible;
            this.IsEnabled = true;
        }

        public Visibility Visibility
        {
            get
            {
                return this.visibility;
            }
            set
            {
                // Each setter passes its property name to SetProperty, matching the Props.* paths
                // the button binds to.
                base.SetProperty<Visibility>(ref this.visibility, value, "Visibility");
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                base.SetProperty<bool>(ref this.isEnabled, value, "IsEnabled");
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                base.SetProperty<bool>(ref this.isSelected, value, "IsSelected");
            }
        }

        /// <summary>
        /// Setting Command raises no change notification, so it must be assigned before any binding
        /// reads it.
        /// </summary>
        public System.Windows.Input.ICommand Command
        {
            get
            {
                return this.command;
            }
            set
            {
                this.command = value;
            }
        }
    }
}
