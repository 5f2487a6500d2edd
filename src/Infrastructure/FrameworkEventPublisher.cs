namespace Encore.BL.Infrastructure
{
    public class FrameworkEventPublisher
    {
    }
}
