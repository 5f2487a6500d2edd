using System;
using System.Collections.Generic;
using Encore.DataContainers.Prescription;

namespace Encore.DAL.Interface.Prescription
{
    /// <summary>
    /// Data access of prescriptions: delivery date, prescriptions of every kind, mask and
    /// humidifier prescriptions, and the queue of modem configuration requests.
    /// </summary>
    public interface IPrescriptionDataAccess
    {
        /// <summary>The delivery date of the patient's current device prescription; DateTime.MinValue when none.</summary>
        DateTime GetRxDeliveryDate(int patientID);

        IList<GenericPrescription> GetGenericPrescriptions(int patientID, int interactionID);

        /// <summary>Inserts (ID 0) or updates the prescription; returns its ID.</summary>
        int SaveMaskPrescription(MaskPrescriptionData prescription);

        /// <summary>Inserts (ID 0) or updates the prescription; returns its ID.</summary>
        int SaveHumidifierPrescription(HumidifierPrescriptionData prescription);

        /// <summary>Queues a request to send a configuration of the given type to the device.</summary>
        void QueueModemSendConfigRequest(string serialNumber, int deviceRxID, int configTypeID, int patientID);
    }
}
