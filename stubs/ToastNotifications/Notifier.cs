// Stand-in for the ToastNotifications package (not served here), written from the program's
// calls: a Notifier shows each message in a small window at a corner of the parent window for
// the configured lifetime, at most the configured number at once.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ToastNotifications.Core;
using ToastNotifications.Lifetime;
using ToastNotifications.Position;

namespace ToastNotifications
{
    public class NotifierConfiguration
    {
        public DisplayOptions DisplayOptions { get; } = new DisplayOptions();
        public WindowPositionProvider PositionProvider { get; set; }
        public TimeAndCountBasedLifetimeSupervisor LifetimeSupervisor { get; set; }
        public Dispatcher Dispatcher { get; set; }
    }

    public class Notifier : IDisposable
    {
        private readonly NotifierConfiguration cfg = new NotifierConfiguration();
        private readonly List<NotificationBase> shown = new List<NotificationBase>();

        public Notifier(Action<NotifierConfiguration> configure)
        {
            configure(cfg);
        }

        internal void Show(string message, Brush background, MessageOptions options)
        {
            Dispatcher dispatcher = cfg.Dispatcher ?? Application.Current?.Dispatcher;
            dispatcher?.BeginInvoke(new Action(() =>
            {
                int max = cfg.LifetimeSupervisor?.MaximumCount ?? int.MaxValue;
                while (shown.Count >= max) shown[0].Close();

                var notification = new NotificationBase(message, background, options, cfg.DisplayOptions);
                notification.Closed += () => { shown.Remove(notification); Arrange(); };
                shown.Add(notification);
                notification.Open();
                Arrange();

                if (cfg.LifetimeSupervisor != null)
                {
                    var timer = new DispatcherTimer { Interval = cfg.LifetimeSupervisor.Lifetime };
                    timer.Tick += (s, e) =>
                    {
                        if (options != null && options.FreezeOnMouseEnter && notification.IsMouseOver) return;
                        timer.Stop();
                        notification.Close();
                    };
                    timer.Start();
                }
            }));
        }

        /// <summary>Stacks the open notifications upwards from the configured corner.</summary>
        private void Arrange()
        {
            double offset = 0;
            for (int i = shown.Count - 1; i >= 0; i--)
            {
                Point p = cfg.PositionProvider != null
                    ? cfg.PositionProvider.GetPosition(shown[i].Width, shown[i].ActualHeight, offset)
                    : new Point(SystemParameters.WorkArea.Right - shown[i].Width, SystemParameters.WorkArea.Bottom - shown[i].ActualHeight - offset);
                shown[i].Left = p.X;
                shown[i].Top = p.Y;
                offset += shown[i].ActualHeight + 5;
            }
        }

        public void Dispose()
        {
            foreach (var n in shown.ToArray()) n.Close();
        }
    }
}

namespace ToastNotifications.Core
{
    public class DisplayOptions
    {
        public double Width { get; set; } = 250;
        public bool TopMost { get; set; }
    }

    public class MessageOptions
    {
        public double FontSize { get; set; } = 14;
        public bool FreezeOnMouseEnter { get; set; }
        public bool ShowCloseButton { get; set; }
        public Action<NotificationBase> NotificationClickAction { get; set; }
    }

    /// <summary>One message on screen: a borderless window that closes on request.</summary>
    public class NotificationBase
    {
        private readonly Window window;
        private bool closed;

        internal event Action Closed;

        internal NotificationBase(string message, Brush background, MessageOptions options, DisplayOptions display)
        {
            var text = new TextBlock
            {
                Text = message,
                TextWrapping = TextWrapping.Wrap,
                Foreground = Brushes.White,
                FontSize = options?.FontSize ?? 14,
                Margin = new Thickness(8)
            };
            var panel = new DockPanel();
            if (options != null && options.ShowCloseButton)
            {
                var close = new Button { Content = "✕", Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Top };
                close.Click += (s, e) => Close();
                DockPanel.SetDock(close, Dock.Right);
                panel.Children.Add(close);
            }
            panel.Children.Add(text);

            window = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = display.TopMost,
                Width = display.Width,
                SizeToContent = SizeToContent.Height,
                Background = background,
                Content = panel
            };
            window.MouseLeftButtonUp += (s, e) => options?.NotificationClickAction?.Invoke(this);
            window.Closed += (s, e) => { closed = true; Closed?.Invoke(); };
        }

        internal double Width => window.Width;
        internal double ActualHeight => window.ActualHeight;
        internal bool IsMouseOver => window.IsMouseOver;
        internal double Left { set => window.Left = value; }
        internal double Top { set => window.Top = value; }

        internal void Open()
        {
            window.Show();
        }

        public void Close()
        {
            if (!closed) window.Close();
        }
    }
}

namespace ToastNotifications.Position
{
    public enum Corner
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    public class WindowPositionProvider
    {
        private readonly Window parentWindow;
        private readonly Corner corner;
        private readonly double offsetX;
        private readonly double offsetY;

        public WindowPositionProvider(Window parentWindow, Corner corner, double offsetX, double offsetY)
        {
            this.parentWindow = parentWindow;
            this.corner = corner;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
        }

        /// <summary>Top-left point of a notification of the given size, stacked by the given offset.</summary>
        internal Point GetPosition(double width, double height, double stack)
        {
            Rect area = parentWindow != null && parentWindow.IsVisible
                ? new Rect(parentWindow.Left, parentWindow.Top, parentWindow.ActualWidth, parentWindow.ActualHeight)
                : SystemParameters.WorkArea;
            bool right = corner == Corner.TopRight || corner == Corner.BottomRight;
            bool bottom = corner == Corner.BottomLeft || corner == Corner.BottomRight;
            double x = right ? area.Right - width - offsetX : area.Left + offsetX;
            double y = bottom ? area.Bottom - height - offsetY - stack : area.Top + offsetY + stack;
            return new Point(x, y);
        }
    }
}

namespace ToastNotifications.Lifetime
{
    public class MaximumNotificationCount
    {
        internal int Count { get; private set; }

        public static MaximumNotificationCount FromCount(int count)
        {
            return new MaximumNotificationCount { Count = count };
        }
    }

    public class TimeAndCountBasedLifetimeSupervisor
    {
        internal TimeSpan Lifetime { get; }
        internal int MaximumCount { get; }

        public TimeAndCountBasedLifetimeSupervisor(TimeSpan notificationLifetime, MaximumNotificationCount maximumNotificationCount)
        {
            Lifetime = notificationLifetime;
            MaximumCount = maximumNotificationCount.Count;
        }
    }
}

namespace ToastNotifications.Lifetime.Clear
{
}

namespace ToastNotifications.Messages
{
    using ToastNotifications.Core;

    /// <summary>
    /// In this stub, each of the four messages can only be shown with a MessageOptions argument,
    /// unlike the ToastNotifications package, which also has overloads taking only the message.
    /// </summary>
    public static class NotifierExtensions
    {
        public static void ShowInformation(this Notifier notifier, string message, MessageOptions options)
        {
            notifier.Show(message, Brushes.SteelBlue, options);
        }

        public static void ShowWarning(this Notifier notifier, string message, MessageOptions options)
        {
            notifier.Show(message, Brushes.DarkOrange, options);
        }

        public static void ShowError(this Notifier notifier, string message, MessageOptions options)
        {
            notifier.Show(message, Brushes.Firebrick, options);
        }

        public static void ShowSuccess(this Notifier notifier, string message, MessageOptions options)
        {
            notifier.Show(message, Brushes.SeaGreen, options);
        }
    }
}
