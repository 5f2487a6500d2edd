using System;

namespace Encore.DataContainers.Settings
{
    /// <summary>
    /// A column of a saved grid view; user-defined columns carry their field's unique ID.
    /// </summary>
    public class GridViewColumn
    {
        public string ColumnName { get; set; }

        public Guid UniqueID { get; set; }
    }
}
