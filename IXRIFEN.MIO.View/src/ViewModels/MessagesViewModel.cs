/*
 * Shows a repository's message log to the view and binds commands that clear it, save it and react
 * to a double click. Clearing calls the repository directly. Saving goes through the messenger: a
 * notification asks a receiver to open a save dialog, and the receiver passes the chosen path back
 * to CreateLogFile, which hands it to the repository. Clear and save are enabled only while the
 * log has entries.
 */
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControlLogic.Model;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.ViewModels
{
    public class MessagesViewModel : GalaSoft.MvvmLight.ViewModelBase
    {

        private ILogMessageRepository messageRepository;
      
        private ObservableCollection<MessageModel> messageList;

        public MessagesViewModel(ILogMessageRepository messageRepository)
        {
            this.messageRepository = messageRepository;
            ClearLogCommand = new RelayCommand(messageRepository.ClearMessageLog, CanClear);
            SaveLogCommand = new RelayCommand(SaveMessageLog, CanSave);
            MouseDoubleClickCommand = new RelayCommand<System.Windows.Input.MouseButtonEventArgs>(MouseDoubleClickCommandAction);
        }
    
        public ObservableCollection<MessageModel> MessageList
        {

            get
            {
                // Fetches the collection from the repository on every get, so each CanClear or
                // CanSave check calls GetMessageLogList again.
                return messageRepository.GetMessageLogList();

            }
        }
        /// <summary>
        /// Clear Log Command
        /// </summary>
        public ICommand ClearLogCommand { get; set; }
        /// <summary>
        /// Save Log Command
        /// </summary>
        public ICommand SaveLogCommand { get; set; }


        /// <summary>
        /// Mouse double click Command
        /// </summary>
        public ICommand MouseDoubleClickCommand { get; set; }

        /// <summary>
        /// save message logs
        /// </summary>
        private void SaveMessageLog()
        {
            // Only receivers registered with the SaveMessageLog token get this message. The
            // receiver that shows the dialog must invoke the callback with the selected path, or
            // nothing is written.
            MessengerInstance.Send<NotificationMessageAction<string>>(new NotificationMessageAction<string>("OpenFileSaveDialog", CreateLogFile), "SaveMessageLog");
        }
        /// <summary>
        ///  create  message logs
        /// </summary>
        /// <param name="path"></param>
        private void CreateLogFile(string path)
        {
            messageRepository.SaveMessageLog(path);
        }

        private void OnMouseDoubleClick(System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        #region Command Predicates

        private bool CanClear()
        {
            // A null or empty log disables the command, and CanSave applies the same rule.
            return MessageList != null && MessageList.Count > 0;
        }
        private bool CanSave()
     
        {
            return MessageList != null && MessageList.Count > 0;
        }
        
            #endregion

        #region CommandActions
        /// <summary>
        /// Mouse Double click action method
        /// </summary>
        /// <param name="e"></param>
        private void MouseDoubleClickCommandAction(System.Windows.Input.MouseButtonEventArgs e)
        {
            OnMouseDoubleClick(e);

        }

        #endregion
    }
}
