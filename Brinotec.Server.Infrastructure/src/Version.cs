/*
 * Holds a major, minor and patch number, each settable after construction.
 */
namespace Brinotec.Infrastructure
{
	public class Version
	{
		public Version(int major, int minor, int patch)
		{
			Major = major;
			Minor = minor;
			Patch = patch;
		}

		public int Major { get; set; }
		public int Minor { get; set; }
		public int Patch { get; set; }
	}
}
