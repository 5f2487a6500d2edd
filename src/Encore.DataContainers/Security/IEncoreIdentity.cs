using System.Security.Principal;

namespace Encore.DataContainers.Security
{
    /// <summary>
    /// The identity of a signed-in user of the product.
    /// </summary>
    public interface IEncoreIdentity : IIdentity
    {
    }
}
