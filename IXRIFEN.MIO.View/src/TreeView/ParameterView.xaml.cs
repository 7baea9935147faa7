using System.Windows;
using System.Windows.Controls;
using C1.WPF;
using C1.WPF.DataGrid;
using GalaSoft.MvvmLight.CommandWpf;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.ViewModel;

namespace IXRIFEN.MIO.View.TreeView
{
    public partial class ParameterView
    {
    }
}
