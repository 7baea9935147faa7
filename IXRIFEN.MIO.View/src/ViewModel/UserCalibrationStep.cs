/*
 * Represents one step of a calibration sequence for data binding: its index, its name, whether it
 * is selected or progressed, and its header and footer text. Every setter except StepName's raises
 * a change notification, so a bound view updates when a step is selected or marked as progressed.
 * Changes to StepName notify nothing.
 */
using GalaSoft.MvvmLight;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class UserCalibrationStep : ObservableObject
    {
        private bool selected;

        public string StepName { get; set; }
        public bool Selected
        {
            get => selected;
            set
            {
                selected = value;
                RaisePropertyChanged(nameof(Selected));
            }
        }
        private bool isProgressed;

        public bool IsProgressed
        {
            get => isProgressed;
            set
            {
                isProgressed = value;
                RaisePropertyChanged(nameof(IsProgressed));
            }
        }
        private int stepIndex;

        public int StepIndex
        {
            get => stepIndex;
            set
            {
                stepIndex = value;
                RaisePropertyChanged(nameof(StepIndex));
            }
        }

        /// <summary>
        /// Assigns through the properties, so four of them raise notifications and StepName does
        /// not. Action and info default to empty strings, so HeaderText and FooterText start empty
        /// rather than null.
        /// </summary>
        public UserCalibrationStep(int index, string title, bool isEnabled, string action = "", string info = "")
        {
            StepIndex = index;
            StepName = title;
            Selected = isEnabled;
            HeaderText = action;
            FooterText = info;
        }
        /// <summary>
        /// This backing store is itself an auto-property rather than a field, and HeaderText reads
        /// and writes through it.
        /// </summary>
        private string headerText { get; set; }
        public string HeaderText
        {
            get => headerText;
            set
            {
                headerText = value;
                RaisePropertyChanged(nameof(HeaderText));
            }
        }

        private string footerText { get; set; }
        public string FooterText
        {
            get => footerText;
            set
            {
                footerText = value;
                RaisePropertyChanged(nameof(FooterText));
            }
        }
    }
}
