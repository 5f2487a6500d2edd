using System;
using System.Collections.Generic;
using System.Threading;
using Encore.DAL.Interface;
using Encore.Exception;
using Encore.DataContainers;
using Encore.DI;
using Encore.Exception.DI;
using Encore.Utilities;
using Zentevik.Obtedex.TherapyDataContainers;
using Encore.DataContainers.Prescription;
using Encore.DataContainers.Security;

namespace Encore.BL.Device
{
    /// <summary>
    /// Facade over device and equipment data access; a new instance is created on every Factory
    /// call, unlike the singleton facades.
    /// </summary>
    public class DeviceFacade
    {
        IDeviceDataAccess idda;

        private DeviceFacade(IDeviceDataAccess idda)
        {
            this.idda = idda;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Encore.Exception.DataAccessException.#ctor(System.String,System.Exception)")]
        public static DeviceFacade Factory()
        {
            DeviceFacade theFacade = null;

            try
            {
                IDeviceDataAccess theDeviceDataAccess = (IDeviceDataAccess)DIContext.GetObject("DeviceDataAccess");
                theFacade = new DeviceFacade(theDeviceDataAccess);
            }
            catch (System.Exception e)
            {
                // Any failure resolving the data access object is reported as a database
                // connection failure, with the original exception as the inner exception.
                throw new DataAccessException("DeviceFacade::Factory could not connect to database", e);
            }

            return theFacade;
        }

        /***************************************************************
         *
         *  MASK Agnostic METHODS - START
         *
         *  These facade methods SHOULD NOT be modified to include any interface/implementation details specific to any mask vendor.
         *
         ***************************************************************/

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public IList<GenericListItem> GetMasks(int patientID)
        {
            IList<GenericListItem> theList = idda.GetMasks(patientID);

            return theList;
        }

        public int DoesDeviceSerialExist(string serialNumber, int patientCompanyId)
        {
            return idda.DoesDeviceSerialExist(serialNumber, patientCompanyId);
        }

        /***************************************************************
         *  
         *  MASK Agnostic METHODS - END
         *
         ***************************************************************/

        /***************************************************************
         *
         *  Humidifier Agnostic Methods - START
         *
         *  These facade methods SHOULD NOT be modified to include any interface/implementation details specific to any humidifier vendor.
         *
         ***************************************************************/
        
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public IList<GenericListItem> GetHumidifiers(int patientID)
        {
            IList<GenericListItem> theList = idda.GetHumidifiers(patientID);

            return theList;
        }

        public IList<GenericListItem> GetPatientsAssignedToEquipment(int deviceId)
        {
            IList<GenericListItem> theList = idda.GetPatientsAssignedToEquipment(deviceId);

            return theList;
        }

        /***************************************************************
         *  
         *  Humidifier Agnostic Methods -  END
         *
         ***************************************************************/

        /*
         * Methods for retrieving mode, model and related data different pieces of equipment 
         * will consistently work no matter which vendor the equipment is from
         */

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public IList<GenericListItem> GetUnitModes()
        {
            IList<GenericListItem> theList = idda.GetUnitModes();
            return theList;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public IList<GenericListItem> GetTherapyModesByDevice(DeviceType deviceType)
        {
            IList<GenericListItem> theList = idda.GetTherapyModesByDevice(deviceType);
            return theList;
        }

        public IList<GenericListItem> GetDevices(int unitModeId)
        {
            IList<GenericListItem> theList = idda.GetDevices(unitModeId);

            return theList;
        }

        // End methods to retrieve mode, model, etc.

        /***************************************************************
         *
         *  Vendor Agnostic Supporting Methods - START
         *
         *  These facade methods SHOULD NOT be modified to include any interface/implementation details specific to any vendor.
         *
         ***************************************************************/

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public IList<GenericListItem> GetOtherAccessories(int patientID)
        {
            IList<GenericListItem> theList = idda.GetOtherAccessories(patientID);

            return theList;
        }

        public List<GenericListItem> GetEquipmentList(string username, EquipmentType eqType)
        {
            List<GenericListItem> theList = idda.GetEquipmentList(username, eqType);

            return theList;
        }

        public List<GenericListItem> GetEquipmentList(string username)
        {
            List<GenericListItem> theList = idda.GetEquipmentList(username);

            return theList;
        }      

        /*
         * This Accessory methods handle all the plain accessories, not ones that are
         * part of either humidifier or mask operation
         */

        public Humidifier GetHumidifier(int humidifierId)
        {
            Humidifier hum = idda.GetHumidifier(humidifierId);

            return hum;
        }

        /// <summary>
        /// Returns 0 and adds nothing when the external ID is already taken for the humidifier list
        /// type, so callers must treat 0 as "not added".
        /// </summary>
        public int AddHumidifier(Humidifier hum)
        {
            int theHumidifierId = 0;

            int listTypeID = Convert.ToInt32(ListTypes.Humidifier);

            if (!ExternalIDExists(hum.ExternalId, listTypeID))
            {
                theHumidifierId = idda.AddHumidifier(hum);
            }

            return theHumidifierId;
        }

        public void RemoveHumidifier(int humidifierId)
        {
            idda.RemoveHumidifier(humidifierId);
        }

        public void SetHumidifier(Humidifier hum)
        {
            idda.SetHumidifier(hum);
        }

        public Mask GetMask(int maskId)
        {
            Mask mask = idda.GetMask(maskId);
            return mask;
        }

        /// <summary>
        /// Returns 0 without adding when the external ID already exists for the mask list type.
        /// </summary>
        public int AddMask(Mask mask)
        {
            int theMaskId = 0;

            int listTypeID = Convert.ToInt32(ListTypes.Masks);

            if (!ExternalIDExists(mask.ExternalId, listTypeID))
            {
                theMaskId = idda.AddMask(mask);
            }

            return theMaskId;
        }

        public void RemoveMask(int maskId)
        {
            idda.RemoveMask(maskId);
        }

        public void SetMask(Mask mask)
        {
            idda.SetMask(mask);
        }

        public Accessory GetAccessory(int accessoryId)
        {
            Accessory accessory = idda.GetAccessory(accessoryId);

            return accessory;
        }

        /// <summary>
        /// Returns 0 without adding when the external ID already exists for the accessory list
        /// type.
        /// </summary>
        public int AddAccessory(Accessory acc)
        {
            int theAccessoryId = 0;

            int listTypeID = Convert.ToInt32(ListTypes.Accessories);

            if (!ExternalIDExists(acc.ExternalId, listTypeID))
            {
                theAccessoryId = idda.AddAccessory(acc);
            }

            return theAccessoryId;
        }

        public void RemoveAccessory(int accessoryId)
        {
            idda.RemoveAccessory(accessoryId);
        }

        public void SetAccessory(Accessory acc)
        {
            idda.SetAccessory(acc);
        }

        public IList<DeviceSetting> GetDeviceSettingsByPrescriptionID(int prescriptionId)
        {
            IList<DeviceSetting> list = idda.GetDeviceSettingsByPrescriptionID(prescriptionId);

            return list;
        }

        public IList<GenericListItem> GetDeviceSupportTypesByDeviceID(int deviceId)
        {
            IList<GenericListItem> theList = idda.GetDeviceSupportTypesByDeviceID(deviceId);

            return theList;
        }

        public EquipmentData GetEquipmentByDescription(EquipmentType equipmentType, string equipmentDescription)
        {
            return idda.GetEquipmentByDescription(equipmentType, equipmentDescription);
        }

        public EquipmentData GetEquipmentByDescription(EquipmentType equipmentType, string equipmentDescription, int companyID)
        {
            return idda.GetEquipmentByDescription(equipmentType, equipmentDescription, companyID);
        }

        public DeviceData GetLastDeviceModel(int patientId, DateTime startTime, DateTime endTime)
        {
            return idda.GetLastDeviceModel(patientId, startTime, endTime);
        }

        /********************
         * AddEquipment - A generic method to add any equipment
         ********************/

        /// <summary>
        /// A generic method to add any equipment. Any type classified as equipment can be added with this method
        /// </summary>
        /// <param name="equipment">Equipment containing all data necessary to add a piece of equipment</param>
        public void AddEquipment(EquipmentData equipment)
        {
            idda.AddEquipment(equipment);
        }

        /// <summary>
        /// A generic method to update any equipment. Any type classified as equipment can be updated with this method
        /// </summary>
        /// <param name="equipment">Equipment containing all data necessary to add a piece of equipment</param>
        public void UpdateEquipment(EquipmentData equipment, int listTypeID)
        {
            idda.UpdateEquipment(equipment, listTypeID);
        }

        /***************************************************************
         *
         *  Vendor Agnostic Supporting Methods - END
         *
         ***************************************************************/

        public int AddAccessory(EncoreListItem item)
        {
            Accessory accessory = new Accessory();
            accessory.Deleted = false;
            accessory.Description = item.DataValue;
            accessory.ID = item.DataID;
            accessory.SortOrder = item.SortOrder;
            accessory.ExternalId = item.ExternalId;
            
            return AddAccessory(accessory);
        }

        /// <summary>
        /// Same mapping as the accessory overload; the result goes through the humidifier duplicate
        /// check and returns 0 on a duplicate.
        /// </summary>
        public int AddHumidifier(EncoreListItem item)
        {
            Humidifier humidifier = new Humidifier();
            humidifier.Deleted = false;
            humidifier.Description = item.DataValue;
            humidifier.ID = item.DataID;
            humidifier.SortOrder = item.SortOrder;
            humidifier.ExternalId = item.ExternalId;

            return AddHumidifier(humidifier);
        }

        /// <summary>
        /// Same mapping as the accessory overload; the result goes through the mask duplicate check
        /// and returns 0 on a duplicate.
        /// </summary>
        public int AddMask(EncoreListItem item)
        {
            Mask mask = new Mask();
            mask.Deleted = false;
            mask.Description = item.DataValue;
            mask.ID = item.DataID;
            mask.SortOrder = item.SortOrder;
            mask.ExternalId = item.ExternalId;

            return AddMask(mask);
        }

        /// <summary>
        /// The duplicate check is scoped to the company of the current user's name, so the same
        /// external ID may be accepted in another company.
        /// </summary>
        public bool ExternalIDExists(string externalID, int listTypeID)
        {
            string username = string.Empty;

            // When the thread principal is not an EncoreIdentity, the lookup runs with an empty
            // username rather than failing.
            EncoreIdentity identity = Thread.CurrentPrincipal.Identity as EncoreIdentity;
            if (identity != null)
            {
                username = identity.Name;
            }

            return idda.ExternalIDExists(externalID, listTypeID, username);
        }
    }
}
