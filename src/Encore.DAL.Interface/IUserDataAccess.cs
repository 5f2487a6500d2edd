using System.Collections.Generic;
using Encore.DataContainers;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access for user-related lists.
    /// </summary>
    public interface IUserDataAccess
    {
        IList<PatientGroup> GetPatientGroupsByCompany(int companyId);
    }
}
