using System.Windows;
using System.Windows.Controls;
using IXRIFEN.MIO.View.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace IXRIFEN.MIO.View.TreeView
{
}
