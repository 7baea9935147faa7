/*
 * Holds a display text. It is either given directly, or found by parsing a hexadecimal error code
 * and matching it against a list of error entries.
 */
using System.Collections.Generic;
using System.Globalization;
using GalaSoft.MvvmLight;
using IXRIFEN.MIO.DataControlLogic.Models;

namespace IXRIFEN.MIO.View.ViewModel
{
    public sealed class ShowDescriptionViewModel : ObservableObject
    {
        private string description;
        public ShowDescriptionViewModel(string errorCode, List<ErrorCode> ErrorCodeList)
        {
            Description = "Error Code ";

            if (errorCode == "x")
                Description = description;
            
            foreach (var item in ErrorCodeList)
            {
                int result;
                // The code is parsed as hexadecimal on every pass, e.g. "1A" gives 26. An
                // unparsable code, an empty list or no matching Value leaves the text as "Error
                // Code ".
                if (!int.TryParse(errorCode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                    return;
                if (item.Value == result)
                {
                    // The first entry whose Value equals the parsed number wins.
                    Description = item.Text.ToString();
                    return;
                }                

            }
        }

        public ShowDescriptionViewModel(string description)
        {
            Description = description;
        }

        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                description = value;
                RaisePropertyChanged(nameof(Description));
            }
        }

    }
}
