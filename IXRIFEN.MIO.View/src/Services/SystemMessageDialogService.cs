/*
 * Shows a window of a given type modally, owned by the main window, and maps its bool? result to a
 * Windows Forms DialogResult.
 */
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.ViewModel;
using IXRIFEN.MIO.View.Views;
using Microsoft.Win32;
using System;
using System.Windows;
using DialogResult = System.Windows.Forms.DialogResult;

namespace IXRIFEN.MIO.View.Services
{
    public class SystemMessageDialogService : ISystemMessageDialogService
    {
        private Window dialogWindow;
        public void CloseDialog()
        {
            throw new NotSupportedException();
        }


        
        /// <summary>
        /// The type needs a public parameterless constructor; any exception while creating or
        /// showing the window yields Cancel, as does a type that is not a Window.
        /// </summary>
        public DialogResult ShowDialog(Type type, string title, bool overwritePrompt, bool validateItems, bool addExtension, bool createPrompt, string defaultExtension, string fileName)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            try
            {
                object window = Activator.CreateInstance(type);

                if (window == null)
                    return DialogResult.No;

                if (window is Window)
                {
                    dialogWindow = window as Window;
                    dialogWindow.ShowActivated = true;
                    dialogWindow.ShowInTaskbar = false;
                    dialogWindow.Owner = Application.Current?.MainWindow;
                    // True maps to OK and false to Cancel; a null result makes the bool cast
                    // throw, which the catch also turns into Cancel.
                    return (bool)dialogWindow.ShowDialog() ? DialogResult.OK : DialogResult.Cancel;
                }
            }
            catch (Exception)
            {
                return DialogResult.Cancel;
            }


            return DialogResult.Cancel;
        }
    }
}
