/*
 * Wraps a Parameter as a bindable model that tracks edits. The constructor clones the Parameter
 * and records its Value as both the project baseline and the default, plus a baseline for the
 * online value. The Value and OnlineValue setters then compare each new string against those
 * baselines to set the dirty flags and the online read/write state, raising change notifications
 * through ObservableObject. A CanValueChange callback can veto either setter. For sub-parameters,
 * each Value assignment outside initialization repacks the number into a BitArray starting at
 * StartBit.
 */
using GalaSoft.MvvmLight;
using IXRIFEN.MIO.Infrastructure;
using System;
using System.Collections;
namespace IXRIFEN.MIO.DataControlLogic.Models
{
	public class ParameterModel : ObservableObject
	{
		private Parameter parameter;
		/// <summary>
		/// Baseline for IsDirty, moved by SetOriginalValue and ResetParameterDirtyFlag.
		/// </summary>
		private string originalProjectValue;
		/// <summary>
		/// Baseline for IsOnlineDirty and ParameterOnlineState. It stays null unless the
		/// constructor or SetOriginalOnlineValue sets it.
		/// </summary>
		private string originalOnlineValue;
		/// <summary>
		/// Baseline for IsDefaultValueChanged, set once in the constructor and never changed
		/// afterwards.
		/// </summary>
		private string defaultValue;
		private bool isDirty;
		private bool isDefaultValueChanged;
		private bool isOnlineDirty;
		private WriteValueState parameterOnlineState;
		private string value;
		private string onlineValue;
		private bool isVisible;
		/// <summary>
		/// Null until assigned, and while null the ByteValue getter returns a fresh zeroed array
		/// instead.
		/// </summary>
		private BitArray byteValue;
		private int incrementBy = 1;
		private string modbusValue = string.Empty;

		public ParameterModel(Parameter parameter, bool isSubParameter = false, string originalOnlineValue = null)
		{
			// Cloned so scalar edits stay off the caller's object. Because the copy is shallow,
			// edits to Name, Group and Description text still reach the caller's instances.
			this.parameter = (Parameter)parameter.Clone();
			IsSubParameter = isSubParameter;
			originalProjectValue = parameter.Value;
			defaultValue = parameter.Value;
			// Written to the field, bypassing the setter, so the model starts with IsDirty false
			// and no notification or byte packing runs.
			this.value = parameter.Value;
			// EditMethod is dereferenced here for online-editable parameters, so they need one. IP
			// address and subnet mask parameters get no online baseline, which leaves it null.
			if (parameter.OnlineEditable && !IsParameterIpAddress(parameter) && !IsParameterSubnetMask(parameter))
			{
				// Requirement mentions setting of Online value only for online editable parameters
				this.originalOnlineValue = string.IsNullOrEmpty(originalOnlineValue) ? parameter.Value : originalOnlineValue;
			}

			SetIncrementByForCCIEF(parameter);
		}

		private bool IsParameterIpAddress(Parameter parameter)
		{
			return parameter.EditMethod.Type.ToString() == "IpAddress";
		}

		private bool IsParameterSubnetMask(Parameter parameter)
		{
			return parameter.EditMethod.Type.ToString() == "SubnetMask";
		}

		/// <summary>
		/// For Index 0xA000, Number 1000 at SubIndex 1 with a name containing "rx" (any case) gets
		/// 16, and Number 1001 at SubIndex 2 containing "rwr" gets 4. Other 0xA000 parameters keep
		/// the initial 1, and every other index sets 1 explicitly. Name is only read inside the
		/// 0xA000 branch.
		/// </summary>
		private void SetIncrementByForCCIEF(Parameter parameter)
		{
			if (parameter.Index == 0xA000)
			{
				if (parameter.Number == 1000 && parameter.SubIndex == 1 && parameter.Name.text.ToLower().Contains("rx"))
				{
					IncrementBy = 16;
				}
				else if (parameter.Number == 1001 && parameter.SubIndex == 2 && parameter.Name.text.ToLower().Contains("rwr"))
				{
					IncrementBy = 4;
				}
			}
			else
			{
				IncrementBy = 1;
			}
		}

