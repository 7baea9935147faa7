using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.CommandWpf;
using IXRIFEN.MIO.View.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace IXRIFEN.MIO.View.TreeView
{
    public partial class MemoryView { }
}
