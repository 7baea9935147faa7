/*
 * Serializable project record for DataContractSerializer in an empty namespace. The Order values
 * fix the element order from ProjectName through Headers, and the two dates are nullable so either
 * may be absent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{    
    [DataContractAttribute(Name = "Project", Namespace = "")]
    public class Project
    {
        #region Properties

        [DataMemberAttribute(Name = "ProjectName", Order = 1)]
        public string ProjectName { get; set; }

        [DataMemberAttribute(Name = "CreatedOn", Order = 2)]
        public DateTime? CreatedOn { get; set; }

        [DataMemberAttribute(Name = "LastModifiedOn", Order = 3)]
        public DateTime? LastModifiedOn { get; set; }

        [DataMemberAttribute(Name = "ToolVersion", Order = 4)]
        public string ToolVersion { get; set; }

        [DataMemberAttribute(Name="ProjectVersion",Order =5)]
        public string ProjectVersion { get; set; }

        [DataMemberAttribute(Name = "NumberOfHeadersConfigured", Order = 6)]
        public int NumberOfHeadersConfigured { get; set; }

        [DataMemberAttribute(Name="FieldBusId",Order =7)]
        public int FieldBusId { get; set; }

        [DataMemberAttribute(Name = "Headers", Order = 8)]
        public List<Header> Headers { get; set; }

        /// <summary>
        /// Not marked as a data member, so it is left out when the project is serialized and is
        /// false when one is read back.
        /// </summary>
        public bool IsInEditMode { get; set; }
        #endregion Properties
    }
}
