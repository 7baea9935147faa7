using GalaSoft.MvvmLight;
using IXRIFEN.MIO.DataControl.Models;
using IXRIFEN.MIO.DataControlLogic.Models;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace IXRIFEN.MIO.View.ViewModels
{
    /// <summary>
    /// Parameter viewModel.
    /// </summary>
    public class ParameterViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region Private fields

        /// <summary>
        /// Wraps one device parameter, tracks unsaved edits against the last accepted value, and
        /// for bit-field sub-parameters rebuilds the bit pattern from the value.
        /// </summary>
        private Parameter parameter;
        private string originalValue;
        private bool isDirty;
        private Visibility visibility;
        private System.Collections.BitArray byteValue;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterViewModel" /> class.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="isSubParameter">isSubParameter if needed to recalculate bits from bytes.</param>
        public ParameterViewModel(Parameter parameter, bool isSubParameter = false)
        {
            this.parameter = parameter;
            this.IsSubParameter = isSubParameter;

            // The baseline for IsDirty; a null parameter leaves it null, but most members below
            // dereference the parameter and need it to be set.
            this.originalValue = parameter?.Value;
        }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        public Parameter Parameter
        {
            get
            {
                return this.parameter;
            }
        }

        /// <summary>
        /// Gets or sets the parent parameter.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = "Model binding")]
        public Parameter Parent
        {
            get { return this.parameter.Parent; }
            set
            {
                this.parameter.Parent = value;
                this.RaisePropertyChanged("Parent");
            }
        }

        /// <summary>
        /// Gets or sets the child parameters.
        /// </summary>
        public ParameterViewModel[] Children { get; set; }

        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        public int Number
        {
            get { return this.parameter.Number; }
            set
            {
                this.parameter.Number = value;
                this.RaisePropertyChanged("Number");
            }
        }

        /// <summary>
        /// Gets or sets parameter's name.
        /// </summary>
        public string Name
        {
            get { return parameter.Name.text; }
            set
            {
                this.parameter.Name.text = value;
                this.RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets parameter's category.
        /// </summary>
        public string Category
        {
            get { return this.parameter.Category; }
            set
            {
                this.parameter.Category = value;
                this.RaisePropertyChanged("Category");
            }
        }

        /// <summary>
        /// Gets or sets parameter's group.
        /// </summary>
        public string Group
        {
            get { return this.parameter.Group.text; }
            set
            {
                this.parameter.Group.text = value;
                this.RaisePropertyChanged("Group");
            }
        }

        /// <summary>
        /// Gets or sets parameter's subgroup.
        /// </summary>
        public string SubGroup
        {
            get { return this.parameter.SubGroup; }
            set
            {
                this.parameter.SubGroup = value;
                this.RaisePropertyChanged("SubGroup");
            }
        }

        /// <summary>
        /// Gets or sets parameter's index.
        /// </summary>
        public int Index
        {
            get { return this.parameter.Index; }
            set
            {
                this.parameter.Index = value;
                this.RaisePropertyChanged("Index");
            }
        }

        /// <summary>
        /// Gets or sets subIndex  for float
        /// </summary>
        public ushort SubIndex
        {
            get { return this.parameter.SubIndex; }
            set
            {
                this.parameter.SubIndex = value;
                this.RaisePropertyChanged("SubIndex");
            }
        }

        /// <summary>
        /// Gets or sets parameter's access.
        /// </summary>
        public int Access
        {
            get { return this.parameter.Access; }
            set
            {
                this.parameter.Access = value;
                this.RaisePropertyChanged("Access");
            }
        }

        /// <summary>
        /// Gets or sets parameter's downloadEvent.
        /// </summary>
        public int DownloadEvent
        {
            get { return this.parameter.DownloadEvent; }
            set
            {
                this.parameter.DownloadEvent = value;
                this.RaisePropertyChanged("DownloadEvent");
            }
        }

        /// <summary>
        /// Gets or sets parameter's dataType.
        /// </summary>
        public string DataType
        {
            get { return this.parameter.DataType; }
            set
            {
                this.parameter.DataType = value;
                this.RaisePropertyChanged("DataType");
            }
        }

        /// <summary>
        /// Gets or sets parameter's size.
        /// </summary>
        public int Size
        {
            get { return this.parameter.Size; }
            set
            {
                this.parameter.Size = value;
                this.RaisePropertyChanged("Size");
            }
        }

        /// <summary>
        /// parameter's  isDirty.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return this.isDirty;
            }

            set
            {
                this.isDirty = value;
                this.RaisePropertyChanged("IsDirty");
            }
        }

        /// <summary>
        /// Gets or sets parameter's value.
        /// </summary>
        public string Value
        {
            get { return this.parameter.Value; }
            set
            {
                // A veto from CanValueChange drops the edit silently: no value change, no dirty
                // flag, no notification.
                if (this.CanValueChange != null && !this.CanValueChange(this))
                {
                    return;
                }

                // Setting the value back to the baseline clears IsDirty, so an edit followed by an
                // undo is not reported as unsaved.
                if (this.originalValue == value)
                {
                    this.IsDirty = false;
                }
                else
                {
                    this.IsDirty = true;
                }

                // The model is updated before the bit pattern is rebuilt, because
                // CalculateByteValue reads Value.
                this.parameter.Value = value;

                // Skipped while initializing so that loading values does not rebuild every bit
                // pattern.
                if (IsSubParameter && !IsInitializing)
                    CalculateByteValue();

                this.RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Reset the parameter to the default value.
        /// </summary>
        internal void ResetToDefault()
        {
            // Goes through the Value setter, so CanValueChange can still block the reset; IsDirty
            // is cleared afterwards either way.
            this.Value = this.originalValue;
            this.IsDirty = false;
        }

        /// <summary>
        /// Resets the parameter to it's current value.
        /// </summary>
        public void ResetParameterDirtyFlag()
        {
            // Accepts the current value as the new baseline, used once edits have been saved.
            this.originalValue = this.Value;
            this.IsDirty = false;
        }

        /// <summary>
        /// Gets or sets online version parameter value.
        /// </summary>
        public int? OnlineValue { get; set; }

        /// <summary>
        /// Gets or sets visibility of a parameter.
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                return this.visibility;
            }
            set
            {
                this.visibility = value;
                this.RaisePropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter can be edited offline or not.
        /// </summary>
        public bool OfflineEditable
        {
            get { return this.parameter.OfflineEditable; }
            set
            {
                this.parameter.OfflineEditable = value;
                this.RaisePropertyChanged("OfflineEditable");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter can be edited online or not.
        /// </summary>
        public bool OnlineEditable
        {
            get { return this.parameter.OnlineEditable; }
            set
            {
                this.parameter.OnlineEditable = value;
                this.RaisePropertyChanged("OnlineEditable");
            }
        }

        /// <summary>
        /// Gets or sets a parameter description.
        /// </summary>
        public string Description
        {
            get { return this.parameter.Description.text; }
            set
            {
                this.parameter.Description.text = value;
                this.RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets or sets the edit method.
        /// </summary>
        public EditMethod EditMethod
        {
            get { return this.parameter.EditMethod; }
            set
            {
                this.parameter.EditMethod = value;
                this.RaisePropertyChanged("EditMethod");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the paramater is subparameter and label has to be visible or hidden
        /// </summary>
        public bool IsSubParameter { get; set; }

        public bool IsProjectLocked { get; set; }

        /// <summary>
        /// Gets or sets the delegate to validate allow change the value.
        /// </summary>
        public Func<ParameterViewModel, bool> CanValueChange { get; set; }



        /// <summary>
        /// startbit of a parameter
        /// </summary>
        public ushort StartBit
        {
            get { return this.parameter.StartBit; }
            set
            {
                this.parameter.StartBit = value;
                this.RaisePropertyChanged("StartBit");
            }
        }

        /// <summary>
        /// EndBit of a parameter
        /// </summary>
        public ushort EndBit
        {
            get { return this.parameter.EndBit; }
            set
            {
                this.parameter.EndBit = value;
                this.RaisePropertyChanged("EndBit");
            }
        }

        /// <summary>
        /// BitSize of a paramter -for sBool
        /// </summary>
        public int BitSize
        {
            get { return this.parameter.BitSize; }
            set
            {
                this.parameter.BitSize = value;
                this.RaisePropertyChanged("BitSize");
            }
        }

        /// <summary>
        /// Value of a subparameter of type bool
        /// </summary>
        public System.Collections.BitArray ByteValue
        {
            get
            {
                // Until a pattern is calculated, an all-false array sized from DataType is
                // returned on each read without being stored; unknown types count as one byte, so
                // "word" gives 16 bits.
                if (this.byteValue == null)
                {
                    int size = 0;
                    switch (this.DataType.ToLower())
                    {
                        case "byte":
                            size = 1;
                            break;
                        case "word":
                            size = 2;
                            break;
                        case "dword":
                        case "int":
                            size = 4;
                            break;
                        default:
                            size = 1;
                            break;
                    }
                    return new System.Collections.BitArray(size * 8);
                }
                return this.byteValue;
            }
            set
            {
                this.byteValue = value;
                this.RaisePropertyChanged("ByteValue");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter is being initialized.
        /// </summary>
        public bool IsInitializing { get; set; }



        /// <summary>
        /// Function calculates bits values from subparams that represented by bytes
        /// </summary>
        private void CalculateByteValue()
        {
            // A null value leaves the previous bit pattern unchanged.
            if (this.Value == null)
                return;

            int size = 0;
            string dataType = this.DataType.ToLower();
            switch (dataType)
            {
                case "byte":
                    size = 1;
                    break;
                case "word":
                    size = 2;
                    break;
                case "dword":
                case "int":
                    size = 4;
                    break;
                default:
                    size = 1;
                    break;
            }

            // Width of the full field in bits, e.g. "dword" gives 4 * 8 = 32.
            int _totalSize = size * 8;

            byte[] bytes;
         // The value is parsed as a 16-bit integer, so it must be numeric text within
         // -32768..32767 or Convert throws; its bytes come out in the machine's byte order.
         bytes = BitConverter.GetBytes(Convert.ToInt16(this.Value));
            System.Collections.BitArray fullBits = new System.Collections.BitArray(_totalSize);
            // Bits of the value are indexed from the least significant bit of the first byte.
            System.Collections.BitArray bits = new System.Collections.BitArray(bytes);

                // Copies the low BitSize bits of the value to positions StartBit onward; e.g.
                // value "3", StartBit 4, BitSize 2 sets bits 4 and 5. StartBit + BitSize must stay
                // within the field width and BitSize within 16, or BitArray throws.
                ushort bitItemNumber = this.StartBit;
                for (int i = 0; i < this.BitSize; i++)
                {
                    fullBits.Set(bitItemNumber, bits[i]);
                    bitItemNumber++;
                }
            
            // Going through the setter stores the pattern and raises ByteValue changed.
            this.ByteValue = fullBits;
        }

        /// <summary>
        /// Gets or sets an event to call when the edition of a cell has been commited.
        /// </summary>
        public ICommand CommittedEdit { get; set; }
    }
}
