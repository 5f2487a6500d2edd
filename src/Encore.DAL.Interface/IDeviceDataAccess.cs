using System;
using System.Collections.Generic;
using Encore.DataContainers;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access of the equipment catalogue (masks, humidifiers, accessories, any equipment),
    /// device reference lists and device data.
    /// </summary>
    public interface IDeviceDataAccess
    {
        IList<GenericListItem> GetMasks(int patientID);

        IList<GenericListItem> GetHumidifiers(int patientID);

        IList<GenericListItem> GetOtherAccessories(int patientID);

        IList<GenericListItem> GetPatientsAssignedToEquipment(int deviceId);

        IList<GenericListItem> GetUnitModes();

        IList<GenericListItem> GetTherapyModesByDevice(DeviceType deviceType);

        IList<GenericListItem> GetDevices(int unitModeId);

        List<GenericListItem> GetEquipmentList(string username, EquipmentType eqType);

        List<GenericListItem> GetEquipmentList(string username);

        Humidifier GetHumidifier(int humidifierId);

        int AddHumidifier(Humidifier hum);

        void RemoveHumidifier(int humidifierId);

        void SetHumidifier(Humidifier hum);

        Mask GetMask(int maskId);

        int AddMask(Mask mask);

        void RemoveMask(int maskId);

        void SetMask(Mask mask);

        Accessory GetAccessory(int accessoryId);

        int AddAccessory(Accessory acc);

        void RemoveAccessory(int accessoryId);

        void SetAccessory(Accessory acc);

        IList<DeviceSetting> GetDeviceSettingsByPrescriptionID(int prescriptionId);

        IList<GenericListItem> GetDeviceSupportTypesByDeviceID(int deviceId);

        EquipmentData GetEquipmentByDescription(EquipmentType equipmentType, string equipmentDescription);

        EquipmentData GetEquipmentByDescription(EquipmentType equipmentType, string equipmentDescription, int companyID);

        /// <summary>The device of the patient's latest device prescription dated in the window; null when none.</summary>
        DeviceData GetLastDeviceModel(int patientId, DateTime startTime, DateTime endTime);

        /// <summary>How many of the company's patients have a device prescription with this serial number.</summary>
        int DoesDeviceSerialExist(string serialNumber, int patientCompanyId);

        void AddEquipment(EquipmentData equipment);

        void UpdateEquipment(EquipmentData equipment, int listTypeID);

        /// <summary>Whether a live item of the list type in the user's company has this External ID.</summary>
        bool ExternalIDExists(string externalID, int listTypeID, string username);
    }
}
