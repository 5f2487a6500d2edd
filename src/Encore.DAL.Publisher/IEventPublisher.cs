namespace Encore.DAL.Publisher
{
    /// <summary>
    /// Publishes events of the product (such as a patient's activation status change) to their
    /// subscribers.
    /// </summary>
    public interface IEventPublisher
    {
        void Publish(object publishedEvent);
    }
}
