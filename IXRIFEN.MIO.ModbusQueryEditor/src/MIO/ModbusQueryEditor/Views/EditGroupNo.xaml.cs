using MahApps.Metro.Controls;
using IXRIFEN.MIO.ModbusQueryEditor.ViewModels;

namespace IXRIFEN.MIO.ModbusQueryEditor.Views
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
            // The view model closes the dialog by raising CloseSignal once the new number is accepted.
            EditGroupNo.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(EditGroupNoViewModel.CloseSignal) && EditGroupNo.CloseSignal)
                {
                    Close();
                }
            };
        }
    }
}
