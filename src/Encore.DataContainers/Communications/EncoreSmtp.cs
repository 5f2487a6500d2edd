namespace Encore.DataContainers.Communications
{
    public class EncoreSmtp
    {
    }
}
