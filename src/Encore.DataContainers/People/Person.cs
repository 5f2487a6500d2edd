using System;
using System.Text.RegularExpressions;
using Encore.DataContainers.BusinessUnits;
using Encore.DataContainers.Communications;

namespace Encore.DataContainers.People
{
    /// <summary>
    /// A person: names, pronunciations, contact methods and the office the person belongs to.
    /// </summary>
    public class Person
    {
        public Person()
        {
            this.ContactMethods = new ContactMethodCollection();
        }

        public int Id { get; set; }

        public Guid GUID { get; set; }

        public string Title { get; set; }

        public string FirstName { get; set; }

        public string FirstNamePronunciation { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string LastNamePronunciation { get; set; }

        public Office PersonsOffice { get; set; }

        public ContactMethodCollection ContactMethods { get; set; }

        /// <summary>
        /// The name laid out by the template, whose %Title%, %FirstName%, %MiddleName% and
        /// %LastName% are replaced by the person's names; separators and spaces left over by
        /// missing names are dropped. An empty template gives an empty name.
        /// </summary>
        public string GetFullName(string template)
        {
            if (string.IsNullOrEmpty(template))
            {
                return string.Empty;
            }
            string name = template.Replace("%Title%", this.Title).Replace("%FirstName%", this.FirstName)
                .Replace("%MiddleName%", this.MiddleName).Replace("%LastName%", this.LastName);
            name = Regex.Replace(name, @"\s+", " ");
            name = Regex.Replace(name, @"\s+([,;])", "$1");
            name = Regex.Replace(name, @"([,;])(?=\s*([,;]|$))", string.Empty);
            return name.Trim().TrimStart(',', ';').Trim();
        }
    }
}
