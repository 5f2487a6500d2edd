// Stand-in for the outside library Zentevik.Obtedex.TherapyDataContainers, which no package registry serves.
namespace Zentevik.Obtedex.TherapyDataContainers
{
    public enum InteractionTypes
    {

    }
}
