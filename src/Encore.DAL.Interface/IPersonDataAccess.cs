using Encore.DataContainers.People;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Reads stored person records.
    /// </summary>
    public interface IPersonDataAccess
    {
        PersonData GetPersonData(int personId);
    }
}
