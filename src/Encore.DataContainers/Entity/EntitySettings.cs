using System.Collections;
using System.Collections.Generic;
using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// A set of entity settings. For each definition the setting in effect comes first, then
    /// those of the entity's ancestors when they were asked for.
    /// </summary>
    public class EntitySettings : IEntitySettings
    {
        private readonly List<EntitySetting> settings = new List<EntitySetting>();

        public void Add(EntitySetting setting)
        {
            this.settings.Add(setting);
        }

        public IList<EntitySetting> GetSettingsByDefinition(SettingDefinition definition)
        {
            return this.settings.FindAll(s => s.Definition != null && definition != null && s.Definition.Name == definition.Name);
        }

        public EntitySetting GetSettingByDefinition(SettingDefinition definition)
        {
            IList<EntitySetting> found = this.GetSettingsByDefinition(definition);
            return found.Count > 0 ? found[0] : null;
        }

        public IEnumerator<EntitySetting> GetEnumerator()
        {
            return this.settings.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
