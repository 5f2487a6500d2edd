namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access for the company and office PCM logos.
    /// </summary>
    public interface IPCMDataAccess
    {
        /// <summary>The stored logo bytes, or null.</summary>
        object GetCompanyPCMLogo(int companyID);

        void UpdateCompanyPCMLogo(int companyID, byte[] pcmLogo);

        void RemoveCompanyPCMLogo(int companyID);

        /// <summary>The stored logo bytes, or null.</summary>
        object GetOfficePCMLogo(int officeID);

        void SetOfficePCMLogo(int officeID, byte[] pcmLogo);

        void RemoveOfficePCMLogo(int officeID);
    }
}
