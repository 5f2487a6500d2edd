using System;
using Encore.BL.Validation.Interface;
using Encore.DataContainers;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation
{
    /// <summary>
    /// Checks what adding a note and reading it back cannot do without: the patient, the author,
    /// a text, and that a note of type CLINICIAN is a ClinicianNote (GetNotes casts it).
    /// </summary>
    public class NoteValidator : INoteValidator
    {
        public ValidationResults Validate(Note note)
        {
            ValidationResults results = new ValidationResults();
            if (note == null)
            {
                results.AddResult(new ValidationResult("The note is missing.", null, "NoteVR_NoteRequired", null, null));
                return results;
            }
            if (note.PatientID <= 0)
            {
                Add(results, note, "NoteVR_PatientRequired", "The note's patient is required.");
            }
            if (note.Author == null)
            {
                Add(results, note, "NoteVR_AuthorRequired", "The note's author is required.");
            }
            if (String.IsNullOrWhiteSpace(note.Text))
            {
                Add(results, note, "NoteVR_TextRequired", "The note's text is required.");
            }
            if (note.Type == NoteType.CLINICIAN && !(note is ClinicianNote))
            {
                Add(results, note, "NoteVR_ClinicianNoteTypeInvalid", "A clinician note must be a ClinicianNote.");
            }
            return results;
        }

        private static void Add(ValidationResults results, Note note, string key, string message)
        {
            results.AddResult(new ValidationResult(message, note, key, null, null));
        }
    }
}
