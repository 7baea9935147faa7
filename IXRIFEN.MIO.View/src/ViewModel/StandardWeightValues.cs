/*
 * Holds an item label, an integer value and a unit; setting them raises no change notifications.
 */
using GalaSoft.MvvmLight;

namespace IXRIFEN.MIO.View.ViewModel
{
    public class StandardWeightValues : ObservableObject
    {
        public string Item { get; set; }
        public int Value { get; set; }
        public string Unit { get; set; }
        public StandardWeightValues()
        {

        }
    }
}
