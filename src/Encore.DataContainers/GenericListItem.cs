namespace Encore.DataContainers
{
    /// <summary>
    /// An item of a drop-down list: the id of what it stands for and the text shown.
    /// </summary>
    public class GenericListItem
    {
        public GenericListItem()
        {
        }

        public GenericListItem(int dataID, string dataValue)
        {
            this.DataID = dataID;
            this.DataValue = dataValue;
        }

        public int DataID { get; set; }

        public string DataValue { get; set; }
    }
}
