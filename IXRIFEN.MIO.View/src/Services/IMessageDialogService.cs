/*
 * Declares two Windows Forms message box calls that return a DialogResult: one with only a message
 * and title, one that also sets the buttons and icon.
 */
using System.Windows.Forms;

namespace IXRIFEN.MIO.View.Services
{
    /// <summary>
    /// Windows Forms message boxes.
    /// </summary>
    public interface IMessageDialogService
    {
        DialogResult ShowMessage(string message, string title);

        DialogResult ShowMessage(string message, string title, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon);
    }
}
