/*
 * Pairs a grid's name with the columns it offers.
 */
using System.Collections.Generic;

namespace Encore.DataContainers.Settings
{
    /// <summary>
    /// The columns a grid offers.
    /// </summary>
    public class GridSettings
    {
        public GridSettings()
        {
            // Starts empty, so columns can be added without a null check.
            this.ColumnSettings = new List<GridColumnSettings>();
        }

        public string Name { get; set; }

        public List<GridColumnSettings> ColumnSettings { get; set; }
    }
}
