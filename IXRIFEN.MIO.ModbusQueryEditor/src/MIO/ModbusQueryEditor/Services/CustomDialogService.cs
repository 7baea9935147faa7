/*
 * Creates windows by reflection and shows them either modally or modelessly, owned by the
 * application's main window. The most recent window is kept in one field, which CloseDialog closes
 * and clears. The two ShowMessageBox overloads build a ModbusMessageBoxViewModel, pass it as the
 * sole constructor argument of ModbusMessageBoxView through ShowDialog, and close the dialog in a
 * finally block. The message box result comes from the view's MessageDialogResult rather than from
 * Window.ShowDialog.
 */
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.ViewModels;
using IXRIFEN.MIO.ModbusQueryEditor.Views;
using System;
using System.Windows;

namespace IXRIFEN.MIO.ModbusQueryEditor.Services
{
    public interface ICustomDialogService
    {
        bool? ShowDialog(Type type,
            params object[] parameters);

        void Show(Type type,
           params object[] parameters);

        void CloseDialog();

        bool? ShowMessageBox(string message, string title, MIOMessageBoxButtons messageBoxButtons = MIOMessageBoxButtons.OK);

        bool? ShowMessageBox(bool isMismatchErrorMessage);
    }

    public class CustomDialogService : ICustomDialogService
    {
        /// <summary>
        /// Holds only the last window opened by ShowDialog or Show; opening another window
        /// overwrites it, so CloseDialog affects only that latest one.
        /// </summary>
        private Window dialogWindow;

        #region ICustomDialogService Methods

        public void CloseDialog()
        {
            if (this.dialogWindow != null)
            {
                this.dialogWindow.Close();
                this.dialogWindow = null;
            }
        }

        public bool? ShowDialog(Type type,
            params object[] parameters)
        {
            if (type == null) { throw new System.ArgumentNullException("type"); }
            try
            {
                // The parameters must match a public constructor of the type; otherwise Activator
                // throws and the exception reaches the caller unchanged.
                object dialog = Activator.CreateInstance(type, parameters);

                if (dialog == null) { return false; }

                // A created object that is not a Window is never shown, and the method then falls
                // through to return true.
                if (dialog is Window)
                {
                    this.dialogWindow = dialog as Window;

                    this.dialogWindow.ShowActivated = true;
                    this.dialogWindow.ShowInTaskbar = false;
                    // Application.Current can be null outside a running WPF application, in which
                    // case the owner is set to null.
                    this.dialogWindow.Owner = Application.Current?.MainWindow;
                    bool? ret = this.dialogWindow.ShowDialog();
                    // For the message box view the button the user pressed is read from
                    // MessageDialogResult, replacing the value returned by Window.ShowDialog.
                    if (type == typeof(ModbusMessageBoxView))
                    {
                        ret= (this.dialogWindow as ModbusMessageBoxView).MessageDialogResult;
                    }
                    return ret;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return true;
        }

        /// <summary>
        /// Unlike ShowDialog, returns at once, shows the window in the taskbar, and leaves it
        /// stored so that CloseDialog can close it later.
        /// </summary>
        public void Show(Type type,
            params object[] parameters)
        {
            if (type == null) { throw new ArgumentNullException("type"); }
            try
            {
                object dialog = Activator.CreateInstance(type, parameters);
                if (dialog is Window)
                {
                    this.dialogWindow = dialog as Window;
                    this.dialogWindow.ShowActivated = true;
                    this.dialogWindow.ShowInTaskbar = true;
                    this.dialogWindow.Owner = Application.Current?.MainWindow;
                    this.dialogWindow.Show();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public bool? ShowMessageBox(string message, string title, MIOMessageBoxButtons messageBoxButtons = MIOMessageBoxButtons.OK)
        {
            ModbusMessageBoxViewModel modbusMessageBoxViewModel = new ModbusMessageBoxViewModel(title, message, messageBoxButtons);
            try
            {
                return ShowDialog(typeof(ModbusMessageBoxView), modbusMessageBoxViewModel);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs whether or not ShowDialog threw, closing the stored window and clearing the
                // field so a later CloseDialog does not touch it again.
                this.CloseDialog();
                modbusMessageBoxViewModel = null;
            }
        }

        public bool? ShowMessageBox( bool isMismatchErrorMessage)
        {
            // This overload has no caller-supplied text; the view model gets RetryOK buttons and
            // the mismatch flag.
            ModbusMessageBoxViewModel modbusMessageBoxViewModel = new ModbusMessageBoxViewModel(MIOMessageBoxButtons.RetryOK, isMismatchErrorMessage);
            try
            {           
                return ShowDialog(typeof(ModbusMessageBoxView), modbusMessageBoxViewModel);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                this.CloseDialog();
                modbusMessageBoxViewModel = null;
            }
        }

        #endregion
    }
}
