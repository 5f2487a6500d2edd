namespace Encore.DataContainers
{
    public class EquipmentData
    {
    }
}
