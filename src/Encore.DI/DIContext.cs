using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Encore.Exception.DI;

namespace Encore.DI
{
    /// <summary>
    /// The DI container: creates the object registered under a name. The registrations (name to
    /// type) are read once from the Registrations.xml file embedded in this assembly.
    /// </summary>
    public static class DIContext
    {
        private static readonly Dictionary<string, string> registrations = LoadRegistrations();

        /// <summary>
        /// Creates a new instance of the type registered under the given name; a name that is not
        /// registered, or a type that cannot be created, throws a DIException.
        /// </summary>
        public static object GetObject(string name)
        {
            string typeName;
            if (name == null || !registrations.TryGetValue(name, out typeName))
            {
                throw new DIException("No object is registered under the name '" + name + "'.");
            }

            Type type = typeof(DIContext).Assembly.GetType(typeName);
            if (type == null)
            {
                throw new DIException("The type '" + typeName + "' registered as '" + name + "' does not exist.");
            }

            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (System.Exception ex)
            {
                throw new DIException("The object registered as '" + name + "' could not be created.", ex);
            }
        }

        private static Dictionary<string, string> LoadRegistrations()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            XmlDocument document = new XmlDocument();
            using (var stream = typeof(DIContext).Assembly.GetManifestResourceStream("Encore.DI.Registrations.xml"))
            {
                document.Load(stream);
            }

            foreach (XmlElement element in document.DocumentElement.GetElementsByTagName("object"))
            {
                result[element.GetAttribute("name")] = element.GetAttribute("type");
            }

            return result;
        }
    }
}
