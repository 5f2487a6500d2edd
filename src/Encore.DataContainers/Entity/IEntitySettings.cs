using System.Collections.Generic;
using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// A set of entity settings, looked up by definition.
    /// </summary>
    public interface IEntitySettings : IEnumerable<EntitySetting>
    {
        /// <summary>Every setting of the definition, the one in effect first.</summary>
        IList<EntitySetting> GetSettingsByDefinition(SettingDefinition definition);

        /// <summary>The setting of the definition in effect, or null.</summary>
        EntitySetting GetSettingByDefinition(SettingDefinition definition);
    }
}
