/*
 * Describes one device parameter as loaded data: its identification, grouping, access and edit
 * rules, and its value. Under data-contract serialization only Number and Value are written, in
 * that order, because only they carry DataMember. The string indexer checks Value against a Range
 * edit method's Min and Max. Clone gives the shallow copy that ParameterModel works on.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace IXRIFEN.MIO.DataControlLogic.Models
{
	[DataContract(Name = "Parameter", Namespace = "")]
	public class Parameter : ICloneable
	{
		[DataMember(Name = "Number", Order = 1)]
		public int Number { get; set; }
		public IXRIFEN.MIO.DataControl.Models.Name Name { get; set; }
		public string Category { get; set; }
		public IXRIFEN.MIO.DataControl.Models.Group Group { get; set; }
		public string SubGroup { get; set; }
		public int Index { get; set; }
		public ushort SubIndex { get; set; }
		public int Access { get; set; }
		public int DownloadEvent { get; set; }
		public string DataType { get; set; }
		public int Size { get; set; }

		private string value = string.Empty;
		[DataMember(Name = "Value", Order = 2)]
		public string Value
		{
			get
			{
				return this.value;
			}

			set
			{
				if (this.value == value)
				{
					return;
				}

				this.value = value;
			}
		}
		public Visible Visible { get; set; }
		public bool OfflineEditable { get; set; }
		public bool OnlineEditable { get; set; }
		public IXRIFEN.MIO.DataControl.Models.Description Description { get; set; }
		public List<Parameter> SubParameters { get; set; }
		public EditMethod EditMethod { get; set; }
		/// <summary>
		/// Reflects the Online read value of Parameter
		/// </summary>
		public int OnlineValue { get; set; }
		/// <summary>
		/// holds start bit value for transfer exchange attributes
		/// </summary>
		public ushort StartBit { get; set; }
		/// <summary>
		/// Holds end bit value for transfer exchange parameters
		/// </summary>
		public ushort EndBit { get; set; }
		/// <summary>
		/// Holds bits size for transfer exchange parameters
		/// </summary>
		public int BitSize { get; set; }
		public bool IsDirty { get; set; }

		/// <summary>
		/// Returns an error message for the named column, or empty when valid. Only column "Value"
		/// under EditMethod.Type "Range" is checked. Value is parsed as Int16, so non-numeric text
		/// or numbers outside -32768..32767 throw. The bounds are inclusive: with Min 0 and Max
		/// 100, "100" passes and "150" returns "Value should be less than 100".
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				if (this.EditMethod is null)
				{
					return string.Empty;
				}

				if (this.EditMethod.Type == "Range")
				{
					if (columnName == "Value")
					{
						if (System.Convert.ToInt16(this.Value) < this.EditMethod.Rule.Min)
						{
							return $"Value should be greater than {this.EditMethod.Rule.Min}";
						}
						else if (System.Convert.ToInt16(this.Value) > this.EditMethod.Rule.Max)
						{
							return $"Value should be less than {this.EditMethod.Rule.Max}";
						}
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// MemberwiseClone is shallow, so Name, Group, Description, EditMethod, SubParameters and
		/// Parent are shared with the source. Changing their contents shows through both copies.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}

		public bool IsSubParameter { get; set; }
		public Parameter Parent { get; set; }
	}
}
