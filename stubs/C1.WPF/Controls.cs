// Stand-in for the ComponentOne WPF controls (assembly C1.WPF.4), which no package registry here serves. It holds only
// the members that parts 002 and 003 use, each built on the WPF control that does the same work: the tab control and
// tab item, the numeric box, the masked text box (a plain text box: no caller sets a mask), the tree view and tree view
// item, and the data template selector. The XAML namespace URI that their .xaml files use maps here.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF")]
[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.Docking")]
[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.PdfViewer")]

namespace C1.WPF
{
    /// <summary>
    /// Tells that a property of type T changed (its handlers read the sender, not the values).
    /// </summary>
    public class PropertyChangedEventArgs<T> : EventArgs
    {
    }

    /// <summary>
    /// A WPF TabControl whose SelectionChanged reports only its own tab changes: selection changes of lists, combo boxes
    /// and grids inside its tabs stop here instead of reaching its handlers, which read the args as tab items.
    /// </summary>
    public class C1TabControl : TabControl
    {
        static C1TabControl()
        {
            EventManager.RegisterClassHandler(typeof(C1TabControl), Selector.SelectionChangedEvent,
                new SelectionChangedEventHandler((sender, e) => e.Handled |= e.OriginalSource != sender));
        }
    }

    public class C1TabItem : TabItem
    {
    }

    /// <summary>
    /// A text box for a number: Value follows the text while it parses as a number, kept between Minimum and Maximum;
    /// when the box loses the keyboard focus its text shows Value again.
    /// </summary>
    public class C1NumericBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double),
            typeof(C1NumericBox), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double),
            typeof(C1NumericBox), new PropertyMetadata(double.MinValue, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double),
            typeof(C1NumericBox), new PropertyMetadata(double.MaxValue, OnRangeChanged));

        private bool valueFromText;

        public C1NumericBox()
        {
            ShowValue();
        }

        public event EventHandler<PropertyChangedEventArgs<double>> ValueChanged;

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double typed))
            {
                valueFromText = true;
                try
                {
                    Value = typed;
                }
                finally
                {
                    valueFromText = false;
                }
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            ShowValue();
        }

        private void ShowValue()
        {
            string text = Value.ToString(CultureInfo.CurrentCulture);
            if (Text != text)
            {
                Text = text;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (C1NumericBox)d;
            if (!box.valueFromText)
            {
                box.ShowValue();
            }
            box.ValueChanged?.Invoke(box, new PropertyChangedEventArgs<double>());
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var box = (C1NumericBox)d;
            return Math.Max(box.Minimum, Math.Min(box.Maximum, (double)value));
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }
    }

    /// <summary>
    /// A text box whose Value is its text (no caller sets a mask, so nothing is left out of it).
    /// </summary>
    public class C1MaskedTextBox : TextBox
    {
        public string Value
        {
            get => Text;
            set => Text = value ?? string.Empty;
        }
    }

    /// <summary>
    /// A WPF TreeView whose items are C1TreeViewItem containers and whose SelectionChanged reports the containers of the
    /// item that is selected now (AddedItems) and of the one selected before (RemovedItems).
    /// </summary>
    public class C1TreeView : TreeView
    {
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged",
            RoutingStrategy.Direct, typeof(SelectionChangedEventHandler), typeof(C1TreeView));

        private C1TreeViewItem selectedContainer;

        public C1TreeView()
        {
            AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(OnItemSelected));
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add => AddHandler(SelectionChangedEvent, value);
            remove => RemoveHandler(SelectionChangedEvent, value);
        }

        protected override DependencyObject GetContainerForItemOverride() => new C1TreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is C1TreeViewItem;

        private void OnItemSelected(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is C1TreeViewItem container && !ReferenceEquals(container, selectedContainer))
            {
                C1TreeViewItem previous = selectedContainer;
                selectedContainer = container;
                object[] removed = previous == null ? Array.Empty<object>() : new object[] { previous };
                RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, new object[] { container }));
            }
        }
    }

    public class C1TreeViewItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride() => new C1TreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is C1TreeViewItem;
    }

    /// <summary>
    /// A DataTemplateSelector with its own resource dictionary, from which a derived selector picks its templates.
    /// </summary>
    public class C1DataTemplateSelector : DataTemplateSelector
    {
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
    }
}
