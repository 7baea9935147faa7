/*
 * MetroWindow whose layout comes from XAML; the parameterless constructor leaves DataContext
 * unset, while the other binds the given ChangeVersionViewModel after InitializeComponent builds
 * the tree.
 */
#region  USING DIRECTIVES

using MahApps.Metro.Controls; 
using IXRIFEN.MIO.View.Properties; 
using IXRIFEN.MIO.View.ViewModel;
using System.Windows; 
using System.Windows.Controls;
using System.Windows.Forms;

#endregion

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for ChangeVersionView.xaml
    /// </summary>
    public partial class ChangeVersionView : MetroWindow
    {
        #region CONSTRUCTOR
        public ChangeVersionView()
        {
            InitializeComponent();
        }

        public ChangeVersionView(ChangeVersionViewModel replaceDeviceVerViewModel)
        {
            InitializeComponent();
            DataContext = replaceDeviceVerViewModel;
        }
        #endregion
    }
}
