using System.Collections.Generic;

namespace Encore.BL.Interface.DataTransferObjects
{
    /// <summary>
    /// One node of the MyDay navigation tree: its item type as ID and name, its parent and
    /// children, and the number of items it holds for the user.
    /// </summary>
    public class MyDayNavDataItem
    {
        public MyDayNavDataItem()
        {
            this.Children = new List<MyDayNavDataItem>();
        }

        /// <summary>The numeric value of the node's MyDayNavItemType.</summary>
        public int ID { get; set; }

        /// <summary>The name of the node's MyDayNavItemType.</summary>
        public string Value { get; set; }

        /// <summary>The ID of the parent node; 0 for a top-level node.</summary>
        public int ParentID { get; set; }

        public MyDayNavDataItem Parent { get; set; }

        public IList<MyDayNavDataItem> Children { get; set; }

        /// <summary>The number of MyDay items of this node for the user.</summary>
        public int Count { get; set; }
    }
}
