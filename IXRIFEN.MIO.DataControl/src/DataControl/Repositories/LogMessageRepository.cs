/*
 * Keeps an in-memory log of messages, newest first, and can write it to a text file.
 * GetMessageLogList returns the live collection itself, so callers see every insert and clear as
 * it happens. SaveMessageLog writes entries in the collection's current order, so the first line
 * of the file is the newest entry.
 */
using IXRIFEN.MIO.DataControlLogic.Model;
using IXRIFEN.MIO.Infrastructure;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.IO;

namespace IXRIFEN.MIO.DataControl.Repositories
{
    public class LogMessageRepository : ILogMessageRepository
    {
        private ObservableCollection<MessageModel> messageList;

        public LogMessageRepository()
        {
            messageList = new ObservableCollection<MessageModel>();
        }

        public ObservableCollection<MessageModel> GetMessageLogList()
        {
            return messageList;
        }
        
        public void AddNewMessage(string messageText, MessageTypes messageType)
        {
            if (messageList != null)
            {
                // Any text containing "Win32Error" is stored as the fixed disconnect text instead.
                if(messageText.Contains("Win32Error"))
                {
                    messageText = "Device is disconnected.";
                }
                // Inserting at index 0 keeps the newest message first.
                messageList?.Insert(0, new MessageModel()
                {
                    MessageText = messageText,
                    MessageType = messageType,
                    LogTime = DateTime.Now
                });
            }
        }

        public bool MessageExists(string message)
        {
            if(string.IsNullOrEmpty(message))
            {
                return false;
            }
            // The match is exact and case-sensitive against the stored text, so replaced
            // "Win32Error" texts no longer match their original wording.
            return messageList?.Any(m => m.MessageText.Equals(message)) ?? false;
        }

        public void ClearMessageLog()
        {
            messageList?.Clear();
        }

        public void SaveMessageLog(string path)
        {
            try
            {
                StringBuilder messageStr = new StringBuilder();
                int index = 0;
                foreach (var messageItem in messageList)
                {
                    index++;
                    messageStr.Append(index);
                    messageStr.Append("  ");
                    messageStr.Append(messageItem.LogTime);
                    messageStr.Append("  ");
                    messageStr.Append(messageItem.MessageType);
                    messageStr.Append("  ");
                    messageStr.Append(messageItem.MessageText);
                    messageStr.Append(Environment.NewLine);
                }

                // Replaces any existing file at the path.
                File.WriteAllText(path, messageStr.ToString());
            }

            catch (Exception)
            {
                throw;
            }
        }
    }
}
