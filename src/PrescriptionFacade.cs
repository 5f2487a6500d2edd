/*
 * Exposes a single shared facade for prescription reads and writes. The one prescription
 * data-access object is held by that shared instance, while the accessory, mask, humidifier and
 * device business objects are resolved from the DI container on each call. Each Add method hands
 * the data container to its business object and calls Save. Accessory listings can be sorted and
 * reduced to the newest entry per equipment description. Config requests are queued from the
 * device prescription loaded for a patient.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Remoting;

using Encore.Utilities;
using Encore.DataContainers.Serialization;
using Encore.Exception;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.DAL.Interface;
using Encore.DAL.Interface.Prescription;
using Encore.DI;
using Encore.Logger;
using  Encore.DataContainers.RDAS;
using Encore.BL.Interface;
using Encore.BL.Interface.Prescription;

namespace Encore.BL
{
    public class PrescriptionFacade
    {
        /// <summary>
        /// Built eagerly when the type initializes, so a DataAccessException from the constructor
        /// reaches callers wrapped in a TypeInitializationException on their first call to Factory.
        /// </summary>
        private static PrescriptionFacade prescriptionFacade = new PrescriptionFacade();

        IPrescriptionDataAccess rxda;

        private PrescriptionFacade()
        {
            try
            {
                rxda = (IPrescriptionDataAccess)DIContext.GetObject("PrescriptionDataAccess");
            }
            catch (System.Exception ex)
            {
                // Wraps any resolution failure so callers see a data-access error rather than a DI
                // error.
                throw new DataAccessException("PrescriptionFacade::Factory could not connect to database", ex);

            }
        }

        public static PrescriptionFacade Factory()
        {
            return prescriptionFacade;
        }

        /// <summary>
        /// This method was Factored out of PCM and into PEM for the following reason:
        ///     COUPLING ISSUE:  pcm would have to know about prescriptions
        /// </summary>
        /// <param name="patientID"></param>
        public DateTime GetRxDeliveryDate(int patientID)
        {
            return rxda.GetRxDeliveryDate(patientID);
        }

        /// <summary>
        /// This method Factored out for the following reasons:
        /// 1)  We have Prescription that NEEDs an separate dataaccess object.
        /// 2)  Prescription inherits from Collection, and we need to instantiate a collection in
        ///     Prescription facade and pass it to the Prescription.
        /// </summary>
        /// <param name="patientID"></param>
        public IList<GenericPrescription> GetGenericPrescriptions(int patientID, int interactionID)
        {
            return rxda.GetGenericPrescriptions(patientID, interactionID);
        }


        public IList<AccessoryPrescriptionData> GetAccessoryPrescriptions(int patientId)
        {
            // Unlike rxda, this object is resolved again on every call rather than cached.
            IAccessoryPrescriptionDataAccess apda = (IAccessoryPrescriptionDataAccess)DIContext.GetObject("AccessoryPrescriptionDataAccess");
            return apda.LoadByPatientID(patientId);
        }
        
        public IList<AccessoryPrescriptionData> GetAccessoryPrescriptions(int patientId, bool groupByDescription)
        {
            IList<AccessoryPrescriptionData> ap = GetAccessoryPrescriptions(patientId);
            List<AccessoryPrescriptionData> lap = new List<AccessoryPrescriptionData>(ap);

            // Sorting puts equal descriptions next to each other, which the grouping loop below
            // relies on. Every item needs a non-null Equipment and Description, or the comparison
            // throws.
            lap.Sort(
            delegate(  AccessoryPrescriptionData x, AccessoryPrescriptionData y)
                {
                    return x.Equipment.Description.CompareTo(y.Equipment.Description);
                }
            );

            if (groupByDescription)
            {
                for (int i = 0; i < lap.Count - 1; i++)
                {
                    AccessoryPrescriptionData accp1 = lap[i];
                    AccessoryPrescriptionData accp2 = lap[i + 1];

                    if (accp1.Equipment.Description == accp2.Equipment.Description)
                    {
                        // Keeps the newer entry of each equal pair; on equal times, the later
                        // element survives.
                        if (accp1.LastUpdateTime > accp2.LastUpdateTime)
                            lap.RemoveAt(i + 1);
                        else
                            lap.RemoveAt(i);

                        // Steps back so the survivor, now at index i, is compared with its new
                        // neighbour. Trace: A at t1, A at t3, A at t2 becomes A at t3 and A at t2,
                        // then only A at t3.
                        i--;
                    }
                }
                return lap;
            }
            return ap;
        }


        public void AddAccessoryPrescription(AccessoryPrescriptionData ap)
        {
            IAccessoryPrescription apno = (IAccessoryPrescription)DIContext.GetObject("AccessoryPrescription");
            apno.Data = ap;
            apno.Save();
        }


        public void AddMaskPrescription(MaskPrescriptionData mp)
        {
            IMaskPrescription mpno = (IMaskPrescription)DIContext.GetObject("MaskPrescription");
            mpno.Data = mp;
            mpno.Save();
        }


        public void AddHumidifierPrescription(HumidifierPrescriptionData hp)
        {
            IHumidifierPrescription hpno = (IHumidifierPrescription)DIContext.GetObject("HumidifierPrescription");
            hpno.Data = hp;
            hpno.Save();
        }


        public void AddDevicePrescription(DeviceRxData dp)
        {
            IDeviceRxBO dpo = (IDeviceRxBO)DIContext.GetObject("DeviceRxBO");
            dpo.Data = dp;
            bool added, deviceChanged;
            // The added and deviceChanged results are ignored here.
            dpo.Save(out added, out deviceChanged);
        }


        /// <summary>
        /// This helper method sends a full configuration request to a device.
        /// </summary>
        public bool QueueModemSendConfigRequest(int patientID, ConfigTypes configTypeID)
        {
            bool opRetVal = false;
            
            IDeviceRxBO dpo = (IDeviceRxBO)DIContext.GetObject("DeviceRxBO");
            // This "configTypeID" IS ConfigTypeID in DeviceConfigState
            dpo.LoadByPatientID(patientID);
            // The serial number and prescription ID come from the device prescription loaded for
            // this patient just above.
            rxda.QueueModemSendConfigRequest(dpo.Data.Equipment.SerialNumber, dpo.Data.ID, (int)configTypeID, patientID);
            // Only reached if the queue call returns normally, so the method either returns true
            // or throws.
            opRetVal = true;

            return opRetVal;
        }

    }
}
