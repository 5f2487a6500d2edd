using System;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// The stored record of a person, without user or office details.
    /// </summary>
    public class PersonData
    {
        public int Id { get; set; }

        public Guid GUID { get; set; }

        public string Title { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string FirstNamePronunication { get; set; }

        public string LastNamePronunication { get; set; }
    }
}
