using System.Windows;
using System.Windows.Controls;
using IXRIFEN.MIO.View.Operational;
using IXRIFEN.MIO.View.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.Infrastructure.Messages;

namespace IXRIFEN.MIO.View.TreeView
{
}
