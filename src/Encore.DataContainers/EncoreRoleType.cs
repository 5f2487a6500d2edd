namespace Encore.DataContainers
{
    /// <summary>
    /// The roles a user can hold. Two role sets live here: the newer names (OfficeAdmin,
    /// Clinician...) and the older upper-case names (OFFICE_ADMIN, PHYSICIAN...). Each member is a
    /// role of its own.
    /// </summary>
    public enum EncoreRoleType
    {
        None = 0,
        Clerical,
        ClinicAdmin,
        Clinician,
        CompanyAdmin,
        DMEClinician,
        DMEUser,
        Modem,
        OfficeAdmin,
        Patient,
        Provider,
        Reporting,
        Supervisor,
        UNDEFINED = 100,
        MODEM,
        OFFICE_ADMIN,
        OFFICE_REPORTS,
        OFFICE_STAFF,
        PATIENT,
        PHYSICIAN,
        PULMONOLOGIST,
        SYS_ADMIN,
        TECH
    }
}