		public int IncrementBy
		{
			get
			{
				return incrementBy;
			}
			set
			{
				incrementBy = value;
				RaisePropertyChanged("IncrementBy");
			}
		}

		public Parameter Parameter
		{
			get
			{
				return parameter;
			}
		}

		/// <summary>
		/// Moves the online baseline without re-evaluating IsOnlineDirty; the flag follows on the
		/// next OnlineValue assignment.
		/// </summary>
		public void SetOriginalOnlineValue(string value)
		{
			this.originalOnlineValue = value;
		}

		/// <summary>
		/// Moves the project baseline only; IsDirty stays as it is until Value is next assigned.
		/// </summary>
		public void SetOriginalValue(string value)
		{
			originalProjectValue = value;
		}

		public ParameterModel Parent { get; set; }
		public ParameterModel[] Children { get; set; }
		public int Number
		{
			get
			{
				return parameter.Number;
			}

			set
			{
				parameter.Number = value;
				RaisePropertyChanged(nameof(Number));
			}
		}

		/// <summary>
		/// Writes into the Name object shared with the source Parameter through the shallow clone.
		/// </summary>
		public string Name
		{
			get
			{
				return parameter.Name.text;
			}

			set
			{
				parameter.Name.text = value;
				RaisePropertyChanged(nameof(Name));
			}
		}
		public string Category
		{
			get
			{
				return parameter.Category;
			}

			set
			{
				parameter.Category = value;
				RaisePropertyChanged(nameof(Category));
			}
		}
		public string Group
		{
			get
			{
				return parameter.Group.text;
			}

			set
			{
				parameter.Group.text = value;
				RaisePropertyChanged(nameof(Group));
			}
		}
		public string SubGroup
		{
			get
			{
				return parameter.SubGroup;
			}

			set
			{
				parameter.SubGroup = value;
				RaisePropertyChanged(nameof(SubGroup));
			}
		}
		public int Index
		{
			get
			{
				return parameter.Index;
			}

			set
			{
				parameter.Index = value;
				RaisePropertyChanged(nameof(Index));
			}
		}
		public ushort SubIndex
		{
			get
			{
				return parameter.SubIndex;
			}

			set
			{
				parameter.SubIndex = value;
				RaisePropertyChanged(nameof(SubIndex));
			}
		}
		public int Access
		{
			get
			{
				return parameter.Access;
			}

			set
			{
				parameter.Access = value;
				RaisePropertyChanged(nameof(Access));
			}
		}
		public int DownloadEvent
		{
			get
			{
				return parameter.DownloadEvent;
			}

			set
			{
				parameter.DownloadEvent = value;
				RaisePropertyChanged(nameof(DownloadEvent));
			}
		}
		public string DataType
		{
			get
			{
				return parameter.DataType;
			}

			set
			{
				parameter.DataType = value;
				RaisePropertyChanged(nameof(DataType));
			}
		}
		public int Size
		{
			get
			{
				return parameter.Size;
			}

			set
			{
				parameter.Size = value;
				RaisePropertyChanged(nameof(Size));
			}
		}

		public bool IsDirty
		{
			get
			{
				return isDirty;
			}

			set
			{
				this.isDirty = value;
				RaisePropertyChanged(nameof(IsDirty));
			}
		}

		public bool IsDefaultValueChanged
		{
			get
			{
				return isDefaultValueChanged;
			}

			set
			{
				this.isDefaultValueChanged = value;
				RaisePropertyChanged(nameof(IsDefaultValueChanged));
			}
		}

		public bool IsOnlineDirty
		{
			get
			{
				return this.isOnlineDirty;
			}

			set
			{
				this.isOnlineDirty = value;
				RaisePropertyChanged("IsOnlineDirty");
			}
		}

		public WriteValueState ParameterOnlineState
		{
			get
			{
				return parameterOnlineState;
			}

			set
			{
				this.parameterOnlineState = value;
				RaisePropertyChanged("ParameterOnlineState");
			}
		}

