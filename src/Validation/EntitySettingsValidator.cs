using Encore.BL.Validation.Interface;
using Encore.DataContainers.Entity;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation
{
    /// <summary>
    /// Entity settings are valid when each has a definition and a value of the definition's type.
    /// No settings at all (null) is valid: there is nothing to save.
    /// </summary>
    public class EntitySettingsValidator : IEntitySettingsValidator
    {
        public ValidationResults Validate(EntitySettings entitySettings)
        {
            ValidationResults results = new ValidationResults();
            if (entitySettings == null)
            {
                return results;
            }
            foreach (EntitySetting setting in entitySettings)
            {
                if (setting.Definition == null)
                {
                    results.AddResult(new ValidationResult("The setting has no definition.", setting, "EntitySettingsVR_DefinitionRequired", null, null));
                }
                else if (setting.Value == null || !setting.Definition.ValueType.IsInstanceOfType(setting.Value))
                {
                    results.AddResult(new ValidationResult("The value of setting " + setting.Definition.Name + " is not a " + setting.Definition.ValueType.Name + ".", setting, "EntitySettingsVR_ValueInvalid", setting.Definition.Name, null));
                }
            }
            return results;
        }
    }
}
