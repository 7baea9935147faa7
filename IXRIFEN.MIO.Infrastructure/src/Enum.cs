/*
 * Defines enums naming a product language and a communication connection type.
 */
namespace IXRIFEN.MIO.Infrastructure
{
    public enum ProductLanguage
    {
        English,
        Japanese
    }

    public enum CommSettings
    {
        Ethernet,
        Serial,
        USB
    }
}
