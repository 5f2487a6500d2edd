namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// A contact with a patient (a call, a visit...): its type.
    /// </summary>
    public class ContactData : InteractionData
    {
        public int ContactTypeID { get; set; }
    }
}
