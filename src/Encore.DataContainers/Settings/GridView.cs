using System.Collections.Generic;

namespace Encore.DataContainers.Settings
{
    /// <summary>
    /// A saved view of a grid: the grid's settings and the columns the view shows, in order.
    /// </summary>
    public class GridView
    {
        public GridView()
        {
            this.Columns = new List<GridViewColumn>();
        }

        public int GridViewId { get; set; }

        public string Name { get; set; }

        /// <summary>The user who saved the view; 0 for a view every user shares.</summary>
        public int UserId { get; set; }

        public bool IsDefault { get; set; }

        public GridSettings Settings { get; set; }

        public List<GridViewColumn> Columns { get; set; }
    }
}
