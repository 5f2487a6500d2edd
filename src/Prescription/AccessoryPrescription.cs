using Encore.BL.Interface.Prescription;
using Encore.DAL.Interface.Prescription;
using Encore.DataContainers.Prescription;
using Encore.DI;

namespace Encore.BL.Prescription
{
    /// <summary>
    /// Business object of an accessory prescription, stored through the accessory prescription data access.
    /// </summary>
    public class AccessoryPrescription : IAccessoryPrescription
    {
        public AccessoryPrescriptionData Data { get; set; }

        /// <summary>Adds Data (ID 0) or updates it; Data.ID holds the stored ID afterwards.</summary>
        public void Save()
        {
            IAccessoryPrescriptionDataAccess dataAccess = (IAccessoryPrescriptionDataAccess)DIContext.GetObject("AccessoryPrescriptionDataAccess");
            Data.ID = dataAccess.Save(Data);
        }
    }
}
