/*
 * Base state shared by message readers and writers: the conversion buffer plus the server's text
 * encoding, Unicode flag and double-format flag. ResetServerInfo can change the server settings
 * after construction, and the one-argument constructor defaults to ASCII with both flags false.
 */
namespace InterSystems.Data.CacheClient.ObjBind.IO
{
	using System.Text;
	using System.Globalization;

	internal class MsgIOCmn
	{
    protected Vector convBuf;

		/// <summary>
		/// Shared by all instances and set up once in the static constructor, with "." as the
		/// currency decimal separator.
		/// </summary>
		internal static NumberFormatInfo SrvNumFormatInfo;
		// default server's transformations
		static MsgIOCmn()
		{
			SrvNumFormatInfo = new NumberFormatInfo();
			SrvNumFormatInfo.CurrencyDecimalSeparator = ".";
		}

    /// <summary>
    /// Private, so every instance must be built with a conversion buffer.
    /// </summary>
    private MsgIOCmn()
    {}

    protected Encoding SrvEncoding;
    public bool SrvIsUnicode;
    public bool SrvCLEDouble;

    public MsgIOCmn(Vector convBuf, Encoding encoding, bool isUnicode, bool CLEDouble)
    {
      this.convBuf = convBuf;
      SrvEncoding = encoding;
      SrvIsUnicode = isUnicode;
      SrvCLEDouble = CLEDouble;
    }

    public void ResetServerInfo(Encoding encoding, bool isUnicode, bool CLEDouble)
    {
      SrvEncoding = encoding;
      SrvIsUnicode = isUnicode;
      SrvCLEDouble = CLEDouble;
    }

    // For server wihtout encoding support
    public MsgIOCmn(Vector convBuf) : this(convBuf, Encoding.ASCII, false, false)
    {
    }

		/// <summary>
		/// Compares byte by byte. Two nulls are equal, a null never matches an array, including a
		/// zero-length one, and arrays of different lengths never match.
		/// </summary>
		internal static bool Equal(byte[] buf1, byte[] buf2)
		{
			// Null arrays are treated as empty strings
			if (buf1 == null && buf2 == null)
				return true;
			if (buf1 == null || buf2 == null)
				return false;

			if (buf1.Length != buf2.Length)
				return false;

			for (int i = 0; i < buf1.Length; i++)
			{
				if (buf1[i] != buf2[i])
					return false;
			}
			return true;
		}

	}
}
