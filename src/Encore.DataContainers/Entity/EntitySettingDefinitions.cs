using System.Collections.Generic;
using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// The entity setting definitions, with their defaults.
    /// </summary>
    public static class EntitySettingDefinitions
    {
        /// <summary>Whether the company's offices accept PCM connections.</summary>
        public static readonly SettingDefinition PCMAcceptConnections = new SettingDefinition("PCMAcceptConnections", typeof(bool), false);

        /// <summary>Whether reports show the NHS number as the patient's id.</summary>
        public static readonly SettingDefinition UseNHSNumber = new SettingDefinition("UseNHSNumber", typeof(bool), false);

        /// <summary>One definition as a sequence of definitions.</summary>
        public static IEnumerable<SettingDefinition> OneAsMany(SettingDefinition definition)
        {
            return new SettingDefinition[] { definition };
        }
    }
}
