using System;

namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A humidifier prescribed to a patient, optionally at an interaction.
    /// </summary>
    public class HumidifierPrescriptionData
    {
        public int ID { get; set; }

        public int PatientID { get; set; }

        public int InteractionID { get; set; }

        public EquipmentData Equipment { get; set; }

        public DateTime RxDate { get; set; }

        /// <summary>When the prescription was last saved; the data tier sets it when left unset.</summary>
        public DateTime LastUpdateTime { get; set; }
    }
}
