/*
 * Declares the message log's operations: read the list, add a typed message, test whether a text
 * already exists, clear the log and write it to a path.
 */
using IXRIFEN.MIO.DataControlLogic.Model;
using IXRIFEN.MIO.Infrastructure;
using System.Collections.ObjectModel;

namespace IXRIFEN.MIO.DataControl.Repositories
{
    /// <summary>
    /// The device tool's message log.
    /// </summary>
    public interface ILogMessageRepository
    {
        ObservableCollection<MessageModel> GetMessageLogList();

        void AddNewMessage(string messageText, MessageTypes messageType);

        bool MessageExists(string message);

        void ClearMessageLog();

        void SaveMessageLog(string path);
    }
}
