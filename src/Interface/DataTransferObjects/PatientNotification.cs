namespace Encore.BL.Interface.DataTransferObjects
{
    public class PatientNotification
    {
    }
}
