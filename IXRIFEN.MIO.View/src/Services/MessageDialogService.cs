/*
 * Wraps Windows Forms MessageBox.Show and returns the button pressed as a DialogResult; the
 * two-argument overload shows only an OK button and no icon.
 */
using System.Windows.Forms;

namespace IXRIFEN.MIO.View.Services
{
    
    public class MessageDialogService: IMessageDialogService
    {
        public DialogResult ShowMessage(string message, string title)
        {
            
            return MessageBox.Show(message,title);
        } 
        public DialogResult ShowMessage(string message, string title, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon)
        {
            return MessageBox.Show(message, title, messageBoxButtons, messageBoxIcon);
        }
    }
}
