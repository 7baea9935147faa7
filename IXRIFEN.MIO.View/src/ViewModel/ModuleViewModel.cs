/*
 * Abstract base for module tree nodes. It declares a module's descriptive, slot, offset,
 * parameter, channel and memory data as virtual auto-properties. Subclasses override these to
 * forward to their own model; the base versions only store values and raise no notification. Only
 * the three error properties have backing fields and raise change notifications. Every subclass
 * must implement ResetParametersToDefault.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;

namespace IXRIFEN.MIO.View.ViewModel
{
    public abstract class ModuleViewModel : TreeNodeViewModel
    {
        #region Field

        private string errorCode;

        private string errorCodeHex;

        private string errorDescription;

        #endregion Field

        #region Property

        public virtual string UserName { get; set; }

        public virtual string OrderingCode { get; set; }

        public virtual string VersionInfo { get; set; }

        public virtual string Description { get; set; }

        public virtual string IconPath { get; set; }

        public virtual string ImagePath { get; set; }

        public virtual string ImagePathSys { get; set; }

        public virtual bool IsUnknown { get; set; }

        public virtual int? SlotNo { get; set; }

        public virtual string SystemModuleSlotNo { get; set; }

        public virtual Specification[] Specifications { get; set; }

        /// <summary>
        /// The offset properties are not overridden by IOModuleViewModel, so for it they remain
        /// plain stored values.
        /// </summary>
        public virtual int ModuleOffsetIX { get; set; }

        public virtual int ModuleOffsetIW { get; set; }

        public virtual int ModuleOffsetQX { get; set; }

        public virtual int ModuleOffsetQW { get; set; }

        public virtual int ModuleOffsetSB { get; set; }

        public virtual bool IsOnline { get; set; }

        /// <summary>
        /// Raises "ErrorCode" on every assignment, even when the value is unchanged.
        /// </summary>
        public string ErrorCode
        {
            get
            {
                return this.errorCode;
            }
            set
            {
                this.errorCode = value;
                RaisePropertyChanged("ErrorCode");
            }
        }

        public string ErrorCodeHex
        {
            get
            {
                return this.errorCodeHex;
            }

            set
            {
                this.errorCodeHex = value;
                RaisePropertyChanged("ErrorCodeHex");
            }
        }

        public string ErrorDescription
        {
            get
            {
                return this.errorDescription;
            }

            set
            {
                this.errorDescription = value;
                RaisePropertyChanged("ErrorDescription");
            }
        }

        public virtual string Status { get; set; }

        public virtual ObservableCollection<ParameterModel> ParametersList { get; set; }

        public virtual List<ChannelModel> ProcessDataChannels { get; set; }

        public virtual List<DeviceMemoryTypeModel> DeviceMemoryInfo { get; set; }

        public virtual int SystemCurrentConsumption { get; set; }

        /// <summary>
        /// Not virtual, so subclasses cannot redirect it to a model; it is always a plain stored
        /// value.
        /// </summary>
        public int SystemCurrentSummation { get; set; }

        public virtual int Position { get; set; }

        #endregion Property

        /// <summary>
        /// Each concrete module decides how its parameters return to defaults; IOModuleViewModel
        /// forwards to its model.
        /// </summary>
        public abstract void ResetParametersToDefault();
    }
}
