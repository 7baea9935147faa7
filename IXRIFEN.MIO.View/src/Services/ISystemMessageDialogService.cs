using System;
using DialogResult = System.Windows.Forms.DialogResult;

namespace IXRIFEN.MIO.View.Services
{
    /// <summary>
    /// Shows a window created with its parameterless constructor and reports the outcome as a
    /// Windows Forms result.
    /// </summary>
    public interface ISystemMessageDialogService
    {
        void CloseDialog();

        DialogResult ShowDialog(Type type, string title, bool overwritePrompt, bool validateItems, bool addExtension, bool createPrompt, string defaultExtension, string fileName);
    }
}
