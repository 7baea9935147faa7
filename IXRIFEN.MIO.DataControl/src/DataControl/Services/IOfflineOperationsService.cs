using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using IXRIFEN.MIO.Infrastructure;

namespace IXRIFEN.MIO.DataControl.Services
{
    /// <summary>
    /// Configuration jobs that need no device: check a header or base rack and build its
    /// configuration image, build the address map, prepare the force and parameter lists sent to
    /// the device and decode what the device sends back.
    /// </summary>
    public interface IOfflineOperationsService
    {
        /// <summary>
        /// Builds the configuration image of a header or base rack and runs the checks of its
        /// models. Returns the same value as status.
        /// </summary>
        bool ValidateConfigurationService(HeaderModel header, out bool status, out byte[] configData, out string errMessage);

        void BuildAddressMap(HeaderModel header, List<MasterPLCMappingSettings> masterPLCMappingSettings, bool isMasterMappingEnabled);

        byte[] PrepareForceValueList(List<ChannelModel> forceValueList);

        byte[] PrepareClearForceOutputValueList(List<ChannelModel> forceValueList);

        byte[] PrepareOnlineEditedParametersList(List<KeyValuePair<int, ParameterModel>> parametersData);

        byte[] PrepareOnlineEditedParametersStatusServiceDataList(List<KeyValuePair<int, ParameterModel>> parametersData);

        byte[] PrepareClearParameterList(List<KeyValuePair<int, ParameterModel>> parameterList);

        List<ChannelModel> GetDecompiledForceValues(byte[] forceValueData);

        List<KeyValuePair<int, ParameterModel>> GetOnlineWrittenParameters(byte[] paramData);

        bool CheckWriteParameterComplete(int numberOfParameters, byte[] statusData);

        ObservableCollection<DiagnosticInfo> ProcessSlotDiagnotics(byte[] slotDiagnosticBytes, MemoryType memoryType, HeaderModel header, int slotDiagnosticMaxSize, ObservableCollection<DiagnosticInfo> diagnosticInfoList);

        List<Tuple<string, string, string>> ProcessErrorCodes(byte[] errorCodeBytes, MemoryType memoryType, HeaderModel header, int slotDiagnosticMaxSize);
    }
}
