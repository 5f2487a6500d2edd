namespace Encore.DAL.Publisher
{
    public interface IEventPublisher
    {
    }
}
