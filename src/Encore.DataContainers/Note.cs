using System;
using Encore.DataContainers.People;

namespace Encore.DataContainers
{
    /// <summary>
    /// A note written about a patient. Author carries the author's user id when stored.
    /// </summary>
    public class Note
    {
        public int NoteID { get; set; }

        public Guid NoteGUID { get; set; }

        public int PatientID { get; set; }

        public NoteType Type { get; set; }

        public Person Author { get; set; }

        public string Text { get; set; }

        public DateTime CreatedDate { get; set; }
    }
}
