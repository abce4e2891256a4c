/*
 * Exposes one static license key for this library and forwards each key that is set to the
 * Controls and Data.Controls licensers, so one assignment covers all three.
 */
using System.Diagnostics.CodeAnalysis;
using Xceed.Silverlight.Utils;

namespace Xceed.Silverlight.ListBox
{
	public static class Licenser
	{
		static readonly LicenserHelper<object> m_Helper = new LicenserHelper<object>( LicenseInfo.AllowedVersions, null );

		internal static LicenserHelper<object> Helper
		{
			get
			{
				return m_Helper;
			}
		}

		public static string LicenseKey
		{
			get
			{
				return Helper.InternalLicenseKey;
			}
			set
			{
				Helper.InternalLicenseKey = value;

				Controls.Licenser.LicenseKey = value;
				Data.Controls.Licenser.LicenseKey = value;
			}
		}
	}
}
