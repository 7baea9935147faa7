/*
 * Code-behind for a user control whose only work is loading its XAML layout when constructed.
 */
namespace IXRIFEN.MIO.View.Views
{
    using System.Windows.Controls;
    using MahApps.Metro.Controls;

    /// <summary>
    /// ManualsView
    /// </summary>
    public partial class ManualsView : UserControl
    {
        public ManualsView()
        {
            // Builds the elements declared in XAML; named elements stay null until this call runs.
            this.InitializeComponent();
        }
    }
}
