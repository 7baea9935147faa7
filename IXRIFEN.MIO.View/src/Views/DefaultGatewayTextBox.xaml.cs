/*
 * Splits a dotted four-part address across four masked segment boxes and keeps them in step with a
 * two-way bindable Address string. Writing Address splits the string on dots into the boxes, and
 * any text change in a box rebuilds Address from all four. The key, text, paste and focus handlers
 * share one pattern: they find the focused segment, check or move the caret, and move focus
 * between boxes. Segment values are range-checked as digits are typed and again when a box loses
 * focus. Out-of-range input is refused, cut or cleared, and a message box explains why.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using C1.WPF;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Services;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    ///     Interaction logic for DefaultGatewayTextBox.xaml
    /// </summary>
    public partial class DefaultGatewayTextBox
    {
        /// <summary>
        /// Holds the boxes from first to last; MoveFocusToPreviousSegment finds the target box by
        /// its index in this list, so the order must match the tab order.
        /// </summary>
        private readonly List<TextBox> segments = new List<TextBox>();
        /// <summary>
        /// Holds the top-row and numpad digits; PreviewKeyDown takes the last character of the key
        /// name, so both D7 and NumPad7 give "7".
        /// </summary>
        private static readonly List<Key> digitKeys = new List<Key>
        {
            Key.D0, Key.D1, Key.D2, Key.D3, Key.D4, Key.D5, Key.D6, Key.D7, Key.D8, Key.D9,
            Key.NumPad9,Key.NumPad8, Key.NumPad7, Key.NumPad6, Key.NumPad5,Key.NumPad4,Key.NumPad3, Key.NumPad2, Key.NumPad1, Key.NumPad0
        };

        private static readonly List<Key> moveForwardKeys = new List<Key>
        {
            Key.Right
        };

        private static readonly List<Key> moveBackwardKeys = new List<Key>
        {
            Key.Left
        };

        /// <summary>
        /// Tab and Delete are let through by the final else branch in UIElement_OnPreviewKeyDown;
        /// all other unlisted keys are blocked there.
        /// </summary>
        private static readonly List<Key> otherAllowedKeys = new List<Key>
        {
            Key.Tab,
            Key.Delete
        };

        /// <summary>
        /// Binds two-way by default, so a bound source receives the address rebuilt in
        /// TextBoxBase_OnTextChanged; AddressChanged pushes outside changes into the boxes.
        /// </summary>
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            "Address", typeof(string), typeof(DefaultGatewayTextBox), new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = AddressChanged
            });

        /// <summary>
        /// Registered under the name "ForeColor" as a colour string; ForecolorChanged turns it into
        /// a brush for each box, which also covers bindings that set the value without going
        /// through the CLR setter.
        /// </summary>
        public static readonly DependencyProperty ForecolorProperty = DependencyProperty.Register(
            "ForeColor", typeof(string), typeof(DefaultGatewayTextBox), new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = ForecolorChanged
            });

        /// <summary>
        /// True only while AddressChanged writes the boxes, so TextBoxBase_OnTextChanged does not
        /// put a half-updated address back into Address between the four writes.
        /// </summary>
        private bool suppressAddressUpdate;

        private ICustomDialogService customDialogService;

        /// <summary>
        /// Fills the segments list after InitializeComponent, so the named boxes exist by the time
        /// they are added.
        /// </summary>
        public DefaultGatewayTextBox()
        {
            InitializeComponent();

            this.segments.Add(FirstSegment);
            this.segments.Add(SecondSegment);
            this.segments.Add(ThirdSegment);
            this.segments.Add(LastSegment);

            this.Loaded += DefaultGatewayTextBox_Loaded;
            // Every message the validation handlers show goes through this service.
            customDialogService = new CustomDialogService();
        }

        private void DefaultGatewayTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            FirstSegment.Focus();
        }

        public string Address
        {
            get => (string)this.GetValue(AddressProperty);
            set => this.SetValue(AddressProperty, value);
        }

        private static void AddressChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            // A null new value leaves the boxes unchanged. An empty string splits into one empty
            // part, so all four boxes are cleared. "10.1" fills the first two boxes and clears the
            // last two.
            var ipAddressTextBox = dependencyObject as DefaultGatewayTextBox;
            string newAddress = e.NewValue as string;

            if (newAddress != null && ipAddressTextBox != null)
            {
                ipAddressTextBox.suppressAddressUpdate = true;

                // Parts beyond the fourth are ignored; segments without a matching part are cleared.
                string[] addressSegments = newAddress.Split('.');
                for (int i = 0; i < ipAddressTextBox.segments.Count; i++)
                {
                    ipAddressTextBox.segments[i].Text = i < addressSegments.Length ? addressSegments[i] : string.Empty;
                }

                ipAddressTextBox.suppressAddressUpdate = false;
            }
        }


        /// <summary>
        /// The setter stores the string and also sets each box's brush at once; a string
        /// BrushConverter cannot parse makes ConvertFromString throw.
        /// </summary>
        public string ForeColor
        {
            get
            {
                return (string)this.GetValue(ForecolorProperty);
            }
            set
            {
                this.SetValue(ForecolorProperty, value);
                this.FirstSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(value);
                this.SecondSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(value);
                this.ThirdSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(value);
                this.LastSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(value);
            }

        }

        /// <summary>
        /// Converts the new value's ToString() result once per box; a null value leaves the current
        /// brushes alone, and the catch rethrows, so a conversion error still reaches the caller.
        /// </summary>
        private static void ForecolorChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var ipAddressTextBox = dependencyObject as DefaultGatewayTextBox;
                object newColor = e.NewValue;
                if (newColor != null)
                {
                    ipAddressTextBox.FirstSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(newColor.ToString());
                    ipAddressTextBox.SecondSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(newColor.ToString());
                    ipAddressTextBox.ThirdSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(newColor.ToString());
                    ipAddressTextBox.LastSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(newColor.ToString());
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Works in two stages. First, a digit typed with no text selected is inserted at the caret
        /// on a trial basis, and the result is range-checked for that box. Second, the key is sent
        /// to navigation or blocked. Example: FirstSegment holds "22" with the caret at 2, and 5 is
        /// pressed: "225" is above 223, so the key is swallowed and a message is shown. Typing 1 at
        /// caret 0 of "27" gives 127, which passes the 1–223 test but then meets the 127 check.
        /// </summary>
        private void UIElement_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;


            // Only boxes with fewer than three characters are range-checked; a full box is handled
            // by ShouldCancelDigitKeyPress below.
            if (digitKeys.Contains(e.Key) && currentTextBox.Text?.Length < 3)
            {
                int candidateValue;

                // When text is selected, the typed digit replaces it without this check, so the
                // LostFocus handlers are the only range check for that case.
                if (string.IsNullOrEmpty(currentTextBox.SelectedText))
                {
                    // The trial value comes from the sender's text with the digit inserted at the
                    // focused box's caret. If parsing fails, the empty statement lets the key go
                    // on to the second stage unchecked.
                    if (!int.TryParse(((TextBox)sender as C1MaskedTextBox).Text.Insert(currentTextBox.CaretIndex, e.Key.ToString().Substring(e.Key.ToString().Length - 1, 1)), out candidateValue)) ;
                    else if (currentTextBox.Name == "FirstSegment")
                    {
                        if (candidateValue < 1 || candidateValue > 223)
                        {
                            e.Handled = true;
                            this.customDialogService.ShowMessageBox(Properties.Resources.ValueBetween1_223, string.Empty, MIOMessageBoxButtons.Ok, false);
                            return;
                        }
                        if (candidateValue == 127)
                        {
                            e.Handled = true;
                            this.customDialogService.ShowMessageBox(Properties.Resources.IPAddressNotValid, string.Empty, MIOMessageBoxButtons.Ok, false);
                            return;
                        }
                    }
                    else if (currentTextBox.Name == "SecondSegment")
                    {
                        if (candidateValue < 0 || candidateValue > 255)
                        {
                            e.Handled = true;
                            this.customDialogService.ShowMessageBox(Properties.Resources.ValueBetween0_255, string.Empty, MIOMessageBoxButtons.Ok, false);
                            return;
                        }
                    }
                    else if (currentTextBox.Name == "ThirdSegment")
                    {
                        if (candidateValue < 0 || candidateValue > 255)
                        {
                            e.Handled = true;
                            this.customDialogService.ShowMessageBox(Properties.Resources.ValueBetween0_255, string.Empty, MIOMessageBoxButtons.Ok, false);
                            return;
                        }
                    }
                    else if (currentTextBox.Name == "LastSegment")
                    {
                        // The check runs on every digit, so in LastSegment a first digit of 0 is
                        // refused. Typing "2", "5", "5" passes 2 and 25 but refuses 255.
                        if (candidateValue < 1 || candidateValue > 254)
                        {
                            e.Handled = true;
                            this.customDialogService.ShowMessageBox(Properties.Resources.ValueBetween1_254, string.Empty, MIOMessageBoxButtons.Ok, false);
                            return;
                        }
                    }

                }
            }
            // A digit counts only when no modifier is held; Shift+5 falls to the last branch and
            // is blocked.
            if (digitKeys.Contains(e.Key) && Keyboard.Modifiers == ModifierKeys.None)
            {
                // A full box (three characters, caret at 3, no selection) swallows the digit;
                // HandleDigitPress then moves focus on, so the extra digit is dropped and not
                // carried into the next box.
                e.Handled = ShouldCancelDigitKeyPress();
                HandleDigitPress();
            }
            else if (moveBackwardKeys.Contains(e.Key))
            {
                // Left at caret 0 is swallowed and jumps to the end of the previous box; elsewhere
                // it moves the caret as usual.
                e.Handled = ShouldCancelBackwardKeyPress();
                HandleBackwardKeyPress();
            }
            else if (moveForwardKeys.Contains(e.Key))
            {
                // Only caret 3 cancels the key, but HandleForwardKeyPress moves focus whenever the
                // caret is at the end of the text, for example at 2 in "12".
                e.Handled = ShouldCancelForwardKeyPress();
                HandleForwardKeyPress();
            }
            else if (e.Key == Key.Back)
            {
                // Backspace is never marked handled, so it still deletes. Focus jumps back only at
                // caret 0 with no selection.
                HandleBackspaceKeyPress();
            }
            else if (e.Key == Key.OemPeriod)
            {
                // The period is always swallowed and advances only from a non-empty box with the
                // caret at its end. The numpad decimal key is not OemPeriod, so it falls to the
                // last branch and is blocked.
                e.Handled = true;
                HandlePeriodKeyPress();
            }
            else
            {
                // Anything not matched above is blocked unless AreOtherAllowedKeysPressed allows
                // it.
                e.Handled = !AreOtherAllowedKeysPressed(e);
            }
        }

        private bool AreOtherAllowedKeysPressed(KeyEventArgs e)
        {
            // Tests the Control flag with a bitmask, so Ctrl+Shift+V also passes.
            return (e.Key == Key.C && (e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0)
                || (e.Key == Key.V && (e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0)
                || (e.Key == Key.A && (e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0)
                || (e.Key == Key.X && (e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0)
                || otherAllowedKeys.Contains(e.Key);
        }

        /// <summary>
        /// Repeats the full-box test from ShouldCancelDigitKeyPress and then moves focus to the
        /// next box.
        /// </summary>
        private void HandleDigitPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            if (currentTextBox != null)
                if (currentTextBox.Text.Length == 3 && currentTextBox.CaretIndex == 3 && currentTextBox.SelectedText.Length == 0)
                    this.MoveFocusToNextSegment(currentTextBox);
        }

        private bool ShouldCancelDigitKeyPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            return currentTextBox != null && (currentTextBox.Text.Length == 3
                && currentTextBox.CaretIndex == 3 && currentTextBox.SelectedText.Length == 0);
        }

        /// <summary>
        /// Joins the four boxes with dots even when some are empty; "192", "168" and two empty
        /// boxes give "192.168..". It then advances once the focused box reaches three characters
        /// with the caret at the end, so the third typed digit moves focus on at once.
        /// </summary>
        private void TextBoxBase_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.suppressAddressUpdate)
            {
                this.Address = $"{this.FirstSegment.Text}.{this.SecondSegment.Text}.{this.ThirdSegment.Text}.{this.LastSegment.Text}";
            }

            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            if (currentTextBox != null)
                if (currentTextBox.Text.Length == 3 && currentTextBox.CaretIndex == 3)
                    this.MoveFocusToNextSegment(currentTextBox);
        }

        /// <summary>
        /// Returns true at caret 0, where Left should leave the box instead of moving the caret.
        /// </summary>
        private bool ShouldCancelBackwardKeyPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;

            return currentTextBox != null && (currentTextBox.CaretIndex == 0);
        }

        private void HandleBackspaceKeyPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            if (currentTextBox != null)
                if (currentTextBox.CaretIndex == 0 && currentTextBox.SelectedText.Length == 0)
                    this.MoveFocusToPreviousSegment(currentTextBox);
        }

        private void HandleBackwardKeyPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            if (currentTextBox != null)
                if (currentTextBox.CaretIndex == 0)
                    this.MoveFocusToPreviousSegment(currentTextBox);
        }

        /// <summary>
        /// Returns true at caret 3, the most a segment holds.
        /// </summary>
        private bool ShouldCancelForwardKeyPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            return currentTextBox != null && (currentTextBox.CaretIndex == 3);
        }

        private void HandleForwardKeyPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            if (currentTextBox != null)
                if (currentTextBox.CaretIndex == currentTextBox.Text.Length)
                    this.MoveFocusToNextSegment(currentTextBox);
        }

        private void HandlePeriodKeyPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;
            if (currentTextBox != null)
                if (currentTextBox.Text.Length > 0 && currentTextBox.CaretIndex == currentTextBox.Text.Length)
                    this.MoveFocusToNextSegment(currentTextBox);
        }

        /// <summary>
        /// Clears the selection before moving, and relies on the previous focus step landing on the
        /// box before this one in the list. The caret is then set at the end of that box so typing
        /// continues there.
        /// </summary>
        private void MoveFocusToPreviousSegment(TextBox currentTextBox)
        {
            if (currentTextBox == this.FirstSegment) return;

            int previousSegmentIndex = this.segments.FindIndex(box => box == currentTextBox) - 1;

            currentTextBox.SelectionLength = 0;

            currentTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));

            TextBox previousTextBox = this.segments[previousSegmentIndex];
            previousTextBox.CaretIndex = previousTextBox.Text.Length;
        }

        /// <summary>
        /// LastSegment has no next box, so focus stays put. Raising LostFocusEvent there runs the
        /// LostFocus handlers on it without focus leaving.
        /// </summary>
        private void MoveFocusToNextSegment(TextBox currentTextBox)
        {
            if (currentTextBox != LastSegment)
            {
                currentTextBox.SelectionLength = 0;

                currentTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }

            if (currentTextBox == LastSegment)
            {
                LastSegment.RaiseEvent(new RoutedEventArgs(LostFocusEvent, LastSegment));
            }
        }

        private void DataObject_OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
                e.CancelCommand();
            else if (!int.TryParse(e.SourceDataObject.GetData(DataFormats.UnicodeText) as string, out _))
                e.CancelCommand();
        }

        /// <summary>
        /// Pressing Tab in a blank last box shows a message but does not mark the key handled, so
        /// Tab still moves focus. Values outside 0–255 are cleared and the Tab is swallowed. The
        /// message quotes 1–254, and 0 or 255 pass here and are left to the 1–254 check in
        /// LastSegment_LostFocus.
        /// </summary>
        private void LastSegment_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                C1MaskedTextBox currentTextBox = (C1MaskedTextBox)sender;
                if (currentTextBox.Name == "LastSegment")
                {
                    if (currentTextBox.Value == string.Empty)
                    {
                        this.customDialogService.ShowMessageBox(Properties.Resources.OctetCannotBeLeftBlank, string.Empty,
                        MIOMessageBoxButtons.Ok, false);
                        return;
                    }
                    if (Convert.ToInt32(currentTextBox.Value) < 0 || Convert.ToInt32(currentTextBox.Value) > 255)
                    {
                        e.Handled = true;
                        currentTextBox.Value = string.Empty;                        
                        this.customDialogService.ShowMessageBox(Properties.Resources.ValueBetween1_254, string.Empty, MIOMessageBoxButtons.Ok, false);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// An empty box is accepted. A value outside 1–223 loses its last character ("250" becomes
        /// "25"), and a single character is cleared. 127 also loses its last character ("127"
        /// becomes "12") after its message.
        /// </summary>
        private void FirstSegment_LostFocus(object sender, RoutedEventArgs e)
        {
            C1MaskedTextBox firstTextBox = (C1MaskedTextBox)sender;
            if (firstTextBox.Name == "FirstSegment")
            {

                if (firstTextBox.Value == string.Empty)
                {
                    return;
                }

                if (Convert.ToInt32(firstTextBox.Value) < 1 || Convert.ToInt32(firstTextBox.Value) > 223)
                {
                    e.Handled = true;
                    // Cutting one character keeps most of what was typed; a one-character value
                    // has nothing left to keep, so it is cleared.
                    if (firstTextBox.Text.Length > 1)
                        firstTextBox.Text = firstTextBox.Text.Remove(firstTextBox.Text.Length - 1);
                    else
                        firstTextBox.Value = string.Empty;
                    this.customDialogService.ShowMessageBox(Properties.Resources.ValueBetween1_223, string.Empty, MIOMessageBoxButtons.Ok, false);
                    return;
                }
                else if (Convert.ToInt32(firstTextBox.Value) == 127)
                {
                    e.Handled = true;
                    this.customDialogService.ShowMessageBox(Properties.Resources.IPAddressNotValid, string.Empty, MIOMessageBoxButtons.Ok, false);
                    firstTextBox.Text = firstTextBox.Text.Remove(firstTextBox.Text.Length - 1);
                    return;
                }

                else if (firstTextBox.Value == "0")
                {
                    this.customDialogService.ShowMessageBox(Properties.Resources.ValueBetween1_223, string.Empty, MIOMessageBoxButtons.Ok, false);
                    firstTextBox.Value = string.Empty;
                    return;
                }
            }
        }

        /// <summary>
        /// Uses the same cut-or-clear rule with a 0–255 range; "300" becomes "30".
        /// </summary>
        private void SecondSegment_LostFocus(object sender, RoutedEventArgs e)
        {
            C1MaskedTextBox secondTextBox = (C1MaskedTextBox)sender;
            if (secondTextBox.Name == "SecondSegment")
            {
                if (secondTextBox.Value == string.Empty)
                {
                    return;
                }

                if (Convert.ToInt32(secondTextBox.Value) < 0 || Convert.ToInt32(secondTextBox.Value) > 255)
                {
                    e.Handled = true;
                    if (secondTextBox.Text.Length > 1)
                        secondTextBox.Text = secondTextBox.Text.Remove(secondTextBox.Text.Length - 1);
                    else
                        secondTextBox.Value = string.Empty;
                    this.customDialogService.ShowMessageBox(Properties.Resources.ValueBetween0_255, string.Empty, MIOMessageBoxButtons.Ok, false);
                    return;
                }
            }
        }

        /// <summary>
        /// Same rule as SecondSegment_LostFocus, 0–255.
        /// </summary>
        private void ThirdSegment_LostFocus(object sender, RoutedEventArgs e)
        {
            C1MaskedTextBox thirdTextBox = (C1MaskedTextBox)sender;
            if (thirdTextBox.Name == "ThirdSegment")
            {
                if (thirdTextBox.Value == string.Empty)
                {
                    return;
                }
                if (Convert.ToInt32(thirdTextBox.Value) < 0 || Convert.ToInt32(thirdTextBox.Value) > 255)
                {
                    e.Handled = true;
                    if (thirdTextBox.Text.Length > 1)
                        thirdTextBox.Text = thirdTextBox.Text.Remove(thirdTextBox.Text.Length - 1);
                    else
                        thirdTextBox.Value = string.Empty;
                    this.customDialogService.ShowMessageBox(Properties.Resources.ValueBetween0_255, string.Empty, MIOMessageBoxButtons.Ok, false);
                    return;
                }
            }
        }

        /// <summary>
        /// Uses the cut-or-clear rule with a 1–254 range; "255" becomes "25", and "0" is cleared.
        /// </summary>
        private void LastSegment_LostFocus(object sender, RoutedEventArgs e)
        {
            C1MaskedTextBox lastTextBox = (C1MaskedTextBox)sender;
            if (lastTextBox.Name == "LastSegment")
            {
                if (lastTextBox.Value == string.Empty)
                {
                    return;
                }

                if (Convert.ToInt32(lastTextBox.Value) < 1 || Convert.ToInt32(lastTextBox.Value) > 254)
                {
                    e.Handled = true;
                    if (lastTextBox.Text.Length > 1)
                        lastTextBox.Text = lastTextBox.Text.Remove(lastTextBox.Text.Length - 1);
                    else
                        lastTextBox.Value = string.Empty;
                    this.customDialogService.ShowMessageBox(Properties.Resources.ValueBetween1_254, string.Empty, MIOMessageBoxButtons.Ok, false);
                    return;
                }
            }

        }
    }
}
