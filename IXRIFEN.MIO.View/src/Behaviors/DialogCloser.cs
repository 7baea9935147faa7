using System.Windows;

namespace IXRIFEN.MIO.View.Behaviors
{
    /// <summary>
    /// Closes a window when its view model's CloseSignal turns true, so that the dialog that CustomDialogService shows
    /// returns: <c>b:DialogCloser.CloseSignal="{Binding CloseSignal}"</c> on the window.
    /// </summary>
    public static class DialogCloser
    {
        public static readonly DependencyProperty CloseSignalProperty = DependencyProperty.RegisterAttached("CloseSignal", typeof(bool),
            typeof(DialogCloser), new PropertyMetadata(false, OnCloseSignalChanged));

        public static bool GetCloseSignal(DependencyObject window)
        {
            return (bool)window.GetValue(CloseSignalProperty);
        }

        public static void SetCloseSignal(DependencyObject window, bool value)
        {
            window.SetValue(CloseSignalProperty, value);
        }

        private static void OnCloseSignalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Two windows can share a view model (a confirmation over its dialog); one that is closed already is left.
            if ((bool)e.NewValue && d is Window window && window.IsVisible)
            {
                window.Close();
            }
        }
    }
}
