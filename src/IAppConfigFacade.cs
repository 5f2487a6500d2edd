/*
 * Declares a single business-layer operation that fetches the requested entity settings in effect
 * for a given patient ID.
 */
using System.Collections.Generic;
using Encore.DataContainers.Entity;
using Encore.DAL.Interface;
using EntitySettingDefinition = Encore.DataContainers.Entity.EntitySettingDefinition;

namespace Encore.BL
{	
	public interface IAppConfigFacade
	{
		#region Methods

		IEntitySettings GetEntitySettingsInEffectForPatient(IEnumerable<EntitySettingDefinition.SettingDefinition> settingDefinitionsToGet, int patientIDToGetSettingsFor);

		#endregion
	}
}
