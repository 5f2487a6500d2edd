using Encore.BL.Interface.Prescription;
using Encore.DAL.Interface.Prescription;
using Encore.DataContainers.Prescription;
using Encore.DI;

namespace Encore.BL.Prescription
{
    /// <summary>
    /// Business object of a mask prescription, stored through the prescription data access.
    /// </summary>
    public class MaskPrescription : IMaskPrescription
    {
        public MaskPrescriptionData Data { get; set; }

        /// <summary>Adds Data (ID 0) or updates it; Data.ID holds the stored ID afterwards.</summary>
        public void Save()
        {
            IPrescriptionDataAccess dataAccess = (IPrescriptionDataAccess)DIContext.GetObject("PrescriptionDataAccess");
            Data.ID = dataAccess.SaveMaskPrescription(Data);
        }
    }
}
