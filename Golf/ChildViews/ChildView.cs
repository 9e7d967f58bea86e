/*
 * A titled panel on the shell's Space canvas. The title sits on top (on the left for the side and
 * bottom panels) unless hidden; the content a performer or a view hands it goes into InnerContent.
 * The arranger moves and sizes it (a size below zero, on a very small window, counts as zero);
 * Maximize fills the canvas until Reset puts it back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrisaVo.Model;
using Golf.Extensions;

namespace Golf.ChildViews
{
    public class ChildView : UserControl, IChildView
    {
        private SizeLocation _sizeLocation;

        public ChildView(string title, ChildViewProportion proportion, int sortIndex, bool topHorizontal, bool hideTitle)
        {
            Title = title;
            Proportion = proportion;
            SortIndex = sortIndex;
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);

            TitleControl = new ContentControl
            {
                Content = title,
                Margin = new Thickness(4, 2, 4, 2),
                FontWeight = FontWeights.Bold,
                Visibility = (!hideTitle).ToVisibility()
            };
            InnerContent = new ContentControl();

            var panel = new DockPanel();
            DockPanel.SetDock(TitleControl, topHorizontal ? Dock.Top : Dock.Left);
            panel.Children.Add(TitleControl);
            panel.Children.Add(InnerContent);
            Content = panel;
        }

        public ContentControl TitleControl { get; }

        public ContentControl InnerContent { get; }

        public ChildViewProportion Proportion { get; }

        public int SortIndex { get; }

        public string Title { get; }

        public bool IsMaximized { get; private set; }

        public void Hold(ContentControl control)
        {
            InnerContent.Content = control;
        }

        public void Maximize()
        {
            if (!(Parent is FrameworkElement canvas))
                return;

            IsMaximized = true;
            Panel.SetZIndex(this, 1);
            place(0, 0, canvas.ActualWidth, canvas.ActualHeight);
        }

        public void Minimize()
        {
            ChangeVisibility(false);
        }

        public void Reset()
        {
            IsMaximized = false;
            Panel.SetZIndex(this, 0);
            ChangeVisibility(true);
            if (_sizeLocation != null)
                ChangeSizeLocation(_sizeLocation);
        }

        public void ChangeSizeLocation(SizeLocation toSizeLocation)
        {
            _sizeLocation = toSizeLocation;
            if (!IsMaximized)
                place(toSizeLocation.Location.X, toSizeLocation.Location.Y, toSizeLocation.Size.Width, toSizeLocation.Size.Height);
        }

        public bool ChangeVisibility(bool isVisible)
        {
            var visibility = isVisible.ToVisibility();
            if (Visibility == visibility)
                return false;

            Visibility = visibility;
            return true;
        }

        private void place(double left, double top, double width, double height)
        {
            Canvas.SetLeft(this, left);
            Canvas.SetTop(this, top);
            Width = Math.Max(0, width);
            Height = Math.Max(0, height);
        }
    }
}
