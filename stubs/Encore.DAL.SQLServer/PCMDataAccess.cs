// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): company and office PCM logos,
// kept in the Logos table of the in-memory database.
using Encore.DAL.Interface;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Company and office PCM logos on the Logos table.
    /// </summary>
    public class PCMDataAccess : IPCMDataAccess
    {
        private const string CompanyPCM = "CompanyPCM";
        private const string OfficePCM = "OfficePCM";

        /// <summary>The stored logo of the kind and owner, or null.</summary>
        internal static byte[] GetLogo(string kind, int ownerId)
        {
            Database.LogoRow row = Database.Current.Logos.Find(l => l.Kind == kind && l.OwnerId == ownerId);
            return row == null || row.Image == null ? null : (byte[])row.Image.Clone();
        }

        /// <summary>Replaces the logo of the kind and owner (a null logo is stored as null).</summary>
        internal static void SetLogo(string kind, int ownerId, byte[] image)
        {
            RemoveLogo(kind, ownerId);
            Database.Current.Logos.Add(new Database.LogoRow { Kind = kind, OwnerId = ownerId, Image = image == null ? null : (byte[])image.Clone() });
        }

        internal static void RemoveLogo(string kind, int ownerId)
        {
            Database.Current.Logos.RemoveAll(l => l.Kind == kind && l.OwnerId == ownerId);
        }

        public object GetCompanyPCMLogo(int companyID)
        {
            return GetLogo(CompanyPCM, companyID);
        }

        public void UpdateCompanyPCMLogo(int companyID, byte[] pcmLogo)
        {
            SetLogo(CompanyPCM, companyID, pcmLogo);
        }

        public void RemoveCompanyPCMLogo(int companyID)
        {
            RemoveLogo(CompanyPCM, companyID);
        }

        public object GetOfficePCMLogo(int officeID)
        {
            return GetLogo(OfficePCM, officeID);
        }

        public void SetOfficePCMLogo(int officeID, byte[] pcmLogo)
        {
            SetLogo(OfficePCM, officeID, pcmLogo);
        }

        public void RemoveOfficePCMLogo(int officeID)
        {
            RemoveLogo(OfficePCM, officeID);
        }
    }
}
