/*
 * A user control that edits a number, held as a nullable double, as a string of binary digits in
 * one of five text boxes chosen by DataType (byte, word, int, dword or dint). Value flows both
 * ways. When Value changes, its callback parses the number for the current type and writes its
 * base-2 form into the matching box. When a box's text changes, its handler parses the digits,
 * clamps them to Min and Max, and stores the result in Value, which can rewrite the box again. Key
 * and text-input previews let only 0 and 1 in, up to the type's bit width, and ForeColor is copied
 * to every box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.Views
{

    /// <summary>
    /// Interaction logic for BinaryTextBox.xaml
    /// </summary>
    public partial class BinaryTextBox : UserControl
    {
        // Lock synchonise
        private static object spinLock = new object();

        public BinaryTextBox()
        {
            InitializeComponent();
        }

        #region Dependency Variables Getter/Setter

        /// <summary>
        /// Value Property
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(BinaryTextBox), new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback((d, e) =>
                    {
                        byte byteVal = 0;
                        ushort ushortVal;
                        uint uintVal;
                        short shortVal;
                        int intVal;

                        string strRes = null;
                        // Returns with the boxes untouched when DataType is unset, and DataType
                        // has no callback of its own, so a Value set before DataType shows nothing
                        // until Value changes again.
                        BinaryTextBox textBox = (BinaryTextBox)d;
                        if (textBox == null || string.IsNullOrEmpty(textBox.DataType))
                            return;

                        if (double.IsNaN(Convert.ToDouble(textBox.Value)) || e.NewValue == null)
                        {
                            textBox.ClearAllTextBoxes();
                            return;
                        }
                        // Only the box for the current type is written, and the number must parse
                        // within that type's range with no fraction: 5 becomes "101" in the byte
                        // box, while 5.5 or 300 fail the byte parse and leave strRes null.
                        switch (textBox.DataType.ToLower())
                        {
                            case "byte":
                                if (byte.TryParse(Convert.ToString(e.NewValue), out byteVal))
                                {
                                    strRes = Convert.ToString(byteVal, 2);
                                    textBox.txtByte.Text = strRes;
                                }
                                break;
                            case "word":
                                // Word and dword parse as unsigned types, so a negative Value
                                // fails here and ends with every box cleared.
                                if (ushort.TryParse(Convert.ToString(e.NewValue), out ushortVal))
                                {
                                    strRes = Convert.ToString(ushortVal, 2);
                                    textBox.txtWord.Text = strRes;
                                }
                                break;
                            case "int":
                                if (short.TryParse(Convert.ToString(e.NewValue), out shortVal))
                                {
                                    // Negative numbers print in two's complement at the type's
                                    // full width, e.g. -1 as a short gives sixteen 1s, and -1 as
                                    // dint gives thirty-two.
                                    strRes = Convert.ToString(shortVal, 2);
                                    textBox.txtInt.Text = strRes;
                                }
                                break;
                            case "dword":
                                if (uint.TryParse(Convert.ToString(e.NewValue), out uintVal))
                                {
                                    strRes = Convert.ToString(uintVal, 2);
                                    textBox.txtDword.Text = strRes;
                                }
                                break;
                            case "dint":
                                if (int.TryParse(Convert.ToString(e.NewValue), out intVal))
                                {
                                    strRes = Convert.ToString(intVal, 2);
                                    textBox.txtDint.Text = strRes;
                                }
                                break;
                            default:
                                textBox.ClearAllTextBoxes();
                                break;
                        }

                        // Catches every failed parse as well as the default case, so a number the
                        // current type cannot show leaves no old binary text behind.
                        if (string.IsNullOrEmpty(strRes))
                            textBox.ClearAllTextBoxes();

                    })
                ));

        /// <summary>
        /// Binds two-way by default, so a binding on Value receives each number that the text boxes
        /// produce.
        /// </summary>
        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Min Value Property
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(int?), typeof(BinaryTextBox), new PropertyMetadata(null));

        /// <summary>
        /// Inclusive bounds applied by the TextChanged handlers after parsing, where null means no
        /// bound. Max is applied before Min, so if Min exceeds Max the result is Min.
        /// </summary>
        public int? Min
        {
            get { return (int?)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        /// <summary>
        /// Max Value Property
        /// </summary>
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(int?), typeof(BinaryTextBox), new PropertyMetadata(null));

        public int? Max
        {
            get { return (int?)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        /// <summary>
        /// Fore ground color Property
        /// </summary>
        public static readonly DependencyProperty ForeColorProperty =
            DependencyProperty.Register("ForeColor", typeof(System.Windows.Media.Brush), typeof(BinaryTextBox), new PropertyMetadata(System.Windows.Media.Brushes.Black,
                new PropertyChangedCallback((d, e) =>
                {
                    BinaryTextBox textBox = (BinaryTextBox)d;
                    // A null brush falls back to black before it is copied to the boxes.
                    textBox.SetTextBoxForeColor((System.Windows.Media.Brush)e.NewValue ?? System.Windows.Media.Brushes.Black);
                })));

        public System.Windows.Media.Brush ForeColor
        {
            get { return (System.Windows.Media.Brush)GetValue(ForeColorProperty); }
            set { SetValue(ForeColorProperty, value); }
        }

        /// <summary>
        /// Enable/Disable Property
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled", typeof(bool), typeof(BinaryTextBox), new PropertyMetadata(false, new PropertyChangedCallback((d, e) =>
            {
            })));

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        /// <summary>
        /// Letter Padding length
        /// </summary>
        public static readonly DependencyProperty PaddingLengthProperty =
            DependencyProperty.Register("PaddingLength", typeof(int), typeof(BinaryTextBox), new PropertyMetadata(0));
        public int PaddingLength
        {
            get { return (int)GetValue(PaddingLengthProperty); }
            set { SetValue(PaddingLengthProperty, value); }
        }

        /// <summary>
        /// Property DataType type Like Byte, Word,Int, DWord, DInt
        /// </summary>
        public static readonly DependencyProperty DataTypeProperty =
            DependencyProperty.Register("DataType", typeof(string), typeof(BinaryTextBox), new PropertyMetadata(null));
        /// <summary>
        /// Selects the box and the bit width, and is compared after ToLower, so "DWord" and "dword"
        /// match.
        /// </summary>
        public string DataType
        {
            get { return (string)GetValue(DataTypeProperty); }
            set { SetValue(DataTypeProperty, value); }
        }
        #endregion

        #region Events Logic
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is rejected at the key level, so it cannot reach the box as text.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void txtInput_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The limits follow each type's bit width: 8 for byte, 16 for int and word, 32 for
            // dword and dint. Any other DataType leaves no length limit here.
            bool isMaxTxtLen = false;
            if (DataType.ToLower().Equals("byte"))
                isMaxTxtLen = txtByte.Text?.Length >= 8;
            if (DataType.ToLower().Equals("int"))
                isMaxTxtLen = txtInt.Text?.Length >= 16;
            if (DataType.ToLower().Equals("word"))
                isMaxTxtLen = txtWord.Text?.Length >= 16;
            if (DataType.ToLower().Equals("dword"))
                isMaxTxtLen = txtDword.Text?.Length >= 32;
            if (DataType.ToLower().Equals("dint"))
                isMaxTxtLen = txtDint.Text?.Length >= 32;

            // Marking the input handled drops it when the input is empty, holds any character
            // other than 0 or 1, or the box is already at its limit; e.g. a byte box holding
            // "10110011" rejects a ninth digit.
            e.Handled = (String.IsNullOrEmpty(e.Text) || ContainsNonBinaryDigit(e.Text)) | isMaxTxtLen;
        }

        #region ContainsNonBinaryDigit -This event will restrict constrols to enter other than Number

        /// <summary>
        /// This event will restrict constrols to enter other than Number
        /// </summary>
        /// <param name="str">string</param>
        /// <returns></returns>
        private bool ContainsNonBinaryDigit(string str)
        {
            // Matches any single character outside 0 and 1, so one such character anywhere makes
            // the whole input invalid.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("[^0-1]");
            return reg.IsMatch(str);
        }
        #endregion

        #region ClearAllTextBoxes

        /// <summary>
        /// Method to clear all text boxes
        /// </summary>
        private void ClearAllTextBoxes()
        {
            // Empties all five boxes whatever DataType is.
            txtByte.Clear();
            txtInt.Clear();
            txtWord.Clear();
            txtDword.Clear();
            txtDint.Clear();
        }
        #endregion

        /// <summary>
        /// Text Box ForeColor 
        /// </summary>
        /// <param name="foreColor"></param>
        private void SetTextBoxForeColor(System.Windows.Media.Brush foreColor)
        {
            // Applies one brush to all five boxes, including those not used by the current
            // DataType.
            txtByte.Foreground = foreColor;
            txtInt.Foreground = foreColor;
            txtWord.Foreground = foreColor;
            txtDword.Foreground = foreColor;
            txtDint.Foreground = foreColor;
        }

        #region Value_Fields_TextChangeds

        private void txtByte_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // An empty box sets Value to null, and the Value callback answers that by clearing
                // the boxes when Value was not already null.
                if (String.IsNullOrEmpty(txtByte.Text))
                {
                    this.Value = null;
                    return;
                }

                // Eight digits is a byte's width; longer text is ignored and Value keeps its
                // previous number.
                if(txtByte.Text.Length > 8)
                {
                    e.Handled = true;
                    return;
                }

                // Parses base 2 and then clamps: with Max 10, "1111" (15) becomes 10, and the
                // Value callback rewrites the box as "1010". If the clamped number equals the
                // current Value, no change is raised and the typed text stays.
                byte result = Convert.ToByte(txtByte.Text, 2);
                if (Max.HasValue)
                {
                    if (result > Max.Value)
                        result = (byte)Max.Value;
                }
                if (Min.HasValue)
                {
                    if (result < Min.Value)
                        result = (byte)Min.Value;
                }
                // When the number changes, the callback reformats the box without leading zeros,
                // e.g. "0011" becomes "11".
                this.Value = result;
            }
            catch (FormatException)
            {
                // Bad binary text from Convert is ignored and Value keeps its last number.
                e.Handled = true;
            }
            catch (OverflowException)
            {
                e.Handled = true;
            }
        }

        private void txtInt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (String.IsNullOrEmpty(txtInt.Text))
                {
                    this.Value = null;
                    return;
                }

                // There is no length check here, unlike the byte box; text over 16 digits makes
                // Convert throw, and the text is ignored as in the byte box.
                short result = Convert.ToInt16(txtInt.Text, 2);
                // Sixteen digits that start with 1 parse as a negative two's-complement number,
                // e.g. sixteen 1s give -1, so clamping compares signed values.
                if (Max.HasValue)
                {
                    if (result > Max.Value)
                        result = (short)Max.Value;
                }
                if (Min.HasValue)
                {
                    if (result < Min.Value)
                        result = (short)Min.Value;
                }
                this.Value = result;
            }
            catch (FormatException)
            {
                e.Handled = true;
            }
            catch (OverflowException)
            {
                e.Handled = true;
            }
        }

        private void txtWord_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (String.IsNullOrEmpty(txtWord.Text))
                {
                    this.Value = null;
                    return;
                }

                // Unsigned 16-bit, so sixteen 1s give 65535; a seventeenth digit makes Convert
                // overflow, and the text is ignored like bad digits.
                ushort result = Convert.ToUInt16(txtWord.Text, 2);
                if (Max.HasValue)
                {
                    if (result > Max.Value)
                        result = (ushort)Max.Value;

                }
                if (Min.HasValue)
                {
                    if (result < Min.Value)
                        result = (ushort)Min.Value;
                }
                this.Value = result;
            }
            catch (FormatException)
            {
                e.Handled = true;
            }
            catch (OverflowException)
            {
                e.Handled = true;
            }
        }

        private void txtDword_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (String.IsNullOrEmpty(txtDword.Text))
                {
                    this.Value = null;
                    return;
                }

                // Unsigned 32-bit, up to 4294967295. Comparing it with the int bounds widens both
                // sides to long, so the real values are compared.
                uint result = Convert.ToUInt32(txtDword.Text, 2);
                if (Max.HasValue)
                {
                    if (result > Max.Value)
                        result = (uint)Max.Value;

                }
                if (Min.HasValue)
                {
                    if (result < Min.Value)
                        result = (uint)Min.Value;


                }
                this.Value = result;
            }
            catch (FormatException)
            {
                e.Handled = true;
            }
            catch (OverflowException)
            {
                e.Handled = true;
            }
        }

        private void txtDint_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (String.IsNullOrEmpty(txtDint.Text))
                {
                    this.Value = null;
                    return;
                }

                // Signed 32-bit, so thirty-two digits starting with 1 give a negative number, e.g.
                // thirty-two 1s give -1. More than 32 digits overflow and are ignored.
                int result = Convert.ToInt32(txtDint.Text, 2);
                if (Max.HasValue)
                {
                    if (result > Max.Value)
                        result = Max.Value;
                }
                if (Min.HasValue)
                {
                    if (result < Min.Value)
                        result = Min.Value;
                }
                this.Value = result;
            }
            catch (FormatException)
            {
                e.Handled = true;
            }
            catch (OverflowException)
            {
                e.Handled = true;
            }
        }
        #endregion
        #endregion
    }
}
