using System;

namespace Encore.DataContainers.Settings
{
    /// <summary>
    /// A column a grid offers: its display name, the data field it shows, and for a user-defined
    /// field the field's unique ID.
    /// </summary>
    public class GridColumnSettings
    {
        public string Name { get; set; }

        public string Field { get; set; }

        public Guid UniqueID { get; set; }
    }
}
