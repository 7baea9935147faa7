using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using IXRIFEN.MIO.DataControl;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;
using IXRIFEN.MIO.View.Properties;
using IXRIFEN.MIO.View.Services;
using IXRIFEN.MIO.View.TreeView;

namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// The memory card dialog. A write puts the checked configuration image of the chosen station on the card as
    /// MIOcnfg.bin; a read takes MIOcnfg.bin from the card, reads it back into a header or a base rack and adds that
    /// station to the open project. The cards offered are the ready FAT32 drives that are neither fixed disks nor CD
    /// drives; any folder set as SelectedDrive stands for a card.
    /// </summary>
    public class ReadWriteSDCardViewModel : ViewModelBase
    {
        private readonly ICustomDialogService customDialogService;
        private readonly IProjectManagementService projectManagementService;
        private readonly ILogMessageRepository messageRepository;
        private readonly byte[] configData;
        private string selectedDrive;
        private bool closeSignal;

        /// <summary>
        /// operation is Operation.WriteToPLCSDCard or Operation.ReadFromPLCSDCard as a string. The project organiser
        /// needs no call: it follows the project's header collection, to which a read adds the station.
        /// </summary>
        public ReadWriteSDCardViewModel(string operation, ProjectOrganiserViewModel projectOrganiserViewModel, ICustomDialogService customDialogService,
            IProjectManagementService projectManagementService, ILogMessageRepository messageRepository, byte[] configData)
        {
            this.customDialogService = customDialogService;
            this.projectManagementService = projectManagementService;
            this.messageRepository = messageRepository;
            this.configData = configData;
            IsWrite = operation == Infrastructure.Operation.WriteToPLCSDCard.ToString();
            Title = IsWrite ? Constants.SDCardWrite : Constants.SDCardRead;
            DriveText = IsWrite ? Constants.DestinationMemoryCard : Constants.SourceMemoryCard;
            ButtonText = IsWrite ? Resources.WritetoSDCard : Resources.ReadfromSDCard;
            // Constants.RemovableDriveType names the drive type a card is not ("Fixed"), as CDFS names the CD drives.
            Drives = new ObservableCollection<string>(DriveInfo.GetDrives()
                .Where(d => d.DriveType.ToString() != Constants.RemovableDriveType && d.DriveType.ToString() != Constants.CDFS
                    && d.IsReady && d.DriveFormat == Constants.RequiredFileTypeForSDCardOperation)
                .Select(d => d.Name));
            SelectedDrive = Drives.FirstOrDefault();
            ExecuteCommand = new RelayCommand(() =>
            {
                if (string.IsNullOrEmpty(SelectedDrive))
                {
                    Report(Resources.SDCardNotAvailable, MessageTypes.Error);
                }
                else if (IsWrite)
                {
                    WriteConfiguration();
                }
                else
                {
                    ReadConfiguration();
                }
            });
        }

        public bool IsWrite { get; }

        public string Title { get; }

        public string DriveText { get; }

        public string ButtonText { get; }

        public ObservableCollection<string> Drives { get; }

        public string SelectedDrive
        {
            get { return selectedDrive; }
            set { Set(() => SelectedDrive, ref selectedDrive, value); }
        }

        public bool CloseSignal
        {
            get { return closeSignal; }
            set { Set(() => CloseSignal, ref closeSignal, value); }
        }

        public ICommand ExecuteCommand { get; }

        private void WriteConfiguration()
        {
            messageRepository.AddNewMessage(Resources.StartOfSDCardWrite, MessageTypes.Info);
            if (!Directory.Exists(SelectedDrive))
            {
                Report(Resources.DestinationDriveIsNotAvailable, MessageTypes.Error);
                return;
            }
            try
            {
                if (new DriveInfo(SelectedDrive).AvailableFreeSpace < configData.Length)
                {
                    Report(Resources.InsufficientMemoryAvailableInDestinationDrive, MessageTypes.Error);
                    return;
                }
                File.WriteAllBytes(Path.Combine(SelectedDrive, Constants.BinaryFileNameForSDCard), configData);
            }
            catch (UnauthorizedAccessException)
            {
                Report(Resources.NotHaveRequiredPermissionToAccessDrive, MessageTypes.Error);
                return;
            }
            catch (IOException)
            {
                Report(Resources.SDCardWriteUnsuccessful, MessageTypes.Error);
                return;
            }
            Report(Resources.SDCardWriteSuccessful, MessageTypes.Info);
            CloseSignal = true;
        }

        private void ReadConfiguration()
        {
            messageRepository.AddNewMessage(Resources.StartOfSDCardRead, MessageTypes.Info);
            if (!Directory.Exists(SelectedDrive))
            {
                Report(Resources.SourceDriveNotAvailable, MessageTypes.Error);
                return;
            }
            string file = Path.Combine(SelectedDrive, Constants.BinaryFileNameForSDCard);
            if (!File.Exists(file))
            {
                Report(Resources.ConfigurationFileNotAvailableInSourceDrive, MessageTypes.Error);
                return;
            }
            byte[] data;
            try
            {
                data = File.ReadAllBytes(file);
            }
            catch (UnauthorizedAccessException)
            {
                Report(Resources.NotHaveRequiredPermissionToAccessDrive, MessageTypes.Error);
                return;
            }
            ProjectModel project = projectManagementService.GetProjectsService()?.FirstOrDefault();
            if (project == null || !Decompiler.CompareConfigStartTag(data) || !Decompiler.CompareFileSize(data) || !Decompiler.CompareChecksum(data))
            {
                Report(Resources.SDCardReadUnsuccessful, MessageTypes.Error);
                return;
            }

            // A header image and a base rack image both name the station's ordering code at bytes 27 to 42.
            string orderingCode = Decompiler.ByteArrayToString(data.Skip(27).Take(16).ToArray());
            BaseRackInfo rackInfo = BaseRackReposiratory.BaseRackDescriptionCollection.FirstOrDefault(r => r.General.OrderingCode == orderingCode);
            HeaderModel station;
            HeaderModel header;
            if (rackInfo != null)
            {
                BaseRackModel rack = HeaderAssemblyDecompiler.CreateProjectFromConfiguration(data, project.FieldBusId);
                // As after an upload: the assembly modules take the slot names of the rack's description, and modules of
                // type 80 that carry parameters and channels are reserved ones.
                foreach (RackSlotInfo slot in rackInfo.SlotConfig.RackSlots)
                {
                    rack.AssemblyModules.Where(m => m.SlotNo == slot.SlotNo).ToList().ForEach(m => m.SystemModuleSlotNo = slot.SystemModuleSlotNo);
                }
                rack.IOModuleCollection.Where(m => m.ModuleType == 80 && m.ParametersList != null && m.ProcessDataChannels != null).ToList().ForEach(m => m.IsReserved = true);
                station = rack;
                header = rack.PrimaryHeader;
            }
            else
            {
                station = header = Decompiler.CreateProjectFromConfiguration(data, project.FieldBusId);
            }

            if (!IsOfFieldBus(header, project.FieldBusId))
            {
                Report(Resources.ErrorWhileReadingSDCardFieldBusIDMismatch, MessageTypes.Error);
                return;
            }
            if (project.HeaderCollection.Any(h => string.Equals(h.UserName, station.UserName, StringComparison.InvariantCultureIgnoreCase)))
            {
                Report(Resources.HeaderUserNameExitsCanNotAddConfigurationFromSDcard, MessageTypes.Error);
                return;
            }
            if (station is BaseRackModel baseRack)
            {
                projectManagementService.AddBaseRackService(baseRack);
            }
            else
            {
                projectManagementService.AddHeaderService(station);
            }
            Report(Resources.SDCardReadSuccessful, MessageTypes.Info);
            CloseSignal = true;
        }

        /// <summary>
        /// A header that holds the fieldbus parameter (0x1100/255) must name the project's fieldbus there, as an upload
        /// checks it; any other header must be described in the catalogue for that fieldbus.
        /// </summary>
        private static bool IsOfFieldBus(HeaderModel header, int fieldBusId)
        {
            Parameter fieldBusParameter = header?.ProjectParameters?.FirstOrDefault(p => p.Index == 0x1100 && p.SubIndex == 255);
            if (fieldBusParameter != null)
            {
                return fieldBusParameter.Value == fieldBusId.ToString();
            }
            string fieldBusName = SystemSettings.SystemSetting.FieldBuses.FirstOrDefault(f => f.Id == fieldBusId)?.Name?.Trim();
            return header != null && HeaderReposiratory.HeaderDeviceDescriptionCollection.Any(h => h.General.OrderingCode == header.OrderingCode && h.General.FieldBus?.Trim() == fieldBusName);
        }

        private void Report(string message, MessageTypes messageType)
        {
            messageRepository.AddNewMessage(message, messageType);
            customDialogService.ShowMessageBox(message, messageType == MessageTypes.Error ? Resources.Error : Resources.Info, MIOMessageBoxButtons.Ok);
        }
    }
}
