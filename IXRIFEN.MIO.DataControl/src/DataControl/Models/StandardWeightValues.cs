/*
 * A row holding an item, an integer value and a unit; its auto-properties raise no change
 * notifications despite the ObservableObject base.
 */
using GalaSoft.MvvmLight;

namespace IXRIFEN.MIO.DataControl.Models
{
    public class StandardWeightValues : ObservableObject
    {
        public string Item { get; set; }
        public int Value { get; set; }
        public string Unit { get; set; }
    }
}
