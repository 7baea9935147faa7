using System.Runtime.Serialization;

namespace IXRIFEN.MIO.DataControlLogic.Models
{
    /// <summary>
    /// Template information of a catalogue entry
    /// </summary>
    [DataContractAttribute(Name = "TemplateInfo", Namespace = "")]
    public class TemplateInfo
    {
    }
}
