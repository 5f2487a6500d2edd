/*
 * Prepares grid column settings and saved grid views for the current user. Column labels are
 * replaced with the labels of user-defined fields, and columns the user's office type or company
 * country should not see are removed. GetGridView(int) then trims a saved view down to the columns
 * that survive in those settings, matching by unique ID for user-defined fields and by name
 * otherwise. Both steps read the EncoreIdentity of the current thread's principal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Encore.DAL.Interface.Settings;
using Encore.Exception;
using Encore.DataContainers.Settings;
using Encore.DataContainers.Security;
using Encore.DI;
using Encore.DataContainers.UserFields;

namespace Encore.BL
{
    public class GridManager
    {
        private ISettingsDataAccess _isda;

        /// <summary>
        /// Each instance resolves its own settings data access object, and no instance is cached.
        /// </summary>
        public GridManager()
        {
            _isda = (ISettingsDataAccess)DIContext.GetObject("SettingsDataAccess");
        }

        public GridSettings GetGridSettings(string gridName)
        {
            GridSettings gridSettings = _isda.GetGridSettings(gridName);
            IList<UserDefinedFieldsInfo> userDefinedFields = _isda.GetUserDefindedFieldsForGridSettings();
            EncoreIdentity identity = Thread.CurrentPrincipal.Identity as EncoreIdentity;
            foreach (var item in userDefinedFields)
            {
                // Fields whose name contains "OfficeUDF" are relabelled only for LocalCare
                // offices. For other offices, their columns keep the stored name.
                if (item.Field.Contains("OfficeUDF")
                    && identity.OfficeType != Encore.DataContainers.OfficeTypes.LocalCare)
                {
                    continue;
                }
                // The match on Field is case-insensitive, and only the first match is relabelled.
                // That match also gets the field's UniqueID, which GetGridView later uses for
                // matching.
                GridColumnSettings columnSetting = gridSettings.ColumnSettings.FirstOrDefault(setting => String.Compare(setting.Field, item.Field, true) == 0);
                if (columnSetting != null)
                {
                    columnSetting.Name = item.Label;
                    columnSetting.UniqueID = item.UniqueID;
                }
            }
            
            //Remove SleepMapper columns for non-US/Canada Companies
            List<GridColumnSettings> removedColumns = new List<GridColumnSettings>();
            foreach (GridColumnSettings item in gridSettings.ColumnSettings)
            {
                try
                {
                    // A column whose name still contains "UserDefinedField" after relabelling is
                    // removed.
                    if (item.Name.Contains("UserDefinedField"))
                    {
                        removedColumns.Add(item);
                    }
                    else if (item.Name.Contains("SleepMapperLinked"))
                    {
                        if (identity.CompanyCountry != DataContainers.Country.US 
                            && identity.CompanyCountry != DataContainers.Country.Canada)
                        {
                            removedColumns.Add(item);
                        }
                    }
                    else if (item.Name.Contains("CMSCompliance") || item.Name.Contains("CMSComplianceDate"))
                    {
                        if (identity.CompanyCountry != DataContainers.Country.US)
                        {
                            removedColumns.Add(item);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // A failure for one column is logged and that column is kept, and the loop
                    // goes on with the rest.
                    Encore.Logger.Log.LogError(String.Format("An error encountered while removing [{0}] column from available column list.", item.Name), ex, this.GetType());
                }
            }
            // Removal happens after the loop because changing ColumnSettings while enumerating it
            // would break the enumeration.
            foreach (GridColumnSettings item in removedColumns)
            {
                gridSettings.ColumnSettings.Remove(item);
            }

            return gridSettings;
        }

        public GridView GetGridView(int gridViewID)
        {            
            GridView gridView = _isda.GetGridView(gridViewID);
            if (gridView != null)
            {
                // Settings are looked up by the view's settings name and go through the same
                // relabelling and removal, so view columns hidden from this user are dropped too.
                GridSettings gridSettings = this.GetGridSettings(gridView.Settings.Name);
                List<GridViewColumn> columnsToBeRemoved = new List<GridViewColumn>();

                foreach (GridViewColumn column in gridView.Columns)
                {
                    bool columnExists = false;
                    foreach (GridColumnSettings columnSetting in gridSettings.ColumnSettings)
                    {
                        // A setting without a UniqueID matches a view column by case-insensitive
                        // name, so "sleepmapperlinked" matches "SleepMapperLinked". A setting with
                        // a UniqueID matches by ID, and the view column then takes the setting's
                        // current label.
                        if (columnSetting.UniqueID == Guid.Empty && String.Compare(columnSetting.Name, column.ColumnName, true) == 0)
                        {
                            columnExists = true;
                            break;
                        }
                        if (columnSetting.UniqueID != Guid.Empty && columnSetting.UniqueID == column.UniqueID)
                        {
                            column.ColumnName = columnSetting.Name;
                            columnExists = true;
                            break;
                        }
                    }

                    if (!columnExists)
                    {
                        columnsToBeRemoved.Add(column);
                    }
                }

                foreach (GridViewColumn column in columnsToBeRemoved)
                    gridView.Columns.Remove(column);
            }

            return gridView;
        }

        /// <summary>
        /// Returns the default view straight from the data layer, without the column matching done
        /// by the int overload.
        /// </summary>
        public GridView GetGridView(string gridName)
        {
            return _isda.GetDefaultGridView(gridName);
        }
    }
}
