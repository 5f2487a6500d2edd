namespace Encore.DataContainers
{
    /// <summary>
    /// Carries an object together with the access level the current user has on it.
    /// </summary>
    public class AccessLevelCarrier<T>
    {
        public AccessLevelCarrier(T carried, AccessLevelTypes accessLevel)
        {
            this.Carried = carried;
            this.AccessLevel = accessLevel;
        }

        /// <summary>The object carried.</summary>
        public T Carried { get; set; }

        /// <summary>The access level of the user on the carried object.</summary>
        public AccessLevelTypes AccessLevel { get; set; }
    }
}
