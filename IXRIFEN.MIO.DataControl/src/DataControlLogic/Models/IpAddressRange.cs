/*
 * Serializable range record with an Id, a minimum and a maximum, written as XML attributes for
 * XmlSerializer and as data members in an empty namespace for DataContractSerializer.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{    
    [DataContractAttribute(Name = "IpAddressRange", Namespace = "")]
    public class IpAddressRange
    {
        #region Properties
        
        [DataMemberAttribute()]
        [XmlAttribute]
        public int Id { get; set; }

        [DataMemberAttribute()]
        [XmlAttribute]
        public int minValue { get; set; }

        [DataMemberAttribute]
        [XmlAttribute]
        public int maxValue { get; set; }
        #endregion Properties
    }
}
