using System;
using System.Collections.Generic;
using Encore.DataContainers;
using Encore.DataContainers.People;
using Encore.DataContainers.Security;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access for the business reports.
    /// </summary>
    public interface IBusinessReportDataAccess
    {
        /// <summary>Masks of the user's company due for replacement within the look-ahead days.</summary>
        IList<MaskReplacementDetails> GetMaskReplacementList(string userName, int lookAheadDays);

        IList<FullDemographicsDetails> GetFullDemographicsList(string userName, int companyId);

        /// <summary>
        /// Prescriptions dated from startDate up to (not including) endDate, of the given offices
        /// and interaction ids, optionally current prescriptions only.
        /// </summary>
        IList<FullDispensingDetails> GetDispensingReportList(string softwareVersion, DateTime startDate, DateTime endDate, List<int> offices, List<int> interactionIDs, bool currentPrescription, EncoreIdentity identity);

        /// <summary>The logins of the user's company.</summary>
        IList<UserManagementDetails> GetUserManagementReportList(string userName);

        IList<CrossPatientMedicareDetails> GetCrossPatientMedicareList(string userName, int companyId);

        /// <summary>VIC90 interactions of a company since the given date.</summary>
        IList<CrossPatientVIC90Details> GetCrossPatientVIC90List(short companyId, DateTime since);

        /// <summary>Clinicians of the user's company: id, first name, last name.</summary>
        IList<Tuple<int, string, string>> GetClinicians(string userName);
    }
}
