// Namespaces that the business layer imports and that hold none of the types it uses.
namespace Encore.BL.Infrastructure.EncoreFeatures { }
namespace Encore.BL.Interface.Services { }
namespace Encore.DataContainers.RDAS { }
namespace Encore.DataContainers.Serialization { }
namespace Encore.DataContainers.System { }
namespace Encore.Exception.Sql { }
namespace Encore.Features.Util { }
namespace Encore.Utilities.Interface { }
