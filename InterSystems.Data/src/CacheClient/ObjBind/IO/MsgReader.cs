/*
 * Abstract decoder for message elements read from Input. Subclasses implement the typed GetNext
 * methods, and this class builds the nullable, not-null and little-endian helpers on top of them.
 * Every low-level read throws UnexpectedEOFException when the stream ends early, so callers never
 * receive a partial value. Conversion work goes through the inherited convBuf.
 */
namespace InterSystems.Data.CacheClient.ObjBind.IO
{
	using System;
	using System.IO;
	using System.Text;

	using InterSystems.Data.CacheTypes;

	internal abstract class MsgReader : MsgIOCmn
	{
    private Stream input;

    /// <summary>
    /// Each typed GetNext consumes one element; isNull reports a null element separately from the
    /// value.
    /// </summary>
    public abstract void GetNext(out long val, out bool isNull);
    public abstract void GetNext(out double val, out bool isNull);
    public abstract void GetNext(out decimal val, out bool isNull);
    public abstract void GetNext(out byte[] val);  
    public abstract void GetNext(out string val);
    public abstract void SkipNext();
    public abstract void GetNext(byte[] buf, out int size);
    public abstract void GetNext(Vector buf, out int size);
    public abstract void GetNextRawData(out byte[] res);

    public Stream Input
    {
      get { return input; }
      set { input = value; }
    }
  
    public MsgReader(Stream input, Vector convBuf,
                     Encoding encoding, bool isUnicode, bool CLEDouble) 
                     : base(convBuf, encoding, isUnicode, CLEDouble)
    {
      this.input = input;
    }

    internal Vector ConvBuf
    {
      get { return convBuf; }
    }

		/// <summary>
		/// Stream.ReadByte returns -1 at end of stream, and that becomes an UnexpectedEOFException
		/// instead of a value.
		/// </summary>
		protected int ReadByte()
		{
			int b = Input.ReadByte();
			if (b == -1)
				throw new UnexpectedEOFException();
			return b;
		}

    /// <summary>
    /// Asks convBuf to load size bytes from Input; any shortfall is treated as end of stream.
    /// </summary>
    protected void Read(int size) 
    {
      int read = convBuf.Read(Input, size);
      if (read < size) 
        throw new UnexpectedEOFException();
    }

    /// <summary>
    /// Loops because Stream.Read may return fewer bytes than requested; a zero or negative return
    /// means the stream ended.
    /// </summary>
    protected void Read(byte[] buf, int offset, int size)
    {
      if (buf.Length < size)
        throw new MsgIOException("the buffer is too small");
      int read = 0;
      while (read < size)
      {
        int n = Input.Read(buf, offset + read, size - read);
        if (n <= 0)
          throw new UnexpectedEOFException();
        read += n;
      }
    }

    protected void Read(byte[] buf, int size)
    {
      Read(buf, 0, size);      
    }

    public void GetNext(out long? val)
    {
      bool isNull;
      long res;
      GetNext(out res, out isNull);
      val = isNull ? (long?)null : res;
    }

    public void GetNext(out double? val)
    {
      bool isNull;
      double res;
      GetNext(out res, out isNull);
      val = isNull ? (double?)null : res;
    }

    public void GetNext(out decimal? val)
    {
      bool isNull;
      decimal res;
      GetNext(out res, out isNull);
      val = isNull ? (decimal?)null : res;
    }

    /// <summary>
    /// Maps to true only when the element equals 1. Example: a value of 2 gives false here, while
    /// GetNextNotNull(out bool) treats any nonzero value as true.
    /// </summary>
    public void GetNext(out bool? val)
    {
      bool isNull;
      long res;
      GetNext(out res, out isNull);
      val = isNull ? (bool?)null : res == 1;
    }

    /// <summary>
    /// Decoding is handed to the target type, which reads from this reader.
    /// </summary>
    public void GetNext(out CacheStatus val, CacheConnection conn)
    {
      val = CacheStatus.GetNext(conn, this);
    }

    public void GetNext(out CacheTime val)
    {
      val = CacheTime.GetNext(this);
    }

    public void GetNext(out CacheDate val, ClientTypeId typeId)
    {
      val = CacheDate.GetNext(this, typeId);
    }

    public void GetNext(out DateTime? val)
    {
      CacheDateTime res = new CacheDateTime();
      res.GetNext(this);
      val = res.IsNull ? (DateTime?) null : res.Value;
    }

    // my_sysList
    public void GetNext(out CacheSysList val, CacheConnection conn)
    {
      // Builds the list from this reader using the connection's server encoding settings; a null
      // element yields null rather than an empty list.
      CacheSysList _val = new CacheSysList(conn.ServerEncoding, conn.ServerUnicode, conn.ServerCLEDouble, this);
      val = _val.IsNull ? null : _val;
    }

    public void GetNextNotNull(out long res)
    {
      bool isNull;
      GetNext(out res, out isNull);
      if (isNull)
        throw new MsgIOException("unexpected null element");
    }

		// May have problems if large int's are being used, but that 
		//  shouldn't happen really
    public void GetNextNotNull(out int res)
    {
      bool isNull;
      long res2;
      GetNext(out res2, out isNull);
      if (isNull)
        throw new MsgIOException("unexpected null element");
      // Rejects values outside the int range. Example: 3000000000 casts to -1294967296, which
      // differs from the original, so the call throws.
      if ((int)res2 != res2)
        throw new MsgIOException("long to int conversion failed");
      res = (int)res2;
    }

    public void GetNextNotNull(out bool res)
    {
      bool isNull;
      long res2;
      GetNext(out res2, out isNull);
      if (isNull)
        throw new MsgIOException("unexpected null element");
      res = (res2 == 0) ? false : true;
    }

    public void GetNextNotNull(out double res)
    {
      bool isNull;
      GetNext(out res, out isNull);
      if (isNull)
        throw new MsgIOException("unexpected null element");
    }

    public void GetNextNotNull(out decimal res)
    {
      bool isNull;
      GetNext(out res, out isNull);
      if (isNull)
        throw new MsgIOException("unexpected null element");
    }

    public void GetNextNotNull(out byte[] res)
    {
      GetNext(out res);
      if (res == null)
        throw new MsgIOException("unexpected null element");
    }

    public void GetNextNotNull(out string res)
    {
      GetNext(out res);
      if (res == null)
        throw new MsgIOException("unexpected null element");
    }

    /// <summary>
    /// Assembles four bytes, least significant first. Bytes 0x01, 0x00, 0x00, 0x00 give 1, and
    /// 0x00, 0x00, 0x00, 0x80 give int.MinValue.
    /// </summary>
    public void GetLE32(out int val)
    {
      val = ReadByte();
      val |= ReadByte() << 8;
      val |= ReadByte() << 16;
      val |= ReadByte() << 24;
    }

    /// <summary>
    /// Same little-endian order, read from an array; offset + 3 must lie inside bytes.
    /// </summary>
    public static void GetLE32(byte[] bytes, int offset, out int val)
    {
      val = bytes[offset];
      val |= bytes[offset + 1] << 8;
      val |= bytes[offset + 2] << 16;
      val |= bytes[offset + 3] << 24;
    }

    /// <summary>
    /// Two bytes, low byte first: 0x34, 0x12 gives 0x1234, so the result is never negative.
    /// </summary>
    public static void GetLE16(byte[] bytes, int offset, out int val)
    {
      val = bytes[offset];
      val |= bytes[offset + 1] << 8;
    }
  }
}
