// Stand-in for the outside library Zentevik.Obtedex.TherapyDataContainers (the therapy-data
// library), which no package registry serves: its enum of interaction types, whose names the
// reports print; the underlying values are those of Encore.DataContainers.InteractionTypes.
namespace Zentevik.Obtedex.TherapyDataContainers
{
    /// <summary>
    /// The kinds of patient interaction, by the therapy-data library's names.
    /// </summary>
    public enum InteractionTypes
    {
        Undefined = 0,
        PhoneIn = 2,
        VIC = 3,
        VIC90 = 4,
        PatientActive = 5,
        PatientInactive = 6
    }
}