		public string Value
		{
			get
			{
				return value;
			}

			set
			{
				// On a veto the change notification still fires, so bound views re-read and show
				// the unchanged value.
				if (CanValueChange != null && !CanValueChange(this))
				{
					RaisePropertyChanged("Value");
					return;
				}

				// Example: with baseline "5" and default "5", setting "7" raises both IsDirty and
				// IsDefaultValueChanged; setting "5" again clears both.
				if (originalProjectValue == value)
				{
					IsDirty = false;
				}
				else
				{
					IsDirty = true;
				}

				if (defaultValue == value)
				{
					IsDefaultValueChanged = false;
				}
				else
				{
					IsDefaultValueChanged = true;
				}

				this.value = value;

				// Byte packing needs IsSubParameter and is skipped while IsInitializing is true.
				if (IsSubParameter && !IsInitializing)
				{
					CalculateByteValue();
				}

				RaisePropertyChanged("Value");
			}
		}

		public string ModbusValue
		{
			get
			{
				return this.modbusValue;
			}

			set
			{
				this.modbusValue = value;
				RaisePropertyChanged(nameof(ModbusValue));
			}
		}

		/// <summary>
		/// Commits the edit into the cloned Parameter and makes it the new baseline.
		/// IsDefaultValueChanged is left as it is.
		/// </summary>
		public void ResetParameterDirtyFlag()
		{
			parameter.Value = this.Value;
			originalProjectValue = this.Value;
			IsDirty = false;
		}

		/// <summary>
		/// Goes through the Value setter, so a veto and dirty tracking apply. ModbusValue then
		/// copies whatever Value holds, and IsDefaultValueChanged is cleared regardless.
		/// </summary>
		public void ResetToDefault()
		{
			if (Value != defaultValue)
			{
				Value = defaultValue;
				this.ModbusValue = this.Value;
			}
			IsDefaultValueChanged = false;
		}

		/// <summary>
		/// Resets the Online Value to online Acquired Value
		/// </summary>
		public void ResetOnlineValue()
		{
			// Uses the setter, so IsOnlineDirty clears and the state returns to READ unless
			// CanValueChange vetoes.
			this.OnlineValue = this.originalOnlineValue;
		}

		public string OnlineValue
		{
			get
			{
				return onlineValue;
			}

			set
			{
				if (CanValueChange != null && !CanValueChange(this))
				{
					RaisePropertyChanged("Value");
					return;
				}

				// With no online baseline recorded, the baseline is null, so any non-null value
				// yields WRITE.
				if (originalOnlineValue == value)
				{
					IsOnlineDirty = false;
					ParameterOnlineState = WriteValueState.READ;
				}
				else
				{
					IsOnlineDirty = true;
					ParameterOnlineState = WriteValueState.WRITE;
				}

				this.onlineValue = value;
				RaisePropertyChanged("OnlineValue");
			}
		}

		public bool OfflineEditable
		{
			get
			{
				return parameter.OfflineEditable;
			}

			set
			{
				parameter.OfflineEditable = value;
				RaisePropertyChanged(nameof(this.OfflineEditable));
			}
		}

		public bool OnlineEditable
		{
			get
			{
				return parameter.OnlineEditable;
			}

			set
			{
				parameter.OnlineEditable = value;
				RaisePropertyChanged(nameof(this.OnlineEditable));
			}
		}

		public string Description
		{
			get
			{
				return parameter.Description.text;
			}

			set
			{
				parameter.Description.text = value;
				RaisePropertyChanged(nameof(Description));
			}
		}
		public EditMethod EditMethod
		{
			get
			{
				return parameter.EditMethod;
			}

			set
			{
				parameter.EditMethod = value;
				RaisePropertyChanged(nameof(EditMethod));
			}
		}
		/// <summary>
		/// Sub parameter flag will be set as true for <see cref="ModuleModel"/> &amp; <see cref="DeviceModel"/> with EditMethod Collection
		/// </summary>
		public bool IsSubParameter { get; set; }
		/// <summary>
		/// update this flag to true when Project is locked
		/// to Disable Edit on parameter value
		/// </summary>
		public bool IsProjectLocked { get; set; }

