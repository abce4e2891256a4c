#region

using System.Collections.Generic;
using Xceed.Silverlight.Utils;
using Xceed.Utils.Licensing;

#endregion

namespace Xceed.Silverlight.Controls
{
	/// <summary>
	/// This class contains the methods you can use to license any of the Xceed ... for Silverlight objects. 
	/// </summary>
	public static class Licenser
	{
		#region Private Fields

		/// <summary>
		/// Shared helper that holds the key. It is built once in the static constructor and never
		/// replaced.
		/// </summary>
		private static readonly LicenserHelper<object> m_Helper;

		#endregion Private Fields 

		#region Constructors

		static Licenser()
		{
			// Each entry pairs a product with the version numbers "1.4" and "1.3". The list is
			// fixed for the life of the process.
			m_Helper = new LicenserHelper<object>( new List<XceedLicense.ProductVersion>()
                                                   {
													   new XceedLicense.ProductVersion( LicenseProduct.XceedListBoxSilverlight, new XceedLicense.VersionNumber( "1.4" ), new XceedLicense.VersionNumber( "1.3" ) ),
                                                       new XceedLicense.ProductVersion( LicenseProduct.XceedDataGridSilverlight, new XceedLicense.VersionNumber( "1.4" ), new XceedLicense.VersionNumber( "1.3" ) )
                                                   },
											null );
		}

		#endregion Constructors

		#region Properties

		internal static LicenserHelper<object> Helper
		{
			get
			{
				return m_Helper;
			}
		}

		/// <summary>
		/// Gets or sets the license key for your Xceed ... for Silverlight products.
		/// </summary>
		public static string LicenseKey
		{
			get
			{ 
				return Helper.InternalLicenseKey; 
			}

			// Stored on the shared helper, so one key set here covers every product registered
			// above.
			set
			{
				Helper.InternalLicenseKey = value;
			}
		}

		#endregion

	}
}
