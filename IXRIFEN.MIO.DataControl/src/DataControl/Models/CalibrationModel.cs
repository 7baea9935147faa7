/*
 * An empty class with no members, so it carries no data or behaviour.
 */
namespace IXRIFEN.MIO.DataControl.Models
{
    public class CalibrationModel
    {
    }
}
