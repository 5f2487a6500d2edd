/*
 * Provides a thin business layer over company records and the PCM logos stored per company and per
 * office. Both data-access objects are static fields resolved from the DI container when the class
 * is initialized, so every instance shares them. The update and set paths shrink an incoming image
 * to a 320×120 thumbnail on a white background before storing it. A null image skips the thumbnail
 * step and is stored as null.
 */
using Encore.DataContainers.BusinessUnits;
using Encore.DAL.Interface.ProductSupport;
using Encore.DI;
using Encore.DAL.Interface;
using Encore.Utilities;

namespace Encore.BL
{
    public class PCMManagement
    {

        #region Fields
        /// <summary>
        /// Resolved during static initialization, so a failed lookup surfaces as a
        /// TypeInitializationException the first time the class is used.
        /// </summary>
        private static IPCMDataAccess _pcmDataAccess = (IPCMDataAccess)DIContext.GetObject("PCMDataAccess");
        private static ICompanyDataAccess _companyDataAccess = (ICompanyDataAccess)DIContext.GetObject("ProductSupport.CompanyDataAccess");

        #endregion

        #region Methods
        public Company GetCompany(int id)
        {
            return _companyDataAccess.GetCompany(id);
        }

        public object GetCompanyPCMLogo(int companyID)
        {
            return _pcmDataAccess.GetCompanyPCMLogo(companyID);
        }

        public void UpdateCompanyPCMLogo(int companyID, byte[] pcmLogo)
        {
            byte[] ba = null;
            if (pcmLogo != null)
            {
                // The image passed to the data layer is the thumbnail, not the uploaded bytes, so
                // reads return the reduced image.
                ba = Utility.GetThumbnail(320, 120, pcmLogo, System.Drawing.Color.White);
            }
            _pcmDataAccess.UpdateCompanyPCMLogo(companyID, ba);
        }

        public void RemoveCompanyPCMLogo(int companyID)
        {
            _pcmDataAccess.RemoveCompanyPCMLogo(companyID);
        }

        public void SetOfficePCMLogo(int officeID, byte[] pcmLogo)
        {
            byte[] ba = null;
            if (pcmLogo != null)
            {
                // Uses the same size and background as the company logo, so office and company
                // logos are stored in one format.
                ba = Utility.GetThumbnail(320, 120, pcmLogo, System.Drawing.Color.White);
            }
            _pcmDataAccess.SetOfficePCMLogo(officeID, ba);
        }

        public object GetOfficePCMLogo(int officeID)
        {
            object logo = _pcmDataAccess.GetOfficePCMLogo(officeID);
            return logo;
        }

        public void RemoveOfficePCMLogo(int officeID)
        {
            _pcmDataAccess.RemoveOfficePCMLogo(officeID);
        }
        #endregion
    }
}
