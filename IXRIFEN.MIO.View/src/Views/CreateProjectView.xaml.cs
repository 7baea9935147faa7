/*
 * A window that shows the view model passed to its constructor, assigned as data context before
 * InitializeComponent so XAML bindings find it from the start.
 */
using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for CreateProjectView.xaml
    /// </summary>
    public partial class CreateProjectView : MetroWindow
    {
        public CreateProjectView(CreateProjectViewModel createProjectViewModel)
        {
            DataContext = createProjectViewModel;
            InitializeComponent();
        }
    }
}
