namespace Encore.DataContainers
{
    public class TherapyData
    {
    }
}
