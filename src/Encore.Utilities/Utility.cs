namespace Encore.Utilities
{
    public class Utility
    {
    }
}
