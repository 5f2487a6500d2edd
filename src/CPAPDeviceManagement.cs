using System.Threading;
using Encore.BL.Interface.DataTransferObjects;
using Encore.DataContainers;
using Encore.DataContainers.Security;

namespace Encore.BL
{
    /// <summary>
    /// Decisions about the CPAP devices that depend on the signed-in user; one shared instance.
    /// </summary>
    public class CPAPDeviceManagement
    {
        private static readonly CPAPDeviceManagement instance = new CPAPDeviceManagement();

        private CPAPDeviceManagement()
        {
        }

        /// <summary>The shared instance.</summary>
        public static CPAPDeviceManagement Get()
        {
            return instance;
        }

        /// <summary>
        /// The MyDay node type under which the signed-in user's office sees its devices: the sleep
        /// lab view for sleep lab offices, the office view otherwise (as the MyDay tree tells them apart).
        /// </summary>
        public MyDayNavItemType GetMyDayOfficeNavItemType()
        {
            EncoreIdentity identity = (EncoreIdentity)Thread.CurrentPrincipal.Identity;
            if (identity.OfficeType == OfficeTypes.SleepLab)
            {
                return MyDayNavItemType.DEVICES_SLEEPLAB;
            }
            return MyDayNavItemType.DEVICES_OFFICE;
        }
    }
}
