using System;
using IXRIFEN.MIO.Infrastructure;

namespace IXRIFEN.MIO.View.Services
{
    /// <summary>
    /// Opens the application's windows by type, handing the parameters to the window's constructor,
    /// and shows the application's own message box.
    /// </summary>
    public interface ICustomDialogService
    {
        bool? ShowDialog(Type type, params object[] parameters);

        void Show(Type type, params object[] parameters);

        void CloseDialog();

        bool? ShowMessageBox(string message, string title, MIOMessageBoxButtons buttons = MIOMessageBoxButtons.Ok, bool isCheckboxVisible = false, bool isInformationOnlyMessageBox = false);

        bool? ShowMessageBox(bool isMismatchErrorMessage);
    }
}
