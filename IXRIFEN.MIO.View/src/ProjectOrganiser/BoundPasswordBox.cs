/*
 * Attached properties that let a PasswordBox's text take part in data binding. Setting Attach to
 * true subscribes PasswordChanged, which copies each edit into the attached Password property. A
 * change to Password coming from the bound source goes the other way, into the box's own Password.
 * The private IsUpdating flag tells the two directions apart, so an edit made in the box is not
 * written back into it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.ProjectOrganiser
{
    public class BoundPasswordBox
    {
        public static readonly DependencyProperty PasswordProperty =
        DependencyProperty.RegisterAttached("Password",
        typeof(string), typeof(BoundPasswordBox),
        new FrameworkPropertyMetadata(string.Empty,
        new PropertyChangedCallback(OnPasswordPropertyChanged)));

        /// <summary>
        /// The Attach callback removes the handler when the old value was true and adds it when the
        /// new value is true, so true to false detaches and false to true attaches.
        /// </summary>
        public static readonly DependencyProperty AttachProperty =
        DependencyProperty.RegisterAttached("Attach", typeof(bool),
        typeof(BoundPasswordBox), new PropertyMetadata(false, Attach));

        /// <summary>
        /// Private flag that is true only while PasswordChanged is pushing the box's text into the
        /// Password attached property.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty =
        DependencyProperty.RegisterAttached("IsUpdating", typeof(bool),
        typeof(BoundPasswordBox));


        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }
        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }
        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }
        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            // The handler is removed while Password is assigned, so that assignment does not raise
            // PasswordChanged and call SetPassword again from inside this callback; it is added
            // back afterwards.
            passwordBox.PasswordChanged -= PasswordChanged;

            // When IsUpdating is set, the new value came from the box itself, so it is not
            // assigned back to the box.
            if (!GetIsUpdating(passwordBox))
            {
                passwordBox.Password = (string)e.NewValue;
            }
            passwordBox.PasswordChanged += PasswordChanged;
        }

        private static void Attach(DependencyObject sender,
        DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;

            if (passwordBox == null)
                return;

            // Removing before adding keeps one subscription per box, even if Attach is set more
            // than once.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }

            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        public ICommand ApplyCommand { get; set; }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            // IsUpdating is raised before SetPassword so that OnPasswordPropertyChanged, which
            // runs inside SetPassword when the value differs, leaves the box alone; it is cleared
            // right after.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
        }
    }
}
