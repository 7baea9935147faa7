/*
 * Backs the dialog that changes a query group's number. The EditGroup passed in is kept as the
 * bound object, and the dialog's command validates its NewGroupNo. A number already in
 * ExitingGroup, or one above 255, makes the injected dialog service show an error and leaves the
 * dialog open. An accepted number sets DialogResult and CloseSignal for the view, then broadcasts
 * the same EditGroup instance under the "UpdateGroupNo" token so that a listener can apply the
 * change.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using IXRIFEN.MIO.DataControl.Models.ModbusEditor;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.ModbusQueryEditor.Properties;
using IXRIFEN.MIO.ModbusQueryEditor.Services;
using IXRIFEN.MIO.ModbusQueryEditor.Utilities;
using System;
using System.Linq;
using System.Windows.Input;
namespace IXRIFEN.MIO.ModbusQueryEditor.ViewModels
{
    public class EditGroupNoViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private bool? dialogResult;
        private bool closeSignal;
        private EditGroup editGroupNo;
        public int OldGroupNo = 0;
        public int NewGroupNo = 0;
        private readonly ICustomDialogService customDialogService;

        #region constructor
        /// <summary>
        /// The command is built here, so EditGroupCommand always runs against whatever EditGroupNo
        /// holds when it is clicked.
        /// </summary>
        public EditGroupNoViewModel(EditGroup objQueryGroup, ICustomDialogService customDialogService)
        {
            EditGroupNo = objQueryGroup;
            this.customDialogService = customDialogService;
            EditGroupCommand = new RelayCommand(EditGroupClick);
        }
        #endregion

        #region properties
        public EditGroup EditGroupNo
        {
            get { return editGroupNo; }
            set { Set(() => EditGroupNo, ref editGroupNo, value); }
        }

        public bool? DialogResult
        {
            get => dialogResult;
            set => Set(() => DialogResult, ref dialogResult, value);
        }

        public bool CloseSignal
        {
            get => closeSignal;
            set => Set(() => CloseSignal, ref closeSignal, value);
        }
        public ICommand EditGroupCommand { get; set; }
        #endregion


        #region Method
        /// <summary>
        /// Method : Edit group click
        /// Purpose : To Edit the queri group no
        /// </summary>
        private void EditGroupClick()
        {
            try
            {
                // A null ExitingGroup skips the duplicate check entirely. Otherwise any match
                // counts; for example, ExitingGroup {1, 3} with NewGroupNo 3 shows the duplicate
                // error and returns without closing.
                if (EditGroupNo.ExitingGroup != null && EditGroupNo.ExitingGroup.Count(x => x == EditGroupNo.NewGroupNo) > 0)
                {
                    customDialogService.ShowMessageBox(Resources.ErrorMessageContent_M007,
                                       Resources.Error, MIOMessageBoxButtons.OK);
                    return;
                }
                else if (EditGroupNo.NewGroupNo > 255)
                {
                    customDialogService.ShowMessageBox(Resources.GroupNumberShouldBeWithinTheRange, Resources.Error, MIOMessageBoxButtons.OK);
                    return;
                }
                else
                {
                    // Both flags go through Set, so they raise PropertyChanged only when their
                    // value actually changes.
                    DialogResult = true;
                    CloseSignal = true;
                    // The message carries a reference to EditGroupNo, not a copy. Only recipients
                    // registered for NotificationMessage<EditGroup> with the "UpdateGroupNo" token
                    // receive it.
                    MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.
                                NotificationMessage<EditGroup>(this.EditGroupNo, "UpdateGroupNo"),
                                "UpdateGroupNo");
                }                
            }
            catch (Exception)
            {
                // Rethrowing with a bare throw keeps the original stack trace.
                throw;
            }
        }
        #endregion
    }
}
