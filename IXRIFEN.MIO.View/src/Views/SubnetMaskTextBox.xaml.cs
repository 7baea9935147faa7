/*
 * Edits a dotted four-part address through four segment boxes and keeps the string Address
 * dependency property in step with them. UIElement_OnPreviewKeyDown filters every key: it rejects
 * digits that would push a segment above 255, then sends digit, arrow, backspace and period keys
 * to helpers that decide whether to cancel the key and whether to move focus between segments.
 * Each text change rebuilds Address as "a.b.c.d", while an incoming Address is split back into the
 * segments under _suppressAddressUpdate so the two directions don't feed each other. Pasting is
 * limited to text that parses as an integer, and each segment's preview-lost-focus handler fills a
 * blank with 0 or trims an out-of-range value before focus leaves.
 */
using IXRIFEN.MIO.View.Services;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for SubnetMaskTextBox.xaml
    /// </summary>
    public partial class SubnetMaskTextBox : UserControl
    {
        #region Fields and Dependency properties

        /// <summary>
        /// Covers both the top-row and keypad digits; every name here ends in its digit ("D7",
        /// "NumPad7"), which the key handler relies on when it takes the last character of the key
        /// name as the typed digit.
        /// </summary>
        private static readonly List<Key> DigitKeys = new List<Key>
        {
            Key.D0, Key.D1, Key.D2,
            Key.D3, Key.D4, Key.D5,
            Key.D6, Key.D7, Key.D8,
            Key.D9,Key.NumPad9,Key.NumPad8,
            Key.NumPad7,Key.NumPad6,
            Key.NumPad5,Key.NumPad4,
            Key.NumPad3,Key.NumPad2,
            Key.NumPad1,Key.NumPad0
        };

        /// <summary>
        /// The key handler checks this list to move to the next segment once the caret sits at the
        /// end of the text.
        /// </summary>
        private static readonly List<Key> MoveForwardKeys = new List<Key>
        {
            Key.Right
        };

        /// <summary>
        /// The key handler checks this list to move to the previous segment once the caret sits at
        /// position 0.
        /// </summary>
        private static readonly List<Key> MoveBackwardKeys = new List<Key>
        {
            Key.Left
        };

        /// <summary>
        /// These keys pass through the final fallback in the key handler, together with the Ctrl
        /// combinations in AreOtherAllowedKeysPressed; any key matched by no list or branch is
        /// swallowed.
        /// </summary>
        private static readonly List<Key> OtherAllowedKeys = new List<Key>
        {
            Key.Tab,
            Key.Delete,
        };

        /// <summary>
        /// Binds two-way by default, so a plain binding receives every edit without setting Mode;
        /// AddressChanged pushes values set from outside into the segments.
        /// </summary>
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register
        (
            "Address",
            typeof(string),
            typeof(SubnetMaskTextBox),
            new FrameworkPropertyMetadata(null, AddressChanged)
            {
                BindsTwoWayByDefault =  true
            });

        /// <summary>
        /// Registered under the name "ForeColor"; ForecolorChanged recolors the segments when the
        /// value arrives through the property system, such as a binding, which never calls the CLR
        /// setter.
        /// </summary>
        public static readonly DependencyProperty ForecolorProperty = DependencyProperty.Register
        (
            "ForeColor",
            typeof(string),
            typeof(SubnetMaskTextBox),
            new FrameworkPropertyMetadata(null, ForecolorChanged)
            {
                BindsTwoWayByDefault =  true
            });

        

        /// <summary>
        /// True only while AddressChanged writes the segments, so TextBoxBase_OnTextChanged does
        /// not rebuild Address from a half-updated set of segments.
        /// </summary>
        private bool _suppressAddressUpdate;

        /// <summary>
        /// Holds the four segments in display order; AddressChanged maps split parts by this index,
        /// and MoveFocusToPreviousSegment uses it to find the box before the current one.
        /// </summary>
        private readonly List<TextBox> _segments = new List<TextBox>();
        private ICustomDialogService customDialogService;

        #endregion

        #region Constructor and Ctor-called methods

        public SubnetMaskTextBox()
        {
            // Must run before the list is filled, because the segment fields stay null until the
            // XAML has loaded.
            this.InitializeComponent();
            this._segments.Add(this.FirstSegment);
            this._segments.Add(this.SecondSegment);
            this._segments.Add(this.ThirdSegment);
            this._segments.Add(this.LastSegment);
            // Focus goes to the first segment on Loaded, because a focus request made in the
            // constructor would come before the control is in a visual tree.
            this.Loaded += SubnetMaskTextBox_Loaded;
            customDialogService = new CustomDialogService();
        }

        void SubnetMaskTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            this.FirstSegment.Focus();
        }

        #endregion

        #region Properties and Property-related methods

        /// <summary>
        /// Splits the new value on dots and assigns the parts to the segments in order; parts past
        /// the fourth are dropped and missing ones become blank. Example: "255.255.0" gives 255,
        /// 255, 0 and an empty last segment, while "1.2.3.4.5" drops the 5. A null value fails the
        /// pattern test and leaves the segments as they are.
        /// </summary>
        private static void AddressChanged(DependencyObject dependencyObject,
                                              DependencyPropertyChangedEventArgs e)
        {
            SubnetMaskTextBox target = dependencyObject as SubnetMaskTextBox;

            if ((e.NewValue is string incomingString) && target != null)
            {
                // Each Text assignment below raises TextChanged; without this flag that handler
                // would write Address back mid-loop and re-enter this callback with a partial
                // value.
                target._suppressAddressUpdate = true;

                int index = 0;

                foreach (string segment in incomingString.Split('.'))
                {
                    if (index >= target._segments.Count)
                    {
                        break;
                    }

                    target._segments[index].Text = segment;
                    index++;
                }

                // Continues from where the split stopped and blanks the remaining segments, so a
                // shorter address does not keep old parts.
                for (; index < target._segments.Count; index++)
                {
                    target._segments[index].Text = string.Empty;
                }

                target._suppressAddressUpdate = false;
            }
        }

        /// <summary>
        /// Builds one brush per segment from a color string such as "Red" or "#FF0000"; a string
        /// BrushConverter cannot parse throws, and the catch passes the exception on unchanged. A
        /// null value leaves the colors as they are.
        /// </summary>
        private static void ForecolorChanged(DependencyObject dependencyObject,
                                              DependencyPropertyChangedEventArgs e)
        {
            try
            {
                SubnetMaskTextBox target = dependencyObject as SubnetMaskTextBox;

                if (e.NewValue != null )
                {
                    target.FirstSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(e.NewValue.ToString());
                    target.SecondSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(e.NewValue.ToString());
                    target.ThirdSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(e.NewValue.ToString());
                    target.LastSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(e.NewValue.ToString());
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }

            set { SetValue(AddressProperty, value); }
        }
        /// <summary>
        /// The setter stores the value and then recolors the segments itself; bindings and styles
        /// bypass it, which is why ForecolorChanged does the same work.
        /// </summary>
        public string ForeColor
        {
            get { return (string)GetValue(ForecolorProperty); }

            set
            {
                SetValue(ForecolorProperty, value);
                this.FirstSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(value);
                this.SecondSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(value);
                this.ThirdSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(value);
                this.LastSegment.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString(value);
            }
        }
        #endregion

        #region Events handlers

        /// <summary>
        /// Runs before the key reaches the segment. For a digit typed into a segment with fewer
        /// than three characters and no selection, it builds the text that would result and rejects
        /// the key with a message if the number exceeds 255. Example: "26" plus 6 gives 266 and is
        /// refused, while "25" plus 5 gives 255 and passes. The key then goes to the dispatch
        /// below.
        /// </summary>
        private void UIElement_OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var focusedControl = FocusManager.GetFocusedElement(this) as TextBox;

            if (DigitKeys.Contains(e.Key))
            {
                //Static IP does not allow to enter invalid values
                if (focusedControl.Text?.Length < 3)
                {
                    int candidateValue = 0;
                    if (string.IsNullOrEmpty(focusedControl.SelectedText))
                    {

                        // Inserts the digit at the caret, not at the end: "5" with the caret at 0
                        // and key 3 gives 35. The text comes from sender, cast to C1MaskedTextBox,
                        // while the caret position comes from the focused box.
                        if (int.TryParse((sender as C1.WPF.C1MaskedTextBox).Text.Insert(focusedControl.CaretIndex, e.Key.ToString().Substring(e.Key.ToString().Length - 1, 1)),
                           out candidateValue))
                        {
                            if (focusedControl.Name == "FirstSegment")
                            {
                                if (candidateValue < 0 || candidateValue > 255)
                                {
                                    e.Handled = true;
                                    customDialogService.ShowMessageBox(Properties.Resources.ValueBetween0_255, string.Empty);
                                    return;
                                }
                            }
                            else if (focusedControl.Name == "SecondSegment")
                            {
                                if (candidateValue < 0 || candidateValue > 255)
                                {
                                    e.Handled = true;
                                    customDialogService.ShowMessageBox(Properties.Resources.ValueBetween0_255, string.Empty);
                                    return;
                                }
                            }

                            else if (focusedControl.Name == "ThirdSegment")
                            {
                                if (candidateValue < 0 || candidateValue > 255)
                                {
                                    e.Handled = true;
                                    customDialogService.ShowMessageBox(Properties.Resources.ValueBetween0_255, string.Empty);
                                    return;
                                }
                            }

                            else if (focusedControl.Name == "LastSegment")
                            {
                                if (candidateValue < 0 || candidateValue > 255)
                                {
                                    e.Handled = true;
                                    // Uses the same 0–255 test as the other segments, with its own
                                    // resource message.
                                    customDialogService.ShowMessageBox(Properties.Resources.ValueBetween1_254, string.Empty);
                                    return;
                                }
                            }

                        }
                    }
                }
            }

            // A digit with no modifier goes through unless the segment already holds three
            // characters with the caret at its end; then the key is swallowed and focus moves on.
            // Shift or Ctrl with a digit skips this branch and is blocked by the fallback at the
            // end.
            if (DigitKeys.Contains(e.Key) && Keyboard.Modifiers == ModifierKeys.None)
            {
                e.Handled = ShouldCancelDigitKeyPress();
                HandleDigitPress();
                return;
            }

            // Left at position 0 is cancelled and focus moves to the end of the previous segment;
            // anywhere else it moves the caret within the box as usual.
            if (MoveBackwardKeys.Contains(e.Key))
            {
                e.Handled = ShouldCancelBackwardKeyPress();
                HandleBackwardKeyPress();
                return;
            }

            // Right is cancelled only at position 3, yet HandleForwardKeyPress advances whenever
            // the caret is at the end of the text. With "12" and the caret at 2, focus moves and
            // the key is not cancelled.
            if (MoveForwardKeys.Contains(e.Key))
            {
                e.Handled = ShouldCancelForwardKeyPress();
                HandleForwardKeyPress();
                return;
            }

            // Backspace is never cancelled here; at position 0 with nothing selected it only moves
            // focus back, and the key then goes on.
            if (e.Key == Key.Back)
            {
                HandleBackspaceKeyPress();
                return;
            }

            // A period is always swallowed, so no dot ever enters a segment; it moves focus only
            // when the segment has text and the caret is at its end.
            if (e.Key == Key.OemPeriod)
            {
                e.Handled = true;
                HandlePeriodKeyPress();
                return;
            }
                

            // Anything else, letters included, is blocked unless it is Tab, Delete or one of the
            // Ctrl combinations.
            e.Handled = !AreOtherAllowedKeysPressed(e);
        }

        /// <summary>
        /// Uses a bitwise test on the modifiers, so Ctrl held with other modifiers, as in
        /// Ctrl+Shift+V, also counts.
        /// </summary>
        private bool AreOtherAllowedKeysPressed(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.C && (e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0)
            {
                return true;
            }

            if (e.Key == Key.V && (e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0)
            {
                return true;
            }

            if (e.Key == Key.A && (e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0)
            {
                return true;
            }

            if (e.Key == Key.X && (e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0)
            {
                return true;
            }

            return OtherAllowedKeys.Contains(e.Key);
        }

        /// <summary>
        /// Uses the same condition as ShouldCancelDigitKeyPress, so a fourth digit typed into a
        /// full segment is dropped while focus moves on; the digit does not show up in the next
        /// segment, because the key is already handled.
        /// </summary>
        private void HandleDigitPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;

            if (currentTextBox != null && currentTextBox.Text.Length == 3 && currentTextBox.CaretIndex == 3 && currentTextBox.SelectedText.Length == 0)
            {
                MoveFocusToNextSegment(currentTextBox);
            }
        }

        private bool ShouldCancelDigitKeyPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;

            return currentTextBox!=null && currentTextBox.Text.Length == 3 && currentTextBox.CaretIndex == 3 && currentTextBox.SelectedText.Length == 0;
        }

        /// <summary>
        /// Rebuilds Address from all four segments on every change; empty segments give empty
        /// parts, so typing "192" then "168" yields "192.168..". A segment that reaches three
        /// characters with the caret at its end then moves focus on, so typing "255" advances
        /// without another key.
        /// </summary>
        private void TextBoxBase_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this._suppressAddressUpdate)
            {
                this.Address = string.Format("{0}.{1}.{2}.{3}", this.FirstSegment.Text, this.SecondSegment.Text, this.ThirdSegment.Text, this.LastSegment.Text);
            }

            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;

            // No selection check here, unlike HandleDigitPress, so reaching three characters moves
            // focus whether or not text is selected.
            if (currentTextBox != null && currentTextBox.Text.Length == 3 && currentTextBox.CaretIndex == 3)
            {
                MoveFocusToNextSegment(currentTextBox);
            }
        }

        private bool ShouldCancelBackwardKeyPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;

            // Cancels Left only at position 0, where the caret has nowhere to go inside this box.
            return currentTextBox!=null && currentTextBox.CaretIndex == 0;
        }

        private void HandleBackspaceKeyPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;

            // The selection check stops the move when text at position 0 is selected, so backspace
            // deletes that selection instead.
            if (currentTextBox != null && currentTextBox.CaretIndex == 0 && currentTextBox.SelectedText.Length == 0)
            {
                MoveFocusToPreviousSegment(currentTextBox);
            }
        }

        private void HandleBackwardKeyPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;

            if ( currentTextBox != null && currentTextBox.CaretIndex == 0)
            {
                MoveFocusToPreviousSegment(currentTextBox);
            }
        }

        private bool ShouldCancelForwardKeyPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;

            // Compares with the fixed width 3, not the text length, so for shorter text the key is
            // not cancelled here.
            return currentTextBox!=null && currentTextBox.CaretIndex == 3;
        }

        private void HandleForwardKeyPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;

            if (currentTextBox != null && currentTextBox.CaretIndex == currentTextBox.Text.Length)
            {
                MoveFocusToNextSegment(currentTextBox);
            }
        }

        private void HandlePeriodKeyPress()
        {
            var currentTextBox = FocusManager.GetFocusedElement(this) as TextBox;

            if (currentTextBox != null && currentTextBox.Text.Length > 0 && currentTextBox.CaretIndex == currentTextBox.Text.Length)
            {
                MoveFocusToNextSegment(currentTextBox);
            }
        }

        /// <summary>
        /// Does nothing for the first segment. The index is taken before focus moves; traversal in
        /// the Previous direction is expected to land on that same segment, whose caret is then put
        /// at the end of its text so the next backspace removes its last character.
        /// </summary>
        private void MoveFocusToPreviousSegment(TextBox currentTextBox)
        {
            if (currentTextBox != this.FirstSegment)
            {
                int previousIndex = this._segments.FindIndex(box => box == currentTextBox) - 1;

                // Collapses any selection in the box being left before focus moves.
                currentTextBox.SelectionLength = 0;
                currentTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                this._segments[previousIndex].CaretIndex = this._segments[previousIndex].Text.Length;
            }
        }

        /// <summary>
        /// For the last segment focus stays put; a LostFocus routed event is raised on it instead,
        /// so LostFocus handlers can react to the segment being complete.
        /// </summary>
        private void MoveFocusToNextSegment(TextBox currentTextBox)
        {
            if (currentTextBox != this.LastSegment)
            {
                currentTextBox.SelectionLength = 0;
                currentTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }

            if (currentTextBox == this.LastSegment)
            {
                this.LastSegment.RaiseEvent(new RoutedEventArgs(UIElement.LostFocusEvent, this.LastSegment));
            }
        }

        /// <summary>
        /// Accepts only Unicode text that int.TryParse accepts: "12" passes, while "1.2" or "abc"
        /// cancels the paste. No range check happens here; the lost-focus handlers catch values
        /// above 255.
        /// </summary>
        private void DataObject_OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
            {
                e.CancelCommand();
            }
            else
            {
                if (!int.TryParse(e.SourceDataObject.GetData(DataFormats.UnicodeText) as string, out var newValue))
                {
                    e.CancelCommand();
                }
            }
        }

        /// <summary>
        /// On leaving, a blank segment becomes "0" with a message, and focus still leaves. A value
        /// above 255 loses its last character, e.g. "300" becomes "30", and setting e.Handled keeps
        /// focus in the segment.
        /// </summary>
        private void FirstSegment_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

            C1.WPF.C1MaskedTextBox control = (C1.WPF.C1MaskedTextBox)sender;
            // Acts only when the sender is the box with this name, so the handler does nothing if
            // attached elsewhere.
            if (control.Name == "FirstSegment")
            {
                //Static IP does not allow to enter invalid values
                if (control.Value == string.Empty)
                {
                    control.Value = (0).ToString();
                    customDialogService.ShowMessageBox(Properties.Resources.OctetCannotBeLeftBlank, string.Empty);
                    return;
                }
                else if (Convert.ToInt32(control.Value) < 0 || Convert.ToInt32(control.Value) > 255)
                {
                    e.Handled = true;
                    // A value of one character is cleared instead, since removing its only
                    // character would leave nothing to trim.
                    if (control.Text.Length > 1)
                    {
                        control.Text = control.Text.Remove(control.Text.Length - 1);
                    }
                    else
                    {
                        control.Value = string.Empty;
                    }
                    customDialogService.ShowMessageBox(Properties.Resources.ValueBetween0_255, string.Empty);
                    return;
                }
            }
        }

        /// <summary>
        /// Same checks as the first segment's handler, applied to the box named "SecondSegment".
        /// </summary>
        private void SecondSegment_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            C1.WPF.C1MaskedTextBox control = (C1.WPF.C1MaskedTextBox)sender;
            if (control.Name == "SecondSegment")
            {
                //Static IP does not allow to enter invalid values
                if (control.Value == string.Empty)
                {
                    control.Value = (0).ToString();
                    customDialogService.ShowMessageBox(Properties.Resources.OctetCannotBeLeftBlank, string.Empty);
                    return;
                }
                else if (Convert.ToInt32(control.Value) < 0 || Convert.ToInt32(control.Value) > 255)
                {
                    e.Handled = true;
                    if (control.Text.Length > 1)
                    {
                        control.Text = control.Text.Remove(control.Text.Length - 1);
                    }
                    else
                    {
                        control.Value = string.Empty;
                    }
                    customDialogService.ShowMessageBox(Properties.Resources.ValueBetween0_255, string.Empty);
                    return;
                }
            }
        }

        /// <summary>
        /// Same checks as the first segment's handler, applied to the box named "ThirdSegment".
        /// </summary>
        private void ThirdSegment_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            C1.WPF.C1MaskedTextBox control = (C1.WPF.C1MaskedTextBox)sender;
            if (control.Name == "ThirdSegment")
            {
                //Static IP does not allow to enter invalid values
                if (control.Value == string.Empty)
                {
                    control.Value = (0).ToString();
                    customDialogService.ShowMessageBox(Properties.Resources.OctetCannotBeLeftBlank, string.Empty);
                    return;
                }
                else if (Convert.ToInt32(control.Value) < 0 || Convert.ToInt32(control.Value) > 255)
                {
                    e.Handled = true;
                    if (control.Text.Length > 1)
                    {
                        control.Text = control.Text.Remove(control.Text.Length - 1);
                    }
                    else
                    {
                        control.Value = string.Empty;
                    }
                    customDialogService.ShowMessageBox(Properties.Resources.ValueBetween0_255, string.Empty);
                    return;
                }
            }
        }

        /// <summary>
        /// Same blank and range checks as the other segments, applied to the box named
        /// "LastSegment".
        /// </summary>
        private void LastSegment_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            C1.WPF.C1MaskedTextBox control = (C1.WPF.C1MaskedTextBox)sender;
            if (control.Name == "LastSegment")
            {
                //Static IP does not allow to enter invalid values
                if (control.Value == string.Empty)
                {
                    control.Value = (0).ToString();
                    customDialogService.ShowMessageBox(Properties.Resources.OctetCannotBeLeftBlank, string.Empty);
                    return;
                }
                else if (Convert.ToInt32(control.Value) < 0 || Convert.ToInt32(control.Value) > 255)
                {
                    e.Handled = true;
                    if (control.Text.Length > 1)
                    {
                        control.Text = control.Text.Remove(control.Text.Length - 1);
                    }
                    else
                    {
                        control.Value = string.Empty;
                    }
                    // Shows the ValueBetween1_255 resource message, while the check itself is
                    // 0–255 like the other segments.
                    customDialogService.ShowMessageBox(Properties.Resources.ValueBetween1_255, string.Empty);
                    return;
                }
            }
        }
        #endregion
    }
}
