namespace Encore.Logger
{
    public class Log
    {
    }
}
