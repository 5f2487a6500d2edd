using System.Collections.Generic;
using Encore.DataContainers;

namespace Encore.DAL.Interface.Reporting
{
    /// <summary>
    /// Data access for therapy reports.
    /// </summary>
    public interface ITherapyDataAccess
    {
        /// <summary>The CNAM billing rows of a company.</summary>
        IList<CNAMBillingReportData> GetCNAMBillingReportData(int companyID);

        /// <summary>The patient an interaction belongs to, or 0 when the interaction is unknown.</summary>
        int GetPatientIDByInteraction(int interactionID);
    }
}
