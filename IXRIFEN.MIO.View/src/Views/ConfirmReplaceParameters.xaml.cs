/*
 * MetroWindow bound to a ChangeVersionViewModel, the same type ChangeVersionView uses, so one
 * instance can back both windows; DataContext is assigned after InitializeComponent.
 */
#region  USING DIRECTIVES

using MahApps.Metro.Controls;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties; 
using IXRIFEN.MIO.View.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

#endregion

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for ConfirmReplaceParameters.xaml
    /// </summary>
    public partial class ConfirmReplaceParameters : MetroWindow
    {
        #region CONSTRUCTOR
        public ConfirmReplaceParameters(ChangeVersionViewModel replaceDeviceVerViewModel)
        {
            InitializeComponent();
            DataContext = replaceDeviceVerViewModel;
        }
        #endregion
    }
}
