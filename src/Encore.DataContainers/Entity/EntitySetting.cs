using System;
using System.Globalization;
using Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.DataContainers.Entity
{
    /// <summary>
    /// The value of one setting for one entity (a patient, an office, a company or the Application).
    /// </summary>
    public class EntitySetting
    {
        private object value;

        /// <summary>A setting not yet stored.</summary>
        public EntitySetting(SettingDefinition definition, EntityHierarchyLevel level, int entityId, object value)
        {
            this.Definition = definition;
            this.Level = level;
            this.EntityId = entityId;
            this.value = value;
            this.IsNew = true;
        }

        public SettingDefinition Definition { get; private set; }
        public EntityHierarchyLevel Level { get; private set; }
        /// <summary>The id of the patient, office or company (0 at Application level).</summary>
        public int EntityId { get; private set; }
        /// <summary>True until the setting comes from the store.</summary>
        public bool IsNew { get; private set; }
        /// <summary>True once the value is changed.</summary>
        public bool WasModified { get; private set; }

        public object Value
        {
            get { return this.value; }
            set
            {
                this.value = value;
                this.WasModified = true;
            }
        }

        public void SetEntityId(int entityId)
        {
            this.EntityId = entityId;
        }

        /// <summary>The value as the type asked for.</summary>
        public T GetValue<T>()
        {
            if (this.value is T)
            {
                return (T)this.value;
            }
            return (T)Convert.ChangeType(this.value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>A setting as the store holds it: neither new nor modified.</summary>
        public static EntitySetting Stored(SettingDefinition definition, EntityHierarchyLevel level, int entityId, object value)
        {
            EntitySetting setting = new EntitySetting(definition, level, entityId, value);
            setting.IsNew = false;
            return setting;
        }
    }
}
