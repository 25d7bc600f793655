/*
 * An exception type with no members of its own, marking something not found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Pulse.Client
{
    public class NotFoundPulseException : Exception
    {
    }
}
