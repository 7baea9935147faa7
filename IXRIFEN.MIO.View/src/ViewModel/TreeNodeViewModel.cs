/*
 * Base for every tree node. It holds the selection state, which raises a notification through MVVM
 * Light's Set, and a settable SelectCommand. It also provides a shallow MemberwiseClone that
 * subclasses may override.
 */
using System;
using System.Windows.Input;

using GalaSoft.MvvmLight;

namespace IXRIFEN.MIO.View.ViewModel
{
    public abstract class TreeNodeViewModel : ViewModelBase, ICloneable
    {
        #region Field

        private bool isSelected;

        #endregion Field

        #region ctor

        public TreeNodeViewModel()
        {
        }

        #endregion ctor

        #region Property

        public ICommand SelectCommand { get; set; }

        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                // Set raises "IsSelected" only when the value changes.
                Set(() => IsSelected, ref this.isSelected, value);
            }
        }

        #endregion Property

        public virtual object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
