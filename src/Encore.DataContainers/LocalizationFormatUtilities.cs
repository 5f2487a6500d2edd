namespace Encore.DataContainers
{
    public class LocalizationFormatUtilities
    {
    }
}
