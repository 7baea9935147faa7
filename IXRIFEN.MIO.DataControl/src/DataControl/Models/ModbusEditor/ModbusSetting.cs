/*
 * Binds one editable setting row. Each property goes through MvvmLight's Set, so the view is told
 * only about values that actually change. The displayed name and the comment each have a separate
 * default text. ParameterValue and ActualValue are two independent fields stored side by side.
 */
using GalaSoft.MvvmLight;

namespace IXRIFEN.MIO.DataControl.Models.ModbusEditor
{
    /// <summary>
    /// One operation mode setting of the Modbus editor; ActualValue keeps the value last applied.
    /// </summary>
    public class ModbusSetting : ObservableObject
    {
        private string parameterName;

        public string ParameterName
        {
            get { return parameterName; }
            set { Set(() => ParameterName, ref parameterName, value); }
        }
        private string parameterNameDefaultText;

        public string ParameterNameDefaultText
        {
            get { return parameterNameDefaultText; }
            set { Set(() => ParameterNameDefaultText, ref parameterNameDefaultText, value); }
        }
        private string parameterValue;

        public string ParameterValue
        {
            get { return parameterValue; }
            set { Set(() => ParameterValue, ref parameterValue, value); }
        }
        /// <summary>
        /// Nothing in this class keeps ActualValue equal to ParameterValue; they stay different
        /// until some caller assigns one from the other.
        /// </summary>
        private string actualValue;

        public string ActualValue
        {
            get { return actualValue; }
            set { Set(() => ActualValue, ref actualValue, value); }
        }
        private string comment;

        public string Comment
        {
            get { return comment; }
            set { Set(() => Comment, ref comment, value); }
        }
        private string commentDefaultText;

        public string CommentDefaultText
        {
            get { return commentDefaultText; }
            set { Set(() => CommentDefaultText, ref commentDefaultText, value); }
        }
        private EditMethodModbus editMethod;

        public EditMethodModbus EditMethod
        {
            get { return editMethod; }
            set { Set(() => EditMethod, ref editMethod, value); }
        }
    }
}
