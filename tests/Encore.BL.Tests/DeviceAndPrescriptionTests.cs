/*
 * Integration tests drive DeviceFacade and PrescriptionFacade against stored data, then read
 * results back through the same facades or by querying Db directly. The constructor runs once per
 * test, because xUnit builds a new class instance for each one, so every test gets its own
 * company, user and signed-in principal. Catalogue tests add, change and remove masks,
 * humidifiers, accessories and therapy devices. Prescription tests build their input with the
 * DeviceRx and AccessoryRx helpers. They then check delivery dates, grouping by interaction,
 * accessory grouping and modem config queuing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.BL.Device;
using Encore.BL.Interface.Prescription;
using Encore.DAL.SQLServer;
using Encore.DataContainers;
using Encore.DataContainers.Prescription;
using Encore.DataContainers.Security;
using Encore.DI;
using Xunit;
using static Encore.BL.Tests.TestPrincipal;

namespace Encore.BL.Tests
{
    /// <summary>
    /// Equipment, device and prescription jobs (J41-J43) through DeviceFacade and PrescriptionFacade.
    /// </summary>
    public class DeviceAndPrescriptionTests
    {
        /// <summary>
        /// Scopes every catalogue, patient and serial lookup in a test, so data from other tests'
        /// companies stays out of the assertions.
        /// </summary>
        private readonly int companyId;
        private readonly UserRow user;

        /// <summary>Each test signs in as a fresh user of a fresh company.</summary>
        public DeviceAndPrescriptionTests()
        {
            companyId = NewCompany().Id;
            user = NewUser(companyId, 0);
            // Runs after NewUser because it needs the new user's name and id.
            TestPrincipal.Set(user.UserName, user.Id, companyId, 0, OfficeTypes.DME, EncoreRoleType.OfficeAdmin);
        }

        /// <summary>
        /// Builds a therapy prescription whose delivery date is always two days after rxDate. For
        /// example, 2021-06-01 gives 2021-06-03, which J43 expects from GetRxDeliveryDate. Only the
        /// ID and Description of device are copied, with the type forced to Therapy. The single
        /// settings dictionary supplies the "Mode" value that J42 reads back as "AutoCPAP".
        /// </summary>
        private static DeviceRxData DeviceRx(int patientId, EquipmentData device, string serial, DateTime rxDate)
        {
            DeviceRxData rx = new DeviceRxData { PatientID = patientId, RxDate = rxDate, DeliveryDate = rxDate.AddDays(2) };
            rx.Equipment = new EquipmentData { ID = device.ID, Description = device.Description, EquipmentType = EquipmentType.Therapy, SerialNumber = serial };
            rx.DeviceRxSettings.Add(new Dictionary<string, DeviceRxSetting>
            {
                { "Mode", new DeviceRxSetting { Name = "Mode", CurrentValue = "AutoCPAP" } },
                { "AutoTrialDuration", new DeviceRxSetting { Name = "AutoTrialDuration", CurrentValue = 14 } }
            });
            return rx;
        }

        /// <summary>
        /// Sets no RxDate; minute alone orders the prescriptions by LastUpdateTime at 08:mm on
        /// 2020-01-01, which the grouping test relies on.
        /// </summary>
        private static AccessoryPrescriptionData AccessoryRx(int patientId, int equipmentId, string description, int minute)
        {
            return new AccessoryPrescriptionData
            {
                PatientID = patientId,
                Equipment = new EquipmentData { ID = equipmentId, Description = description, EquipmentType = EquipmentType.Accessory },
                LastUpdateTime = new DateTime(2020, 1, 1, 8, minute, 0)
            };
        }

        [Fact]
        public void J41_EquipmentCatalogue_AddGetSetRemoveAndGenericEquipment()
        {
            DeviceFacade facade = DeviceFacade.Factory();

            int maskId = facade.AddMask(new Mask { Description = "Nasal M", ExternalId = Unique("m"), SortOrder = 2 });
            int humId = facade.AddHumidifier(new EncoreListItem { DataValue = "Heated H", ExternalId = Unique("h"), SortOrder = 1 });
            int accId = facade.AddAccessory(new Accessory { Description = "Filter", ExternalId = Unique("a") });
            Assert.True(maskId > 0 && humId > 0 && accId > 0);
            Assert.Equal("Heated H", facade.GetHumidifier(humId).Description);
            Assert.Equal("Filter", facade.GetAccessory(accId).Description);

            Mask mask = facade.GetMask(maskId);
            mask.Description = "Nasal M2";
            facade.SetMask(mask);
            Assert.Equal("Nasal M2", facade.GetMask(maskId).Description);

            Accessory accessory = facade.GetAccessory(accId);
            accessory.Description = "Filter 2";
            facade.SetAccessory(accessory);
            Assert.Equal("Filter 2", facade.GetAccessory(accId).Description);
            // Removal is soft: GetAccessory still returns the row, only flagged Deleted.
            facade.RemoveAccessory(accId);
            Assert.True(facade.GetAccessory(accId).Deleted);
            // The deleted accessory is absent from the list, and the therapy model is added only
            // later. The values are sorted because the list's own order is not asserted here.
            Assert.Equal(new[] { "Heated H", "Nasal M2" }, facade.GetEquipmentList(user.UserName).Select(i => i.DataValue).OrderBy(d => d));

            EquipmentData device = new EquipmentData { EquipmentType = EquipmentType.Therapy, CompanyID = companyId, Description = Unique("Model") };
            // AddEquipment writes the new ID back onto device, which the next assertion compares
            // against.
            facade.AddEquipment(device);
            Assert.Equal(device.ID, facade.GetEquipmentByDescription(EquipmentType.Therapy, device.Description).ID);

            // "HEATED H" matches the stored "Heated H", so the description lookup ignores case
            // within the given company.
            EquipmentData humidifier = facade.GetEquipmentByDescription(EquipmentType.Humidifier, "HEATED H", companyId);
            humidifier.Description = "Heated H2";
            // UpdateEquipment takes the list type as an int, hence the conversion of the ListTypes
            // value.
            facade.UpdateEquipment(humidifier, Convert.ToInt32(ListTypes.Humidifier));
            Assert.Equal("Heated H2", facade.GetHumidifier(humId).Description);
            // The same description under another company id finds nothing, showing the lookup is
            // scoped by company.
            Assert.Null(facade.GetEquipmentByDescription(EquipmentType.Humidifier, "Heated H2", companyId + 100000));
            Assert.Equal(humId, facade.GetEquipmentByDescription(EquipmentType.Humidifier, "Heated H2", companyId).ID);
            Humidifier hum = facade.GetHumidifier(humId);
            hum.Description = "Heated H3";
            facade.SetHumidifier(hum);
            facade.RemoveHumidifier(humId);
            facade.RemoveMask(maskId);
            Assert.True(facade.GetHumidifier(humId).Deleted);
            Assert.Equal("Heated H3", facade.GetHumidifier(humId).Description);
            Assert.True(facade.GetMask(maskId).Deleted);
        }

        [Fact]
        public void J42_EquipmentListsAndDeviceData()
        {
            DeviceFacade facade = DeviceFacade.Factory();
            int patientId = NewPatientRow(companyId, 0, Unique("Lee")).PatientID;
            int maskId = facade.AddMask(new Mask { Description = "Full Face", SortOrder = 2 });
            facade.AddMask(new Mask { Description = "Nasal", SortOrder = 1 });
            int humId = facade.AddHumidifier(new Humidifier { Description = "Heated" });
            facade.AddAccessory(new Accessory { Description = "Tubing" });
            EquipmentData device = new EquipmentData { EquipmentType = EquipmentType.Therapy, CompanyID = companyId, Description = "CPAP 200" };
            facade.AddEquipment(device);

            // Nasal is added second but comes first, so GetMasks orders by SortOrder (1 before 2),
            // not by insertion.
            Assert.Equal(new[] { "Nasal", "Full Face" }, facade.GetMasks(patientId).Select(i => i.DataValue));
            Assert.Equal(new[] { "Heated" }, facade.GetHumidifiers(patientId).Select(i => i.DataValue));
            Assert.Equal(new[] { "Tubing" }, facade.GetOtherAccessories(patientId).Select(i => i.DataValue));
            // Passing EquipmentType.Therapy limits the list to the therapy model and leaves out
            // the mask, humidifier and accessory entries.
            Assert.Equal(new[] { "CPAP 200" }, facade.GetEquipmentList(user.UserName, EquipmentType.Therapy).Select(i => i.DataValue));

            // The mode id is looked up by name rather than assumed, then used to find the new
            // model among the devices for that mode.
            int cpapMode = facade.GetUnitModes().Single(m => m.DataValue == "CPAP").DataID;
            GenericListItem model = facade.GetDevices(cpapMode).Single(d => d.DataValue == "CPAP 200");
            Assert.Contains("Modem", facade.GetDeviceSupportTypesByDeviceID(model.DataID).Select(s => s.DataValue));
            Assert.Contains("AutoCPAP", facade.GetTherapyModesByDevice((DeviceType)2).Select(s => s.DataValue));

            string serial = Unique("SN");
            PrescriptionFacade.Factory().AddDevicePrescription(DeviceRx(patientId, device, serial, new DateTime(2020, 3, 1)));
            // AddDevicePrescription gives no id back, so it is read from Db. Single relies on this
            // fresh patient having exactly one device prescription.
            int rxId = Db.DeviceRxs.Single(r => r.PatientID == patientId).ID;
            PrescriptionFacade.Factory().AddMaskPrescription(new MaskPrescriptionData { PatientID = patientId, Equipment = facade.GetEquipmentByDescription(EquipmentType.Mask, "Full Face", companyId) });

            Assert.Equal("AutoCPAP", facade.GetDeviceSettingsByPrescriptionID(rxId).Single(s => s.Name == "Mode").Value);
            DeviceData last = facade.GetLastDeviceModel(patientId, new DateTime(2020, 2, 1), new DateTime(2020, 4, 1));
            Assert.Equal("CPAP 200", last.Model);
            Assert.Equal(serial, last.SerialNumber);
            Assert.Null(facade.GetLastDeviceModel(patientId, new DateTime(2020, 4, 1), new DateTime(2020, 5, 1)));
            // The serial counts once within this company and zero under an unrelated company id.
            Assert.Equal(1, facade.DoesDeviceSerialExist(serial, companyId));
            Assert.Equal(0, facade.DoesDeviceSerialExist(serial, companyId + 100000));
            Assert.Equal(new[] { patientId }, facade.GetPatientsAssignedToEquipment(maskId).Select(p => p.DataID));
            // No humidifier prescription was added, so no patient is linked to humId.
            Assert.Empty(facade.GetPatientsAssignedToEquipment(humId));
        }

        [Fact]
        public void J43_Prescriptions_AddedThroughBusinessObjectsAreReadBack()
        {
            PrescriptionFacade facade = PrescriptionFacade.Factory();
            int patientId = NewPatientRow(companyId, 0, Unique("Kim")).PatientID;
            // ID 7 is not taken from the catalogue; the facade stores whatever equipment values
            // the prescription carries.
            EquipmentData device = new EquipmentData { ID = 7, Description = "Auto 300" };
            DateTime rxDate = new DateTime(2021, 6, 1);
            // Before any device prescription exists the delivery date comes back as
            // DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, facade.GetRxDeliveryDate(patientId));

            DeviceRxData deviceRx = DeviceRx(patientId, device, Unique("SN"), rxDate);
            deviceRx.InteractionID = 5;
            facade.AddDevicePrescription(deviceRx);
            facade.AddMaskPrescription(new MaskPrescriptionData { PatientID = patientId, InteractionID = 5, RxDate = rxDate, Equipment = new EquipmentData { ID = 8, Description = "Nasal" } });
            facade.AddHumidifierPrescription(new HumidifierPrescriptionData { PatientID = patientId, InteractionID = 5, RxDate = rxDate, Equipment = new EquipmentData { ID = 9, Description = "Heated" } });
            facade.AddAccessoryPrescription(new AccessoryPrescriptionData { PatientID = patientId, InteractionID = 6, RxDate = rxDate, Equipment = new EquipmentData { ID = 10, Description = "Filter" } });

            Assert.Equal(rxDate.AddDays(2), facade.GetRxDeliveryDate(patientId));
            IList<GenericPrescription> atFive = facade.GetGenericPrescriptions(patientId, 5);
            // GetGenericPrescriptions mixes equipment types for one interaction. The descriptions
            // are sorted because their order is not asserted.
            Assert.Equal(new[] { "Auto 300", "Heated", "Nasal" }, atFive.Select(p => p.Description).OrderBy(d => d));
            Assert.Equal(EquipmentType.Accessory, facade.GetGenericPrescriptions(patientId, 6).Single().EquipmentType);
            Assert.Equal("Filter", facade.GetAccessoryPrescriptions(patientId).Single().Equipment.Description);
        }

        [Theory]
        [InlineData(ListTypes.Masks, true)]
        [InlineData(ListTypes.Humidifier, true)]
        [InlineData(ListTypes.Accessories, true)]
        public void AddingEquipmentWithATakenExternalId_ReturnsZeroAndAddsNothing(ListTypes listType, bool fromListItem)
        {
            DeviceFacade facade = DeviceFacade.Factory();
            string externalId = Unique("x");
            EncoreListItem first = new EncoreListItem { DataValue = "First", ExternalId = externalId };
            EncoreListItem second = new EncoreListItem { DataValue = "Second", ExternalId = externalId };
            Func<EncoreListItem, int> add;
            // Picks the add call for the list type. With fromListItem true the EncoreListItem
            // overload is used; otherwise an equivalent typed object is built from it.
            if (listType == ListTypes.Masks)
            {
                add = i => fromListItem ? facade.AddMask(i) : facade.AddMask(new Mask { Description = i.DataValue, ExternalId = i.ExternalId });
            }
            else if (listType == ListTypes.Humidifier)
            {
                add = i => fromListItem ? facade.AddHumidifier(i) : facade.AddHumidifier(new Humidifier { Description = i.DataValue, ExternalId = i.ExternalId });
            }
            else
            {
                add = i => fromListItem ? facade.AddAccessory(i) : facade.AddAccessory(new Accessory { Description = i.DataValue, ExternalId = i.ExternalId });
            }

            Assert.True(add(first) > 0);
            Assert.Equal(0, add(second));
            Assert.Equal(new[] { "First" }, facade.GetEquipmentList(user.UserName).Select(i => i.DataValue));
        }

        [Fact]
        public void GetAccessoryPrescriptions_GroupedKeepsLatestPerDescription_UngroupedKeepsStoredOrder()
        {
            PrescriptionFacade facade = PrescriptionFacade.Factory();
            int patientId = NewPatientRow(companyId, 0, Unique("Ray")).PatientID;
            // IDs 1 to 4 get minutes 5, 1, 9 and 3. Tubing is written at 08:05, 08:09 and 08:03,
            // and Filter at 08:01.
            facade.AddAccessoryPrescription(AccessoryRx(patientId, 1, "Tubing", 5));
            facade.AddAccessoryPrescription(AccessoryRx(patientId, 2, "Filter", 1));
            facade.AddAccessoryPrescription(AccessoryRx(patientId, 3, "Tubing", 9));
            facade.AddAccessoryPrescription(AccessoryRx(patientId, 4, "Tubing", 3));

            IList<AccessoryPrescriptionData> grouped = facade.GetAccessoryPrescriptions(patientId, true);
            // Grouping keeps one row per description. The Tubing row kept is the one updated at
            // 08:09, ID 3, not the last one added, which is ID 4 at 08:03.
            Assert.Equal(new[] { "Filter", "Tubing" }, grouped.Select(p => p.Equipment.Description));
            Assert.Equal(3, grouped[1].Equipment.ID);

            IList<AccessoryPrescriptionData> ungrouped = facade.GetAccessoryPrescriptions(patientId, false);
            // Without grouping, all four come back in the order they were added, not sorted by
            // update time.
            Assert.Equal(new[] { 1, 2, 3, 4 }, ungrouped.Select(p => p.Equipment.ID));
        }

        [Fact]
        public void QueueModemSendConfigRequest_QueuesTheAddedDevicePrescription()
        {
            PrescriptionFacade facade = PrescriptionFacade.Factory();
            int patientId = NewPatientRow(companyId, 0, Unique("Ito")).PatientID;
            string serial = Unique("SN");
            facade.AddDevicePrescription(DeviceRx(patientId, new EquipmentData { ID = 3, Description = "Auto 300" }, serial, new DateTime(2021, 1, 1)));
            int rxId = Db.DeviceRxs.Single(r => r.PatientID == patientId).ID;

            Assert.True(facade.QueueModemSendConfigRequest(patientId, (ConfigTypes)2));

            // The queued request takes its serial and DeviceRxID from the patient's device
            // prescription added above.
            ModemConfigRequest request = Db.ModemConfigRequests.Single(r => r.PatientID == patientId);
            Assert.Equal(serial, request.SerialNumber);
            Assert.Equal(rxId, request.DeviceRxID);
            Assert.Equal(2, request.ConfigTypeID);
        }
    }
}
