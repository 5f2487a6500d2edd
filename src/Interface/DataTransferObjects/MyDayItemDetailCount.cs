namespace Encore.BL.Interface.DataTransferObjects
{
    /// <summary>
    /// The number of MyDay items of one type for a patient.
    /// </summary>
    public class MyDayItemDetailCount
    {
        public MyDayNavItemType ItemType { get; set; }

        public int Count { get; set; }
    }
}
