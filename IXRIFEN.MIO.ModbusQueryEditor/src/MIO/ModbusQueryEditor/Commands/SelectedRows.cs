/*
 * Wraps a delegate as a WPF command: Execute hands its parameter straight to the delegate, and
 * CanExecute always returns true, so the command is never disabled.
 */
using System;
using System.Windows.Input;

namespace IXRIFEN.MIO.ModbusQueryEditor.Commands
{
    public class SelectedRows : ICommand
    {
        private readonly Action<object> _action;
        public SelectedRows(Action<object> action)
        {
            _action = action;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _action(parameter);
        }
    }
}
