/*
 * Two data-contract classes describe address-mapping content: a Subset carries a number, a
 * SubsetType, text and an ordered array of Operation, and each Operation pairs an operation type
 * with an optional operand type and operand text. Both contracts set an empty Namespace, so their
 * XML elements carry no namespace.
 */
using System.Runtime.Serialization;
using IXRIFEN.MIO.Infrastructure;

#pragma warning disable 1591

namespace IXRIFEN.MIO.DataControl.Models {
    /// <summary>
    /// The contract name stays Operation whatever the CLR class is called.
    /// </summary>
    [DataContract(Name = "Operation", Namespace = "")]
    public class Operation {
        
        private int numberField;
        
        private AddressMappingOpeartion operationTypeField;
        
        /// <summary>
        /// Nullable, so an operation can have no operand type at all.
        /// </summary>
        private OperandType? operandTypeField;
        
        private string operandField;
        
        public int Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        public AddressMappingOpeartion OperationType {
            get {
                return this.operationTypeField;
            }
            set {
                this.operationTypeField = value;
            }
        }
        
        public OperandType? OperandType {
            get {
                return this.operandTypeField;
            }
            set {
                this.operandTypeField = value;
            }
        }
        
        public string Operand {
            get {
                return this.operandField;
            }
            set {
                this.operandField = value;
            }
        }
    }
    
    [DataContract(Name = "Subset", Namespace = "")]
    public class Subset {
        
        private int numberField;
        
        private SubsetType typeField;
        
        private string textField;
        
        /// <summary>
        /// The array is not created by the class and stays null until assigned.
        /// </summary>
        private Operation[] operationsField;
        
        public int Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        public SubsetType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
        
        public Operation[] Operations {
            get {
                return this.operationsField;
            }
            set {
                this.operationsField = value;
            }
        }
    }
    
}

#pragma warning restore 1591
