/*
 * Levels an EntitySetting's Level can name, from Application down to Patient.
 */
namespace Encore.DataContainers.Entity
{
    public enum EntityHierarchyLevel
    {
        Application,
        Company,
        Office,
        Patient
    }
}
