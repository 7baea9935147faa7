/*
 * Serializable form of an edit method with the same four members as EditMethodModbus; DataMember
 * Order fixes the element sequence as Type, Rule, Options, ParentValue.
 */
using IXRIFEN.MIO.Infrastructure;
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using GalaSoft.MvvmLight;
namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor

{
    [DataContract(Name = "ImportEditMethod", Namespace = "")]
    public class ImportEditMethod
    {
        [DataMember(Name = "Type", Order = 1)]
        public string Type { get; set; }

        [DataMember(Name = "Rule", Order = 2)]
        public RuleModbus Rule { get; set; }

        [DataMember(Name = "Options", Order = 3)]
        public ObservableCollection<OptionModbus> Options { get; set; }

        [DataMember(Name = "ParentValue", Order = 4)]
        public string ParentValue { get; set; }
    }
}
