using System;

namespace Encore.DAL.Publisher.Events
{
    /// <summary>
    /// Raised when a patient is activated or inactivated.
    /// </summary>
    public class PatientActivationStatusChangedEvent
    {
        public PatientActivationStatusChangedEvent(Guid patientGuid)
        {
            this.PatientGuid = patientGuid;
        }

        public Guid PatientGuid { get; private set; }
    }
}
