using System;

namespace Encore.DataContainers
{
    /// <summary>
    /// One therapy data download of a patient from one therapy unit (machine).
    /// </summary>
    public class TherapyData : ICloneable
    {
        /// <summary>The machine (therapy unit) the data came from.</summary>
        public string UnitModel { get; set; }

        /// <summary>The device model description of the unit.</summary>
        public string UnitModeDescription { get; set; }

        /// <summary>Time of the last therapy session held in the download.</summary>
        public DateTime LastSessionTime { get; set; }

        /// <summary>Set when the downloaded data is suspect.</summary>
        public bool Suspect { get; set; }

        /// <summary>
        /// A deep copy: every member is a value or an immutable string, so a field-by-field copy
        /// shares nothing that a change to the copy could reach.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
