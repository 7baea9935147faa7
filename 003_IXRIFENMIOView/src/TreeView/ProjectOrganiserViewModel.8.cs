using System.Windows;
using C1.WPF;
using GalaSoft.MvvmLight;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.View.ViewModel;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;

namespace IXRIFEN.MIO.View.TreeView
{
    public sealed partial class ProjectOrganiserViewModel : ViewModelBase
    {
    }
}
