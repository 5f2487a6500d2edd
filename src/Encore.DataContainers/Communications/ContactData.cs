namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A contact with a patient (a call, a visit...): its type, reason and comment.
    /// </summary>
    public class ContactData : InteractionData
    {
        public int ContactTypeID { get; set; }

        public int ContactReasonID { get; set; }

        public string Comment { get; set; }
    }
}
