using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nordetra;
using Nordetra.Security;
using Nordetra.Identity.Synchronization;
using Pulse.Data;
using Pulse.Import;

namespace Pulse.Backend
{
    public class LogService
    {
        public object FindLogEntries(int pageLength, int? page, string phrase, int? eventType) { throw new NotImplementedException(); }
    }
}
