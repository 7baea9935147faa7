/*
 * Declares a view model class with an empty parameterless constructor and no state or behavior.
 */
using GalaSoft.MvvmLight;

namespace IXRIFEN.MIO.View.Manuals
{
   public class ManualsViewModel
    {
        public ManualsViewModel()
        {
        }
     }
}
