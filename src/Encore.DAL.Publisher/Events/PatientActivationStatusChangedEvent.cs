namespace Encore.DAL.Publisher.Events
{
    public class PatientActivationStatusChangedEvent
    {
    }
}
