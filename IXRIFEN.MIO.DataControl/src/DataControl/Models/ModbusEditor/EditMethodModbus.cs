/*
 * Observable edit-method description for a Modbus field, with its type, choice options, a rule and
 * a parent value.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    public class EditMethodModbus : ObservableObject
    {
        /// <summary>
        /// Type and ParentValue are plain auto properties and raise no change notification, unlike
        /// Options and Rule.
        /// </summary>
        public string Type { get; set; }
        private ObservableCollection<OptionModbus> options;

        public ObservableCollection<OptionModbus> Options
        {
            get { return options; }
            set { Set(() => Options, ref options, value); }
        }

        private RuleModbus rule;

        public RuleModbus Rule
        {
            get { return rule; }
            set { Set(() => Rule, ref rule, value); }
        }
        public string ParentValue { get; set; }

    }
}
