/*
 * Data-contract record for one numbered mapping: the memory type it addresses, its data type, an
 * optional parent data type and the Subset entries with their operations. Every member is a plain
 * field-backed property with no checks or defaults.
 */
using IXRIFEN.MIO.Infrastructure;
using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControl.Models
{
    [DataContract(Name = "MappingRelationship", Namespace = "")]
    public class MappingRelationship
    {

        private int numberField;

        private AddressMappingMemoryType memoryTypeField;

        /// <summary>
        /// The type name is written out in full so it cannot be confused with the DataType property
        /// of the same name.
        /// </summary>
        private IXRIFEN.MIO.Infrastructure.DataType dataTypeField;

        /// <summary>
        /// Null when the mapping has no parent data type.
        /// </summary>
        private IXRIFEN.MIO.Infrastructure.DataType? parentDataTypeField;

        /// <summary>
        /// Stays null until assigned; each Subset holds its own Operation array.
        /// </summary>
        private Subset[] subsetsField;

        public int Number
        {
            get
            {
                return this.numberField;
            }
            set
            {
                this.numberField = value;
            }
        }

        public AddressMappingMemoryType MemoryType
        {
            get
            {
                return this.memoryTypeField;
            }
            set
            {
                this.memoryTypeField = value;
            }
        }

        public IXRIFEN.MIO.Infrastructure.DataType DataType
        {
            get
            {
                return this.dataTypeField;
            }
            set
            {
                this.dataTypeField = value;
            }
        }

        public IXRIFEN.MIO.Infrastructure.DataType? ParentDataType
        {
            get
            {
                return this.parentDataTypeField;
            }
            set
            {
                this.parentDataTypeField = value;
            }
        }

        public Subset[] Subsets
        {
            get
            {
                return this.subsetsField;
            }
            set
            {
                this.subsetsField = value;
            }
        }
    }
}
