// Stands in for the SQL Server data tier (Encore.DAL.SQLServer): grid settings, user-defined
// field labels and saved grid views, on the in-memory database.
using System;
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface.Settings;
using Encore.DataContainers.Security;
using Encore.DataContainers.Settings;
using Encore.DataContainers.UserFields;

namespace Encore.DAL.SQLServer
{
    /// <summary>
    /// Grid settings and views on the GridSettings, GridViews and UserDefinedFields tables; the
    /// signed-in user and company come from the thread principal.
    /// </summary>
    public class SettingsDataAccess : ISettingsDataAccess
    {
        private static Database Db
        {
            get { return Database.Current; }
        }

        private static GridSettings Copy(GridSettings settings)
        {
            if (settings == null)
            {
                return null;
            }
            GridSettings copy = new GridSettings { Name = settings.Name };
            copy.ColumnSettings.AddRange(settings.ColumnSettings.Select(c => new GridColumnSettings { Name = c.Name, Field = c.Field, UniqueID = c.UniqueID }));
            return copy;
        }

        private static GridView Copy(GridView view)
        {
            if (view == null)
            {
                return null;
            }
            GridView copy = new GridView { GridViewId = view.GridViewId, Name = view.Name, UserId = view.UserId, IsDefault = view.IsDefault, Settings = Copy(view.Settings) };
            copy.Columns.AddRange(view.Columns.Select(c => new GridViewColumn { ColumnName = c.ColumnName, UniqueID = c.UniqueID }));
            return copy;
        }

        public GridSettings GetGridSettings(string gridName)
        {
            return Copy(Db.GridSettings.FirstOrDefault(g => string.Equals(g.Name, gridName, StringComparison.OrdinalIgnoreCase)));
        }

        public IList<UserDefinedFieldsInfo> GetUserDefindedFieldsForGridSettings()
        {
            int companyId = Database.CurrentIdentity == null ? 0 : Database.CurrentIdentity.CompanyId;
            return Db.UserDefinedFields
                .Where(f => f.CompanyId == companyId && !string.IsNullOrEmpty(f.Label))
                .Select(f => new UserDefinedFieldsInfo { Field = f.Field, Label = f.Label, UniqueID = f.UniqueID })
                .ToList();
        }

        public GridView GetGridView(int gridViewID)
        {
            return Copy(Db.GridViews.FirstOrDefault(v => v.GridViewId == gridViewID));
        }

        public GridView GetDefaultGridView(string gridName)
        {
            int userId = Database.CurrentIdentity == null ? 0 : Database.CurrentIdentity.UserId;
            List<GridView> defaults = Db.GridViews
                .Where(v => v.IsDefault && v.Settings != null && string.Equals(v.Settings.Name, gridName, StringComparison.OrdinalIgnoreCase))
                .ToList();
            return Copy(defaults.FirstOrDefault(v => v.UserId == userId && userId != 0) ?? defaults.FirstOrDefault(v => v.UserId == 0));
        }
    }
}
