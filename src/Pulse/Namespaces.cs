// Namespaces that some files import without using anything from them.
namespace Pulse.Backend.Entities { }
namespace Pulse.Feeds { }
namespace Pulse.IO { }
namespace Pulse.Services { }
namespace Pulse.Utilities { }
namespace Pulse.Web.UI.Entities { }
namespace Pulse.Web.UI.Security { }
namespace Pulse.Web.UI.Utilities { }
namespace WL.ExceptionHandling { }
namespace SignalR.Hosting.AspNet { }
namespace Microsoft.IdentityModel.Protocols.WSTrust { }
namespace Microsoft.IdentityModel.Tokens.SAML11 { }
