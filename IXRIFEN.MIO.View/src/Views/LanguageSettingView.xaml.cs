/*
 * MetroWindow loaded from XAML; only the second constructor binds a LanguageSettingViewModel,
 * assigning it after InitializeComponent, while the first leaves DataContext unset.
 */
#region  USING DIRECTIVES

using MahApps.Metro.Controls;
using IXRIFEN.MIO.View.ViewModel;
using System.Windows;

#endregion

namespace IXRIFEN.MIO.View.Views
{
    /// <summary>
    /// Interaction logic for LanguageSettingView.xaml
    /// </summary>
    public partial class LanguageSettingView : MetroWindow
    {
        #region CONSTRUCTOR
        public LanguageSettingView()
        {
            InitializeComponent();
        }     

        public LanguageSettingView(LanguageSettingViewModel languageSettingViewModel)
        {
            InitializeComponent();
            DataContext = languageSettingViewModel;
        }
        #endregion
    }
}
