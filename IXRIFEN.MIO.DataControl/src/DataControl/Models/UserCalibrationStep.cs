/*
 * A bindable step in a calibration sequence with its index, name, selected and progressed flags,
 * and header and footer text. Every setter except StepName stores the value and raises
 * PropertyChanged by name. StepName is a plain auto-property, so changing it later sends no
 * notification.
 */
using GalaSoft.MvvmLight;

namespace IXRIFEN.MIO.DataControl.Models
{
    public class UserCalibrationStep : ObservableObject
    {
        private bool selected;
        private bool isProgressed;
        private int stepIndex;

        /// <summary>
        /// Assigns through the public setters, so each notifying property raises PropertyChanged
        /// once during construction. Header and footer default to empty strings when omitted.
        /// </summary>
        public UserCalibrationStep(int stepIndex, string stepName, bool selected, string headerText = "", string footerText = "")
        {
            this.StepIndex = stepIndex;
            this.StepName = stepName;
            this.Selected = selected;
            this.HeaderText = headerText;
            this.FooterText = footerText;
        }


      
        public string StepName { get; set; }
        public bool Selected
        {
            get
            {
                return this.selected;
            }
            set
            {
                this.selected = value;
                this.RaisePropertyChanged("Selected");
            }
        }
        public bool IsProgressed
        {
            get
            {
                return this.isProgressed;
            }
            set
            {
                this.isProgressed = value;
                this.RaisePropertyChanged("IsProgressed");
            }
        }
        public int StepIndex
        {
            get
            {
                return this.stepIndex;
            }
            set
            {
                this.stepIndex = value;
                this.RaisePropertyChanged("StepIndex");
            }
        }

        /// <summary>
        /// A private auto-property used as backing storage for HeaderText in place of a field.
        /// </summary>
        private string headerText { get; set; }
        public string HeaderText
        {
            get
            {
                return this.headerText;
            }
            set
            {
                this.headerText = value;
                this.RaisePropertyChanged("HeaderText");
            }
        }

        /// <summary>
        /// A private auto-property used as backing storage for FooterText, the same pattern as
        /// headerText.
        /// </summary>
        private string footerText { get; set; }
        public string FooterText
        {
            get
            {
                return this.footerText;
            }
            set
            {
                this.footerText = value;
                this.RaisePropertyChanged("FooterText");
            }
        }
    }
}
