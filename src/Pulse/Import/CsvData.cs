using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Pulse.Import
{
    public class CsvData
    {
        public static CsvData ReadFrom(Stream stream) { throw new NotImplementedException(); }
    }

    public class ImportException : Exception
    {
    }
}
