using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using C1.WPF;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Services;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for IPTextBox.xaml: an IPv4 address typed in four segments, built like DefaultGatewayTextBox.
    /// Address joins the segments with dots; the first three take 0 to 255 and the last LastSegmentMinValue to
    /// LastSegmentMaxValue.
    /// </summary>
    public partial class IPTextBox : UserControl
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            "Address", typeof(string), typeof(IPTextBox), new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
                PropertyChangedCallback = AddressChanged
            });

        private readonly List<C1MaskedTextBox> segments;
        private readonly ICustomDialogService customDialogService = new CustomDialogService();
        private bool suppressAddressUpdate;

        public IPTextBox()
        {
            InitializeComponent();
            segments = new List<C1MaskedTextBox> { FirstSegment, SecondSegment, ThirdSegment, LastSegment };
        }

        public int LastSegmentMinValue { get; set; } = 0;

        public int LastSegmentMaxValue { get; set; } = 255;

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        private static void AddressChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var ipTextBox = (IPTextBox)dependencyObject;
            string[] parts = (e.NewValue as string ?? string.Empty).Split('.');
            // Filling the segments would rebuild Address from half-filled parts, so that write-back is held off.
            ipTextBox.suppressAddressUpdate = true;
            for (int i = 0; i < ipTextBox.segments.Count; i++)
            {
                ipTextBox.segments[i].Text = i < parts.Length ? parts[i] : string.Empty;
            }
            ipTextBox.suppressAddressUpdate = false;
        }

        private void Segment_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!suppressAddressUpdate)
            {
                Address = string.Join(".", segments.Select(segment => segment.Text));
            }
        }

        /// <summary>
        /// Only digits enter a segment; a dot moves on to the next one.
        /// </summary>
        private void Segment_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text == ".")
            {
                ((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            e.Handled = !e.Text.All(char.IsDigit);
        }

        /// <summary>
        /// A segment out of its range is emptied, with the range in a message.
        /// </summary>
        private void Segment_LostFocus(object sender, RoutedEventArgs e)
        {
            var segment = (C1MaskedTextBox)sender;
            int min = segment == LastSegment ? LastSegmentMinValue : 0;
            int max = segment == LastSegment ? LastSegmentMaxValue : 255;
            if (segment.Value.Length > 0 && (int.Parse(segment.Value) < min || int.Parse(segment.Value) > max))
            {
                segment.Value = string.Empty;
                customDialogService.ShowMessageBox(Properties.Resources.ValueMustBeBetweenMinAndMaxValue + $" ({min} - {max})", string.Empty, MIOMessageBoxButtons.Ok, false);
            }
        }
    }
}
