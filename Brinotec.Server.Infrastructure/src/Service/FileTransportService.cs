/*
 * Writes the content to a new text file named from the local time, in an x12 folder resolved
 * relative to the process's current directory.
 */
using System;
using System.IO;

namespace Brinotec.Infrastructure.Service
{
    public class FileTransportService : ITransportService
    {
        public void Transport(string content)
        {
            // Calls within the same second produce the same name, and WriteAllText overwrites the
            // earlier file.
            var fileName = DateTime.Now.ToString("yyyy-MM-dd_hh-mm-ss-tt") + ".txt";

            File.WriteAllText(@"..\..\..\..\x12\" + fileName, content);
        }
    }
}
