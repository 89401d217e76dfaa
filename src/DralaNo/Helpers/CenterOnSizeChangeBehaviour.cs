/*
 * Attached bool property that keeps a window vertically centred in the screen work area as the
 * window grows taller. On a Window, setting it true adds the SizeChanged handler and setting it
 * false removes it. On a UserControl, any change of the value hooks Loaded. That handler finds the
 * hosting window once the control is in a window, attaches the same SizeChanged handler to it and
 * then unhooks itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace DralaNo.Helpers
{
    public static class CenterOnSizeChangeBehaviour
    {
        public static readonly DependencyProperty CenterOnSizeChangeProperty = DependencyProperty.RegisterAttached("CenterOnSizeChange", typeof(bool), typeof(CenterOnSizeChangeBehaviour),
new UIPropertyMetadata(false, OnCenterOnSizeChangePropertyChanged));

        public static bool GetCenterOnSizeChange(DependencyObject obj)
        {
            return (bool)obj.GetValue(CenterOnSizeChangeProperty);
        }

        public static void SetCenterOnSizeChange(DependencyObject obj, bool value)
        {
            obj.SetValue(CenterOnSizeChangeProperty, value);
        }

        private static void OnCenterOnSizeChangePropertyChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs args)
        {
            Window window = dpo as Window;
            if (window == null)
            {
                UserControl usercontrol = dpo as UserControl;
                if (usercontrol != null)
                    usercontrol.Loaded += Uc_Loaded;
            }

            if (window != null)
            {
                if ((bool)args.NewValue)
                    window.SizeChanged += OnWindowSizeChanged;
                else
                    window.SizeChanged -= OnWindowSizeChanged;
            }
        }

        private static void Uc_Loaded(object sender, RoutedEventArgs e)
        {
            ((UserControl)sender).Loaded -= Uc_Loaded;
            // Null when the control is not hosted in a window, and then no handler is attached.
            Window wn = Window.GetWindow(sender as DependencyObject);
            if (wn != null)
            {
                wn.SizeChanged += OnWindowSizeChanged;
            }
        }

        private static void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Window window = (Window)sender;
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            // Only calculate a new position if the window becomes taller (to ensure the top of
            // the window remains visible)
            if (e.PreviousSize.Height < e.NewSize.Height)
            {
                // Only the vertical position changes. With a work area 1040 high at top 0 and a
                // window 600 high, Top becomes 220.
                window.Top = ((SystemParameters.WorkArea.Height - window.ActualHeight) / 2) + SystemParameters.WorkArea.Top;
            }
        }
    }
}
