/*
 * Holds an application's name, version and file as settable strings.
 */
namespace Brinotec.Common.Reports
{
    public class AppInfo
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public string File { get; set; }
    }
}
