/*
 * Declares the ConfigTypes enum, which defines no named values.
 */
namespace Encore.DataContainers.Prescription
{
    public enum ConfigTypes
    {

    }
}
