using MahApps.Metro.Controls;
using IXRIFEN.CALTEVIA.ModbusQueryEditor.ViewModels;

namespace IXRIFEN.CALTEVIA.ModbusQueryEditor.Views
{
    /// <summary>
    /// Interaction logic for EditGroupNo.xaml
    /// </summary>
    public partial class EditGroupNo : MetroWindow
    {
        public EditGroupNo(EditGroupNoViewModel EditGroupNo)
        {
            InitializeComponent();
            // The caller supplies the view model; this window never creates its own.
            this.DataContext = EditGroupNo;
        }
    }
}
