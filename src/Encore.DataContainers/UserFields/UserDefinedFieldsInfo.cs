using System;

namespace Encore.DataContainers.UserFields
{
    /// <summary>
    /// A user-defined field a company has labelled: the grid field it fills and its label.
    /// </summary>
    public class UserDefinedFieldsInfo
    {
        public string Field { get; set; }

        public string Label { get; set; }

        public Guid UniqueID { get; set; }
    }
}