		/// <summary>
		/// Consulted before every Value and OnlineValue change; returning false keeps the current
		/// value, and null allows all changes.
		/// </summary>
		public Func<ParameterModel, bool> CanValueChange { get; set; }

		/// <summary>
		/// holds start bit value for transfer exchange attributes
		/// </summary>
		public ushort StartBit
		{
			get
			{
				return this.parameter.StartBit;
			}

			set
			{
				this.parameter.StartBit = value;
				RaisePropertyChanged("StartBit");
			}
		}

		/// <summary>
		/// Holds end bit value for transfer exchange parameters
		/// </summary>
		public ushort EndBit
		{
			get
			{
				return this.parameter.EndBit;
			}

			set
			{
				this.parameter.EndBit = value;
				RaisePropertyChanged("EndBit");
			}
		}

		/// <summary>
		/// Holds bits size for transfer exchange parameters
		/// </summary>
		public int BitSize
		{
			get
			{
				return this.parameter.BitSize;
			}

			set
			{
				this.parameter.BitSize = value;
				RaisePropertyChanged("BitSize");
			}
		}

		/// <summary>
		/// Holds value of IsVisible variable
		/// Only applicable for Transfer Exchange Variables
		/// </summary>
		public bool IsVisible
		{
			get
			{
				return isVisible;
			}

			set
			{
				isVisible = value;
				RaisePropertyChanged("IsVisible");
			}
		}

		public BitArray ByteValue
		{
			get
			{
				// Bytes per DataType, matched in any case: byte 1, word 2, dword or int 4,
				// anything else 1. Example: "word" gives a 16-bit array. The array is not stored.
				if (byteValue == null)
				{
					int dataTypeSize = 0;
					switch (DataType.ToLower())
					{
						case "byte":
							dataTypeSize = 1;
							break;

						case "word":
							dataTypeSize = 2;
							break;

						case "dword":
						case "int":
							dataTypeSize = 4;
							break;

						default:
							dataTypeSize = 1;
							break;
					}

					return new BitArray(dataTypeSize * 8);
				}
				return byteValue;
			}

			set
			{
				byteValue = value;
				RaisePropertyChanged("ByteValue");
			}
		}

		/// <summary>
		/// While true, Value assignments on sub-parameters do not recompute ByteValue.
		/// </summary>
		public bool IsInitializing { get; set; }

		/// <summary>
		/// Packs the low BitSize bits of Value into a new array sized by DataType, starting at
		/// StartBit. The bits are taken from BitConverter's byte order, least significant first on
		/// little-endian machines. StartBit plus BitSize must not exceed that size or Set throws.
		/// Example: DataType "byte", StartBit 2, BitSize 3, Value "5" (binary 101) sets bits 2 and
		/// 4 and clears bit 3.
		/// </summary>
		private void CalculateByteValue()
		{
			if (Value == null)
			{
				return;
			}

			int dataTypeSize = 0;
			switch (DataType.ToLower())
			{
				case "byte":
					dataTypeSize = 1;
					break;

				case "word":
					dataTypeSize = 2;
					break;

				case "dword":
				case "int":
					dataTypeSize = 4;
					break;

				default:
					dataTypeSize = 1;
					break;
			}
			int numOfBits = dataTypeSize * 8;
			BitArray valueByteArray;
			BitArray bitArray;
			// Converting to Int32 yields 32 source bits, so BitSize above 32 throws, as does
			// non-numeric text.
			byte[] valueByteArrayToFillDataType = BitConverter.GetBytes(System.Convert.ToInt32(Value));
			// Built fresh on each call, so all bits outside the StartBit range are zero and
			// earlier contents are dropped.
			bitArray = new BitArray(numOfBits);
			valueByteArray = new BitArray(valueByteArrayToFillDataType);

			ushort startBitIndex = this.StartBit;
			for (int index = 0; index < BitSize; index++)
			{
				bitArray.Set(startBitIndex, valueByteArray[index]);
				startBitIndex++;
			}
			// Assigned through the property so listeners get a ByteValue notification.
			ByteValue = bitArray;
		}
	}
}
