/*
 * Kinds EquipmentData.EquipmentType can hold, numbered 0 to 3 in order.
 */
namespace Encore.DataContainers
{
    public enum EquipmentType
    {
        Accessory,
        Humidifier,
        Mask,
        Therapy
    }
}
