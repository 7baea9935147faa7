/*
 * Creates WPF windows by reflection from a type and constructor arguments and shows them modally
 * or modelessly, owned by the main window. The last window shown is kept in one field, which
 * CloseDialog closes and clears. The message-box helpers show MessageBoxView modally and call
 * CloseDialog in finally, so the field is null once they return.
 */
using System;
using System.Windows;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.ViewModel;
using IXRIFEN.MIO.View.Views;

namespace IXRIFEN.MIO.View.Services
{
    public class CustomDialogService : ICustomDialogService
    {
        /// <summary>
        /// Each ShowDialog or Show replaces this window, so CloseDialog acts only on the latest
        /// one.
        /// </summary>
        private Window dialogWindow;

        public void CloseDialog()
        {
            dialogWindow?.Close();
            dialogWindow = null;
        }
        /// <summary>
        /// Returns true if the created object is not a Window; otherwise it returns the window's
        /// DialogResult, or MessageBoxView's own result. Activator throws MissingMethodException
        /// when no constructor matches the parameters.
        /// </summary>
        public bool? ShowDialog(Type type, params object[] parameters)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            try
            {
                object window = Activator.CreateInstance(type, parameters);

                if (window == null)
                    return false;

                if (window is Window)
                {
                    dialogWindow = window as Window;
                    dialogWindow.ShowActivated = true;
                    dialogWindow.ShowInTaskbar = false;
                    // With no application or no main window, Owner is null and the window is
                    // unowned.
                    dialogWindow.Owner = Application.Current?.MainWindow;

                    //this will have return value
                    var result = dialogWindow.ShowDialog();
                    //if type is MessageBox then return the selected value
                    if(type == typeof(MessageBoxView))
                    {
                        // ShowDialog blocks until the window closes; MessageBoxView reports the
                        // chosen button through its own property instead.
                        result = ((MessageBoxView)dialogWindow).MessageDialogResult;
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                throw;
            }


            return true;
        }

        //added this function to show the dialog as non modal
        public void Show(Type type, params object[] parameters)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            
            try
            {
                object window = Activator.CreateInstance(type, parameters);

                if (window is Window)
                {
                    // Show returns at once, and the kept reference lets a later CloseDialog close
                    // this window; unlike the modal path, it appears in the taskbar.
                    dialogWindow = window as Window;
                    dialogWindow.ShowActivated = true;
                    dialogWindow.ShowInTaskbar = true;
                    dialogWindow.Owner = Application.Current?.MainWindow;
                    dialogWindow.Show();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        // No caller sets isInformationOnlyMessageBox; the box shows the buttons it is given.
        public bool? ShowMessageBox(string message, string title, MIOMessageBoxButtons buttons = MIOMessageBoxButtons.Ok, bool isCheckboxVisible = false, bool isInformationOnlyMessageBox = false)
        {
            var messageBoxViewModel = new MessageBoxViewModel(title, message, buttons, isCheckboxVisible);

            try
            {
                return ShowDialog(typeof(MessageBoxView), messageBoxViewModel);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs whether the box returned or threw, so the shared field is always cleared
                // afterwards.
                CloseDialog();
                messageBoxViewModel = null;
            }
        }
        //from project -> new -> confirm the changes show dialogbox - to make common and show other static message show
        public bool? ShowMessageBox(bool isMismatchErrorMessage)
        {
            // This overload always uses Yes/No buttons and passes the mismatch flag to the view
            // model.
            var messageBoxViewModel = new MessageBoxViewModel(MIOMessageBoxButtons.YesNo, isMismatchErrorMessage);

            try
            {
                return ShowDialog(typeof(MessageBoxView), messageBoxViewModel);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                CloseDialog();
                messageBoxViewModel = null;
            }
        }
    }
}
