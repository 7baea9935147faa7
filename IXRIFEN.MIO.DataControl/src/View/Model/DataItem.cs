/*
 * Holds a single title string, set once by the constructor and read-only afterwards.
 */
namespace IXRIFEN.MIO.View.Model
{
    public class DataItem
    {
        #region Public Properties

        public string Title
        {
            get;
            private set;
        }
        #endregion

        #region Constructor
        public DataItem(string title)
        {
            Title = title;
        }
        #endregion
    }
}
