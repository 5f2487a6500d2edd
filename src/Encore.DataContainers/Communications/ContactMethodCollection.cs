using System.Collections.Generic;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A person's contact methods (home phone...), one value a kind.
    /// </summary>
    public class ContactMethodCollection
    {
        private readonly Dictionary<ContactMethodTypes, string> values = new Dictionary<ContactMethodTypes, string>();

        /// <summary>The value of the kind, or null when the person has none.</summary>
        public string GetValue(ContactMethodTypes type)
        {
            string value;
            return this.values.TryGetValue(type, out value) ? value : null;
        }

        public void SetValue(ContactMethodTypes type, string value)
        {
            this.values[type] = value;
        }
    }
}
