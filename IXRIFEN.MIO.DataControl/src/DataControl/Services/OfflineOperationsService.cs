using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControl.Properties;
using IXRIFEN.MIO.DataControl.Repositories;
using IXRIFEN.MIO.DataControlLogic;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;

namespace IXRIFEN.MIO.DataControl.Services
{
    /// <summary>
    /// Offline operations service. A base rack, or a header that needs a header assembly, is
    /// handled by HeaderAssemblyCompiler and HeaderAssemblyDecompiler; a plain header by Compiler
    /// and Decompiler.
    /// </summary>
    public class OfflineOperationsService : IOfflineOperationsService
    {
        /// <summary>
        /// Log message repository.
        /// </summary>
        private readonly ILogMessageRepository messageRepository;

        public OfflineOperationsService(ILogMessageRepository messageRepository)
        {
            this.messageRepository = messageRepository;
        }

        /// <summary>
        /// The base rack that holds the configuration of a base rack or of a header that needs a
        /// header assembly; null for a plain header.
        /// </summary>
        private static BaseRackModel BaseRackOf(HeaderModel header)
        {
            return header as BaseRackModel ?? (header.RequiresHeaderAssembly ? header.BaseRack : null);
        }

        private static bool IsAssembly(HeaderModel header)
        {
            return header is BaseRackModel || header.RequiresHeaderAssembly;
        }

        /// <summary>
        /// Builds the configuration image, then runs the module count, system power and field
        /// power checks of the models. Errors of the image build are thrown to the caller; failed
        /// checks give status false, their texts in errMessage and in the message log.
        /// </summary>
        public bool ValidateConfigurationService(HeaderModel header, out bool status, out byte[] configData, out string errMessage)
        {
            BaseRackModel baseRack = BaseRackOf(header);
            configData = IsAssembly(header) ? HeaderAssemblyCompiler.BuildConfigFileForBaseRack(baseRack) : Compiler.BuildConfigFile(header);

            HeaderModel checkedHeader = baseRack ?? header;
            // A base rack takes its module limit from its primary header.
            HeaderModel limitHeader = baseRack != null ? baseRack.PrimaryHeader : header;
            List<IOModuleModel> modules = checkedHeader.IOModuleCollection.ToList();
            List<string> errors = new List<string>();

            if (modules.Count > limitHeader.MaxNumberOfIOModules)
            {
                errors.Add(string.Format(Resources.CannotAddModulesMoreThanSpecified, limitHeader.MaxNumberOfIOModules));
            }

            // No module is deleted or moved, so the check covers the configuration as it is.
            if (!checkedHeader.SystemPowerConsumptionCheck(null))
            {
                errors.Add(Resources.SystemPowerConsumptionErrorDetected);
            }

            bool fieldPowerMatches = true;
            int errorAtSlotNo = 0;
            for (int i = 1; fieldPowerMatches && i < modules.Count; i++)
            {
                checkedHeader.FieldPowerDistributionCheckBeforeAdding(modules[i - 1], modules[i], ref fieldPowerMatches, ref errorAtSlotNo);
            }
            if (!fieldPowerMatches)
            {
                errors.Add(string.Format(Resources.FieldPowerDistributionErrorDetectedAtPosition, errorAtSlotNo));
            }

            status = errors.Count == 0;
            errMessage = string.Join(Environment.NewLine, errors);
            if (!status)
            {
                messageRepository.AddNewMessage(errMessage, MessageTypes.Error);
            }
            return status;
        }

        public void BuildAddressMap(HeaderModel header, List<MasterPLCMappingSettings> masterPLCMappingSettings, bool isMasterMappingEnabled)
        {
            new AddressMappingRuleEngine().BuildAddressMap(header, masterPLCMappingSettings, isMasterMappingEnabled);
        }

        public byte[] PrepareForceValueList(List<ChannelModel> forceValueList)
        {
            return Compiler.PrepareForceValueList(forceValueList);
        }

        public byte[] PrepareClearForceOutputValueList(List<ChannelModel> forceValueList)
        {
            return Compiler.PrepareClearForceOutputValueList(forceValueList);
        }

        public byte[] PrepareOnlineEditedParametersList(List<KeyValuePair<int, ParameterModel>> parametersData)
        {
            return Compiler.PrepareOnlineEditedParametersList(parametersData);
        }

        public byte[] PrepareOnlineEditedParametersStatusServiceDataList(List<KeyValuePair<int, ParameterModel>> parametersData)
        {
            return Compiler.PrepareOnlineEditedParametersStatusServiceDataList(parametersData);
        }

        public byte[] PrepareClearParameterList(List<KeyValuePair<int, ParameterModel>> parameterList)
        {
            return Compiler.PrepareClearParameterList(parameterList);
        }

        public List<ChannelModel> GetDecompiledForceValues(byte[] forceValueData)
        {
            return Decompiler.GetDecompiledForceValues(forceValueData);
        }

        public List<KeyValuePair<int, ParameterModel>> GetOnlineWrittenParameters(byte[] paramData)
        {
            return Decompiler.GetOnlineWrittenParameters(paramData);
        }

        public bool CheckWriteParameterComplete(int numberOfParameters, byte[] statusData)
        {
            return Decompiler.CheckWriteParameterComplete(numberOfParameters, statusData);
        }

        public ObservableCollection<DiagnosticInfo> ProcessSlotDiagnotics(byte[] slotDiagnosticBytes, MemoryType memoryType, HeaderModel header, int slotDiagnosticMaxSize, ObservableCollection<DiagnosticInfo> diagnosticInfoList)
        {
            return IsAssembly(header)
                ? HeaderAssemblyDecompiler.ProcessSlotDiagnotics(slotDiagnosticBytes, memoryType, BaseRackOf(header), slotDiagnosticMaxSize, diagnosticInfoList)
                : Decompiler.ProcessSlotDiagnotics(slotDiagnosticBytes, memoryType, header, slotDiagnosticMaxSize, diagnosticInfoList);
        }

        public List<Tuple<string, string, string>> ProcessErrorCodes(byte[] errorCodeBytes, MemoryType memoryType, HeaderModel header, int slotDiagnosticMaxSize)
        {
            return IsAssembly(header)
                ? HeaderAssemblyDecompiler.ProcessErrorCode(errorCodeBytes, memoryType, BaseRackOf(header), slotDiagnosticMaxSize)
                : Decompiler.ProcessErrorCode(errorCodeBytes, memoryType, header, slotDiagnosticMaxSize);
        }
    }
}
