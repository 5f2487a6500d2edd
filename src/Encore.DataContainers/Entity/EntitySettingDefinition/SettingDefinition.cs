using System;

namespace Encore.DataContainers.Entity.EntitySettingDefinition
{
    /// <summary>
    /// The definition of an entity setting: its name, the type of its value and the default that
    /// applies at Application level.
    /// </summary>
    public class SettingDefinition
    {
        public SettingDefinition(string name, Type valueType, object defaultValue)
        {
            this.Name = name;
            this.ValueType = valueType;
            this.DefaultValue = defaultValue;
        }

        /// <summary>The name the setting is stored under.</summary>
        public string Name { get; private set; }
        public Type ValueType { get; private set; }
        public object DefaultValue { get; private set; }
    }
}
