// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): reads person records from the
// in-memory database (the Persons table, else the person behind a login).
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers.People;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Data access of person records.
    /// </summary>
    public class PersonDataAccess : IPersonDataAccess
    {
        /// <summary>A copy of the person's record, else the record of the user with that id; null when neither exists.</summary>
        public PersonData GetPersonData(int personId)
        {
            Database db = Database.Current;
            PersonData person = db.Persons.FirstOrDefault(p => p.Id == personId);
            if (person != null)
            {
                return Database.Copy(person);
            }
            UserRow user = db.Users.FirstOrDefault(u => u.Id == personId);
            return user == null ? null : new PersonData
            {
                Id = user.Id, GUID = user.Guid, Title = user.Title, FirstName = user.FirstName,
                MiddleName = user.MiddleName, LastName = user.LastName
            };
        }
    }
}
