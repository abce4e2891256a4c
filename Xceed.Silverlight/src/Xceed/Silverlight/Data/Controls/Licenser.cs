/*
 * Builds one LicenserHelper in the static constructor from a one-entry product version list, then
 * exposes it. FilterControl reads Helper to choose its visual licensing state. Setting LicenseKey
 * stores the key here and also forwards it to the Controls Licenser.
 */
using System.Collections.Generic;
using Xceed.Silverlight.Utils;
using System.Windows.Controls;
using Xceed.Silverlight.Compatibility;
using Xceed.Utils.Licensing;

namespace Xceed.Silverlight.Data.Controls
{
  public static class Licenser
  {
    static Licenser()
    {
			var list = new List<XceedLicense.ProductVersion>();
			// The product version is built from BaseVersion.
			list.Add( new XceedLicense.ProductVersion( LicenseProduct.XceedListBoxSilverlight, new XceedLicense.VersionNumber( _XceedVersionInfo.BaseVersion ), new XceedLicense.VersionNumber( "1.0" ) ) );
      
      m_Helper = new LicenserHelper<object>( list, null );


    }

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
        return m_Helper.InternalLicenseKey;
      }
      set
      {
        m_Helper.InternalLicenseKey = value;
        Xceed.Silverlight.Controls.Licenser.LicenseKey = value;
      }
    }

    #region private fields
    private static readonly LicenserHelper<object> m_Helper;
    #endregion
  }
}
