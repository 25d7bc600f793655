using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Pulse.Web.UI.SignalR
{
    public class PulseConnection : global::SignalR.PersistentConnection
    {
    }
}
