using System.Collections.Generic;
using Encore.DataContainers.Settings;
using Encore.DataContainers.UserFields;

namespace Encore.DAL.Interface.Settings
{
    /// <summary>
    /// Data access for grid settings, user-defined field labels and saved grid views.
    /// </summary>
    public interface ISettingsDataAccess
    {
        /// <summary>The columns the grid offers, as a new copy the caller may change.</summary>
        GridSettings GetGridSettings(string gridName);

        /// <summary>The user-defined field labels of the signed-in user's company.</summary>
        IList<UserDefinedFieldsInfo> GetUserDefindedFieldsForGridSettings();

        GridView GetGridView(int gridViewID);

        /// <summary>The signed-in user's default view of the grid, else the shared default, else null.</summary>
        GridView GetDefaultGridView(string gridName);
    }
}
