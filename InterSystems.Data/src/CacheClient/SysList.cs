namespace InterSystems.Data.CacheClient
{
	using System;
	using System.IO;

	using InterSystems.Data.CacheTypes;
	
	/// <summary>
	/// This class holds an ordered list of items that can be passed between clients and
	/// servers. The list is stored as a byte array and the item type and length is coded in the first
	/// bytes of each item.
	/// </summary>
	internal class SysList
	{
		/// <summary>Returned by ItemType when the next element is undefined and is to be defaulted.
		/// </summary>
		public const byte ITEM_UNDEF = 255;

		/// <summary>Zero type byte; also starts the long length prefixes of large items.
		/// </summary>
		public const byte ITEM_PLACEHOLDER = 0;

		/// <summary>A string in the server's character set, raw bytes or a nested list.
		/// </summary>
		public const byte ITEM_ASCII = 1;

		/// <summary>A Unicode (UTF-16LE) character string.
		/// </summary>
		public const byte ITEM_UNICODE = 2;

		/// <summary>An extended Unicode character string.
		/// </summary>
		public const byte ITEM_XUNICODE = 3;

		/// <summary>A non-negative little endian binary integer.
		/// </summary>
		public const byte ITEM_POSINT = 4;

		/// <summary>A negative little endian binary integer.
		/// </summary>
		public const byte ITEM_NEGINT = 5;

		/// <summary>A scaled positive binary integer; the first byte holds the scale.
		/// </summary>
		public const byte ITEM_POSNUM = 6;

		/// <summary>A scaled negative binary integer; the first byte holds the scale.
		/// </summary>
		public const byte ITEM_NEGNUM = 7;

		/// <summary>An 8 byte little endian double precision number.
		/// </summary>
		public const byte ITEM_DOUBLE = 8;

		private const int STREAM_BUF_SIZE = 32768;

		// Start off by making chunks 256 bytes long, then when full it will be
		// Double the requested size not a constant amount. The idea here is that
		// Since each piece of an embedded SQL statement is in a sysList we want to
		// get as little 'wasted space' as possible as we make hundreds of thousands
		// of these objects.
		private const int CHUNKSIZE = 256;

		// Used to double the size of the internal buffer each time it is reallocated.
		private int BUCKET_SIZE = 1024;

		/// <summary>
		/// Not read anywhere in this class.
		/// </summary>
		private static readonly int[] needarr = new int[]{0, 32, 64, 128, 128, 256, 256, 256, 256, 512, 512, 512, 512, 512, 512, 512, 512};
		private static System.Globalization.Calendar m_defaultCalendar = new System.Globalization.GregorianCalendar();
		private static System.Text.Encoding unicodeEncoding = System.Text.Encoding.Unicode;

		private ConnectionInformation cnInfo;

		//Contains list items
		private byte[] m_aData;

		// number bytes in data array
		private int m_iLength;

		// the index of the last retreived item
		private int m_iLastIndex;

		// the offset of the last retrived item. Actually points to the next item to retrieve.
		private int m_iLastOffset;

		// holds the length of the last retrieved data
		private int m_len;

		// holds the current byte position in m_aData
		private int m_pos;

		// Index in array of read position saved by saveCurrentRowPosition and
		// reset by resetRow - used only read by the Statement object during some
		// forward only operations
		private int currentRowIndex;

		// Offset in array of read position saved by saveCurrentRowPosition and
		// reset by resetRow - used only read by the Statement object during some
		// forward only operations
		private int currentRowOffset;

		private int maxFieldSize;

		/// <summary>Returns true if current list item is a placeholder and sets 'isnull' to true</summary>
		protected internal bool isNull;

		/// <summary>
		/// Returns the type byte of the next item without moving the read position. A lone
		/// ITEM_ASCII byte in prefix position is reported as ITEM_UNDEF. Throws NoMoreDataException
		/// at the end of the list.
		/// </summary>
		protected internal virtual int ItemType
		{
			get
			{
				int off = m_iLastOffset;
				if (off == m_iLength)
				{
					throw new NoMoreDataException();
				}
				if (m_aData[off] == ITEM_ASCII)
				{
					// THis is the ITEM_UNDEFINED
					return ITEM_UNDEF;
				}
				else if (m_aData[off] == ITEM_PLACEHOLDER)
				{
					// A zero first byte means a long prefix, so the type byte is further in than
					// with the 1 byte form.
					off += ((m_aData[off + 1] == ITEM_PLACEHOLDER) && (m_aData[off + 2] == ITEM_PLACEHOLDER)) ? 7 : 3;
				}
				else
				{
					off++;
				}

				if (off >= m_iLength)
				{
					throw new CacheException(new CacheError("Incorrect list format: " + (off + 1) + " > " + m_iLength, "S1000"));
				}

				return (int)(m_aData[off] & (byte)(0xff));
			}

		}

		protected internal virtual SysList ListEx
		{
			get
			{
				SysList sl;
				lock (this)
				{
					if (m_iLastOffset == m_iLength)
					{
						throw new NoMoreDataException();
					}
					sl = getList();
				}
				return sl;
			}

		}

		protected internal virtual string StringEx
		{
			get
			{
				string str;
				lock (this)
				{
					if (m_iLastOffset == m_iLength)
					{
						throw new NoMoreDataException();
					}
					str = getString();
				}
				return str;
			}

		}

		protected internal virtual int CurrentOffset
		{
			get
			{
				int o;
				lock (this)
				{
					o = m_iLastOffset;
				}
				return o;
			}

		}

		protected internal virtual bool End
		{
			get
			{
				bool ret;
				lock (this)
				{
					ret = (m_iLength == m_iLastOffset)?true:false;
				}
				return ret;
			}

		}

		protected internal virtual SysList Wire
		{
			get
			{
				SysList sl;
				lock (this)
				{
					sl = new SysList(m_aData, m_iLength, cnInfo);
				}
				return sl;
			}

		}

		protected internal virtual SysList SubWire
		{
			get
			{
				SysList sl;
				lock (this)
				{
					// The new list gets its own copy of the unread tail, starting at the current
					// read position.
					sl = new SysList(m_aData, m_iLength - m_iLastOffset, m_iLastOffset, cnInfo);
				}
				return sl;
			}

		}

		protected internal virtual int MessageCount
		{
			set
			{
				// Sets the number of messages to appear in this message.
				lock (this)
				{
					// Bytes 4 to 7 of the header hold the message count, little endian.
					write4ByteInt(m_aData, 4, value);
				}
			}

		}

		protected internal virtual byte[] RawBytes
		{
			set
			{
				// Updates list's internal m_aData with the contents of 'b'.
				lock (this)
				{
					// Raw bytes are copied in right after the 14 byte header, overwriting whatever
					// items are already there.
					if ((value.Length + 14) > m_aData.Length)
					{
						ensureBuffer(value.Length + 14);
					}
					Array.Copy(value, 0, m_aData, 14, value.Length);
					m_iLastOffset += value.Length;
					m_iLength += value.Length;
				}
			}

		}

		// There's no way around this. It's needed in many places so not a 'bad thing'.
		protected internal virtual int Length
		{
			get
			{
				return m_iLength;
			}

		}

		protected internal virtual byte[] Data
		{
			get
			{
				// Returns a copy trimmed to the used length, so callers never see spare capacity
				// or later changes.
				byte[] b = new byte[m_iLength];
				Array.Copy(m_aData, 0, b, 0, m_iLength);
				return b;
			}

		}

		protected internal virtual int MaxFieldSize
		{
			get
			{
				return maxFieldSize;
			}

			set
			{
				maxFieldSize = value;
			}

		}

        /// <summary>
        /// Returns the next single item as a list of its own and moves past it.
        /// </summary>
        protected internal virtual SysList WrappedItem
        {
            get
            {
                SysList sl;
                lock (this)
                {
                    sl = getSubList(1);
                }
                return sl;
            }
        }

		// Creates a default list with internally allocated list of size CHUNKSIZE. Useful for
		// list that will have elements inserted (typically parameter lists)
		internal SysList()
		{
			// Items can be added straight away; a header is only present after reserveHeader or
			// writeHeader.
			m_aData = new byte[CHUNKSIZE];
			m_iLength = 0;
			m_iLastIndex = 0;
			m_iLastOffset = 0;
		}

		// Constructor that sets the connection info SPR: S0680500
		//
		internal SysList(ConnectionInformation connInfo)
		{
			m_aData = new byte[CHUNKSIZE];
			m_iLength = 0;
			m_iLastIndex = 0;
			m_iLastOffset = 0;
			cnInfo = connInfo;
		}

		// Creates a list from a byte array, with the assumption that object will begin
		// parsing the list from new.
		internal SysList(byte[] list, int length, ConnectionInformation connInfo)
		{
			cnInfo = connInfo;
			setList(list, length, 0);
		}

		internal SysList(byte[] list, int length, int offset, ConnectionInformation connInfo)
		{
			cnInfo = connInfo;
			setList(list, length, offset);
		}

		// Creates a list from a SysList. Can make a copy of sysList or pass
		// reference. With the copy option the new list reads a copy of sl's
		// byte array, otherwise it shares sl's byte array and read position.
		protected internal SysList(bool copy, SysList sl)
		{
			if (copy)
			{
				// The copy path takes a trimmed copy of sl's bytes, so later writes to either list
				// do not affect the other.
				setList(sl.Data);
			}
			else
			{
				// Shares the array. Writes through either list can change bytes the other reads,
				// and any later growth leaves the two lists on different arrays.
				m_aData = sl.m_aData;
				m_iLength = sl.m_iLength;
				m_iLastIndex = sl.m_iLastIndex;
				m_iLastOffset = sl.m_iLastOffset;
			}
			cnInfo = sl.cnInfo;
		}

		// This is the reccommended list constructor for using a byte array as a list

		internal SysList(bool copy, byte[] list, ConnectionInformation connInfo)
		{
			cnInfo = connInfo;
			if (copy)
			{
				setList(list, list.Length, 0);
			}
			else
			{
				// With copy false the caller's array becomes the storage itself and is not copied.
				setList(list);
			}
		}

		// Does all of the work of deciphering the list. Gets the subsequent length in a list for
		// the next list item. Also called before every 'get' to go to the approriate offset in the
		// byte array.
		private bool eltLength()
		{
			bool ret;
			lock (this)
			{
				// Cleared on every read so that wasNull reflects only the item just read.
				isNull = false;
				m_pos = m_iLastOffset;
				if (m_aData[m_pos] == ITEM_PLACEHOLDER)
				{
					// 3 byte length format
					if (((m_aData[m_pos + 1]) == (byte)0) && ((m_aData[m_pos + 2]) == (byte)0))
					{
						if ((m_pos + 7) > m_iLength)
						{
							throw new CacheException(new CacheError("Incorrect list format: " + (m_pos + 7) + " > " + m_iLength, "S1000"));
						}
						// The stored length covers the type byte and the data, so one is
						// subtracted. A stored 300 gives m_len 299.
						m_len = ((m_aData[m_pos + 3] & 0xff) | ((m_aData[m_pos + 4] & 0xff) << 8) | ((m_aData[m_pos + 5] & 0xff) << 16)) - 1;
						m_pos += 7;
					}
						// 2 byte length format
					else
					{
						if ((m_pos + 3) > m_iLength)
						{
							throw new CacheException(new CacheError("Incorrect list format: " + (m_pos + 3) + " > " + m_iLength, "S1000"));
						}
						m_len = ((m_aData[m_pos + 1] & 0xff) | ((m_aData[m_pos + 2] & 0xff) << 8)) - 1;
						m_pos += 3;
					}
				}
					// undefined item
				else if (m_aData[m_pos] == ITEM_ASCII)
				{
					// An undefined item is one byte with no type byte or data. m_pos is left on
					// that byte, so callers must not use m_len or m_pos here.
					m_iLastOffset++;
					m_iLastIndex++;
					m_len = 0;
					isNull = true;
					return true;
				}
                    // 1 byte length format
				else
				{
					if (m_pos >= m_iLength)
					{
						throw new CacheException(new CacheError("Incorrect list format: " + m_pos + " >= " + m_iLength, "S1000"));
					}
					// A prefix byte of 4 gives m_len 2: four bytes less the prefix and the type
					// byte.
					m_len = (m_aData[m_pos++] & 0xff) - 2;
				}

				// The type byte and all the data bytes must lie inside the used length, so the
				// last data byte must be before m_iLength.
				if ((m_pos + m_len) >= m_iLength)
				{
					throw new CacheException(new CacheError("Incorrect list format: " + (m_pos + m_len + 1) + " > " + m_iLength, "S1000"));
				}
				m_iLastOffset = m_pos + m_len + 1;
				m_iLastIndex++;
				// Prefix 2 followed by type ITEM_ASCII and no data is how setNull encodes a null.
				if (((m_len == 0) && (m_aData[m_pos] == ITEM_ASCII)))
				{
					isNull = true;
				}
				ret = isNull;
			}
			return ret;
		}

		// Making sysLists accept arbitrarily large byte[] arrays as their internal storage.
        // Careful how you use this method as it assumes that you will fill the necessary
        // values into each byte.
		private void ensureBuffer(int needed)
		{
			byte[] tmp;
			lock (this)
			{
				// Rounds up to a multiple of BUCKET_SIZE. With a bucket of 1024, a need of 1500
				// gives 2048, and the next growth then rounds to 2048 bytes.
				needed = (needed + BUCKET_SIZE - 1) & ~(BUCKET_SIZE - 1);
				// Double bucket size in fear of inserting large buffers (these will cause many memory allocations)
				BUCKET_SIZE *= 2;
				tmp = new byte[needed];
				Array.Copy(m_aData, 0, tmp, 0, m_iLength);
				m_aData = tmp;
			}
		}

		// Makes room for a new item at 'off' and writes its length prefix.
		//
		// Argument 'off' is the position of the item.
		// Argument 'len' is the length of data being stuffed.

		// called when data length is 0 - 254
		// called when data length is 255 - 65535
		// called when data length > 65535
		private int makeItem(int off, int len)
		{
			int i;
			lock (this)
			{
				// Small items use a 1 byte prefix that counts itself: a len of 3 is stored as 4.
				if (len < 0xff)
				{
					// The 1 byte form adds one byte for the prefix itself.
					len++;
					if ((m_iLength + len) > m_aData.Length)
					{
						ensureBuffer(m_iLength + len);
					}
					// Moves the tail only when inserting in the middle; appending at the end needs
					// no move.
					if (m_iLength != off)
					{
						Array.Copy(m_aData, off, m_aData, off + len, m_iLength - off);
					}
					m_iLength += len;
					m_aData[off] = (byte)len;
					m_iLastIndex++;
					m_iLastOffset += len;
					i = off + 1;
				}
				else if (len <= 0xffff)
				{
					if ((m_iLength + len + 3) > m_aData.Length)
					{
						ensureBuffer(m_iLength + len + 3);
					}
					if (m_iLength != off)
					{
						Array.Copy(m_aData, off, m_aData, off + len + 3, m_iLength - off);
					}
					m_iLength += len + 3;
					// 2 byte form: a zero byte and then len little endian. len is at least 255
					// here, so the two length bytes are never both zero and cannot be mistaken for
					// the 7 byte form.
					m_aData[off] = ITEM_PLACEHOLDER;
					m_aData[off + 1] = (byte)len;
					m_aData[off + 2] = (byte)(len >> 8);
					m_iLastIndex++;
					m_iLastOffset += len + 3;
					i = off + 3;
				}
				else
				{
					if ((m_iLength + len + 7) > m_aData.Length)
					{
						ensureBuffer(m_iLength + len + 7);
					}
					if (m_iLength != off)
					{
						Array.Copy(m_aData, off, m_aData, off + len + 7, m_iLength - off);
					}
					m_iLength += len + 7;
					// 7 byte form: three zero bytes, len in 3 bytes, then a zero pad byte. Lengths
					// of 2^24 bytes or more do not fit.
					m_aData[off] = ITEM_PLACEHOLDER;
					m_aData[off + 1] = ITEM_PLACEHOLDER;
					m_aData[off + 2] = ITEM_PLACEHOLDER;
					m_aData[off + 3] = (byte)len;
					m_aData[off + 4] = (byte)(len >> 8);
					m_aData[off + 5] = (byte)(len >> 16);
					m_aData[off + 6] = ITEM_PLACEHOLDER;
					m_iLastIndex++;
					m_iLastOffset += len + 7;
					i = off + 7;
				}
			}
			return i;
		}

		// Converts a byte array into a string using the encoding scheme of the server. Used
		// for fields that are strings, i.e. all ITEM_ASCII
		private string grabAscii()
		{
			// Decodes m_len bytes starting at m_pos. The callers move m_pos past the type byte
			// first.
			return cnInfo.serverLocale.GetString(m_aData, m_pos, m_len);
		}

		// Useful for non-zero terminated strings. Useful to get a trucated value
		private string grabAscii(int offset, int len)
		{
			return cnInfo.serverLocale.GetString(m_aData, offset, len);
		}

		// More useful for non-zero terminated strings. Useful to get a trucated value. Used in callin.
		private int grabAscii(int offset, char[] chars, int charIndex, int len)
		{
			// A null buffer only counts the characters, so callers can size a buffer before
			// decoding.
			if (chars == null)
			{
			return cnInfo.serverLocale.GetCharCount(m_aData, offset, len);
			}
			
			return cnInfo.serverLocale.GetChars(m_aData, offset, len, chars, charIndex);
		}

		// Converts a byte array into Unicode characters. Used for ITEM_UNICODE fields.
		private string grabUnicode()
		{
			return unicodeEncoding.GetString(m_aData, m_pos, m_len);
		}

		// Useful for byte arrays and non-zero terminated strings
		private string grabUnicode(int offset, int len)
		{
			return unicodeEncoding.GetString(m_aData, offset, len);
		}

		// Less useful for byte arrays and non-zero terminated strings. Used in callin.
		private int grabUnicode(int offset, char[] chars, int charIndex, int len)
		{
			if (chars == null)
			{
				return unicodeEncoding.GetCharCount(m_aData,offset,len);
			}
			
			return unicodeEncoding.GetChars(m_aData, offset, len, chars, charIndex);
		}

		// 'Marshaling' functions for storing strings and byte arrays as internal byte arrays
		// for inclusion into a SysList. These functions are not for external use.
		// Fills a ASCII string into a list
		private void stuffAscii(string s)
		{
			int off = m_iLastOffset;

			byte[] b;
            try
            {
                b = cnInfo.serverLocale.GetBytes(s);
            }
            catch (System.IO.IOException)
            {
                b = System.Text.Encoding.GetEncoding("ASCI").GetBytes(s);
            }
			int sLen = b.Length;
			// The extra byte is for the type byte.
			off = makeItem(off, sLen + 1);
			m_aData[off] = ITEM_ASCII;
			Array.Copy(b, 0, m_aData, off + 1, sLen);
		}

		// Puts one list's m_aData into another list
		private void stuffList(SysList lst)
		{
			int off = m_iLastOffset;
			int len = lst.m_iLength;

			// The sublist's bytes, including any header, are embedded as the data of an ITEM_ASCII
			// item. getList reads them back as a list.
			off = makeItem(off, len + 1);
			m_aData[off] = ITEM_ASCII;
			Array.Copy(lst.m_aData, 0, m_aData, off + 1, len);
		}

		// Fills a byte[] array into a list
		protected internal virtual SysList set_Renamed(byte[] b)
		{
            // Appends the bytes as an ITEM_ASCII item; an empty array gives the same two bytes as
            // a null.
            lock (this)
            {
                int off = m_iLastOffset;
                int len = b.Length;

                off = makeItem(off, len + 1);
                m_aData[off] = ITEM_ASCII;
                Array.Copy(b, 0, m_aData, off + 1, len);

                return this;
            }
		}

		// Fills a Unicode character string into a list
		private void stuffUnicode(string s)
		{
			int off = m_iLastOffset;
			int len = s.Length;
			// Two bytes per UTF-16 code unit plus the type byte. "hi" needs 5, which becomes a
			// prefix of 6.
			off = makeItem(off, len * 2 + 1);
			m_aData[off++] = ITEM_UNICODE;
			for (int i = 0; i < len;) // no separate increment - it's done in body!
			{
				char ch = s[i];
				m_aData[off] = (byte)ch;
				m_aData[off + 1] = (byte)(ch >> 8);
				i++;
				off += 2;
			}
		}

		// Fills a substring of a Unicode character string into a list
		private void stuffUnicode(string s, int l)
		{
			int off = m_iLastOffset;
			if (l > s.Length)
			{
				l = s.Length;
			}
			off = makeItem(off, l * 2 + 1);
			m_aData[off++] = ITEM_UNICODE;
			for (int i = 0; i < l;) // no separate increment - it's done in body!
			{
				char ch = s[i];
				m_aData[off] = (byte)ch;
				m_aData[off + 1] = (byte)(ch >> 8);
				i++;
				off += 2;
			}
		}

		// Fills the first 'l' characters of an ASCII string into a list
		private void stuffAscii(string s, int l)
		{
			int off = m_iLastOffset;
			byte[] b;
            try
            {
                b = cnInfo.serverLocale.GetBytes(s);
            }
            catch (System.IO.IOException)
            {
                b = System.Text.Encoding.GetEncoding("ASCI").GetBytes(s);
            }
			// The limit counts encoded bytes, not characters.
			if (l > b.Length)
			{
				l = b.Length;
			}
			off = makeItem(off, l + 1);
			m_aData[off] = ITEM_ASCII;
			Array.Copy(b, 0, m_aData, off + 1, l);
		}

		// 'Marshaling' functions for put native type into a byte arrays
		// in a SysList. These store values in the smallest size possible.
		// Fills an int into a list; fill the smallest size int possible
		private void stuffNegInt(int value_Renamed)
		{

			int off = m_iLastOffset;

			// -70000 needs three bytes, 0x90, 0xEE, 0xFE; below -16777216 all four bytes are
			// written.
			if (value_Renamed < -65536)
			{
				if (value_Renamed < -16777216)
				{
					off = makeItem(off, 5);
					m_aData[off + 4] = (byte)(value_Renamed >> 24);
				}
				else
				{
					off = makeItem(off, 4);
				}
				m_aData[off + 3] = (byte)(value_Renamed >> 16);
				m_aData[off + 2] = (byte)(value_Renamed >> 8);
				m_aData[off + 1] = (byte)value_Renamed;
			}
			else if (value_Renamed < -256)
			{
				off = makeItem(off, 3);
				m_aData[off + 2] = (byte)(value_Renamed >> 8);
				m_aData[off + 1] = (byte)value_Renamed;
			}
			else if (value_Renamed != -1)
			{
				off = makeItem(off, 2);
				m_aData[off + 1] = (byte)value_Renamed;
			}
			else
			{
				// -1 is the type byte alone; grabNegLong turns a zero length into -1.
				off = makeItem(off, 1);
			}
			m_aData[off] = ITEM_NEGINT;
		}

		// called with a known length
		private void stuffPosInt(int value_Renamed)
		{

			int off = m_iLastOffset;

			if (value_Renamed > 65535)
			{
				if (value_Renamed > 16777215)
				{
					off = makeItem(off, 5);
					m_aData[off + 4] = (byte)(value_Renamed >> 24);
				}
				else
				{
					off = makeItem(off, 4);
				}
				m_aData[off + 3] = (byte)(value_Renamed >> 16);
				m_aData[off + 2] = (byte)(value_Renamed >> 8);
				m_aData[off + 1] = (byte)value_Renamed;
			}
			else if (value_Renamed > 255)
			{
				off = makeItem(off, 3);
				m_aData[off + 2] = (byte)(value_Renamed >> 8);
				m_aData[off + 1] = (byte)value_Renamed;
			}
			else if (value_Renamed != 0)
			{
				off = makeItem(off, 2);
				m_aData[off + 1] = (byte)value_Renamed;
			}
			else
			{
				off = makeItem(off, 1);
			}
			m_aData[off] = ITEM_POSINT;
		}

		// Fills a long into a list; fill the smallest size long possible
		// 0.8.00 SPR jo2081 add mod 256 for over 32bit long returned.
		private void stuffPosLong(long value_Renamed)
		{
			int off = m_iLastOffset;
			// compute length
			int len = (value_Renamed > 4294967295L ? value_Renamed > 281474976710655L ? value_Renamed > 72057594037927935L ? 8 : 7 : value_Renamed > 1099511627775L ? 6 : 5 : value_Renamed > 65535L ? value_Renamed > 16777215L ? 4 : 3 : value_Renamed > 255L ? 2 : value_Renamed > 0L ? 1 : 0);
			off = makeItem(off, len + 1);
			// Each case falls through to the lower bytes, so exactly len bytes are written from
			// the highest one down.
			switch (len)
			{
            case 8:
                m_aData[off + 8] = (byte)(value_Renamed >> 56);
                goto case 7;
			case 7:
				m_aData[off + 7] = (byte)(value_Renamed >> 48);
				goto case 6;
			case 6:
				m_aData[off + 6] = (byte)(value_Renamed >> 40);
				goto case 5;
			case 5:
				m_aData[off + 5] = (byte)(value_Renamed >> 32);
				goto case 4;
			case 4:
				m_aData[off + 4] = (byte)(value_Renamed >> 24);
				goto case 3;
			case 3:
				m_aData[off + 3] = (byte)(value_Renamed >> 16);
				goto case 2;
			case 2:
				m_aData[off + 2] = (byte)(value_Renamed >> 8);
				goto case 1;
			case 1:
				m_aData[off + 1] = (byte)value_Renamed;
				break;

			default:
				// 0 already taken care of in makeItem
				break;

			}
			m_aData[off] = ITEM_POSINT;
		}

		// Fills a long into a list; fill the smallest size long possible
		// 0.8.00 SPR jo2081 mod 256 for over 32bit long returned;
		private void stuffNegLong(long value_Renamed)
		{
			int off = m_iLastOffset;
			// compute length
			int len = (value_Renamed < -4294967296L ? value_Renamed < -281474976710656L ? value_Renamed < -72057594037927936L ? 8 : 7 : value_Renamed < -1099511627776L ? 6 : 5 : value_Renamed < -65536L ? value_Renamed < -1048576L ? 4 : 3 : value_Renamed < -256L ? 2 : value_Renamed < -1L ? 1 : 0);
			off = makeItem(off, len + 1);
			switch (len)
			{
            case 8:
                m_aData[off + 8] = (byte)(value_Renamed >> 56);
                goto case 7;
			case 7:
				m_aData[off + 7] = (byte)(value_Renamed >> 48);
				goto case 6;
			case 6:
				m_aData[off + 6] = (byte)(value_Renamed >> 40);
				goto case 5;
			case 5:
				m_aData[off + 5] = (byte)(value_Renamed >> 32);
				goto case 4;
			case 4:
				m_aData[off + 4] = (byte)(value_Renamed >> 24);
				goto case 3;
			case 3:
				m_aData[off + 3] = (byte)(value_Renamed >> 16);
				goto case 2;
			case 2:
				m_aData[off + 2] = (byte)(value_Renamed >> 8);
				goto case 1;
			case 1:
				m_aData[off + 1] = (byte)value_Renamed;
				break;

			default:
				// 0 already taken care of in makeItem
				break;

			}
			m_aData[off] = ITEM_NEGINT;
		}

		// Fills a double precision number into a list.
		private void stuffDouble(double dbl)
		{
			int off = m_iLastOffset;

			// Grab the m_aData out of the double and store it in b
			byte[] b = BitConverter.GetBytes(dbl);
			// The wire order is little endian; grabDouble reverses the bytes again on read.
			if (!BitConverter.IsLittleEndian)
			{
				// on Big Endian platforms such as Power PC and SPARC we need to explicitly
				// convert from Little Endien - since all data coming in is in Little Endian
				// order.
				Array.Reverse(b, 0, 8);
			}
			off = makeItem(off, 9);
			Array.Copy(b, 0, m_aData, off + 1, 8);
			m_aData[off] = ITEM_DOUBLE;
		}

		// Fills decimal numbers; a zero value is stored as null
		protected internal virtual SysList set_Renamed(decimal value_Renamed)
		{
			lock (this)
			{
				if (value_Renamed == 0)
				{
					setNull();
					return this;
				}
				else
				{
					return this;
				}
			}
		}

		/// <summary>
		/// From protocol 11 onward the text is sent as a count of pieces followed by the pieces.
		/// Older servers get one plain string.
		/// </summary>
		protected internal virtual void setSQLText(string text)
		{
            char[] space;
			int len;
            lock (this)
            {
                if (cnInfo.protocolVersion <= 10)
                {
                    set_Renamed(text);
                    return;
                }
                len = text.Length;
                if (len == 0)
                {
                    // An empty text is sent as one piece holding a single NUL character, the same
                    // way empty strings are sent everywhere in this class.
                    space = new char[1];
                    text = new string(space);
                    stuffPosInt(1);
                    stuffAscii(text);
                }
                else
                {
					int nextLine = 0;
					int i = 1;
					int endLine = 0;
					int numLines;
					// Piece size in characters. Unicode pieces take two bytes per character, so
					// both settings give pieces of at most 31904 bytes when each character encodes
					// to one byte on a non-Unicode server.
					int stringSlice = (cnInfo.isUnicodeServer)? 15952 : 31904;
					
                    // Rounds up: 40000 characters on a non-Unicode server give 2 pieces, of 31904
                    // and 8096 characters.
                    numLines = ((len % stringSlice) != 0)? len / stringSlice + 1 : len / stringSlice;                    
		        
					stuffPosInt(numLines);
                    if (cnInfo.isUnicodeServer)
                    {
						for (i = 1;i <= numLines;i++)
						{
							endLine = nextLine + stringSlice;
							endLine = (endLine > len)? len : endLine;
							
							stuffUnicode(text.Substring(nextLine,(endLine) - nextLine));
							nextLine = endLine;
						}
                    }else{
						for (i = 1;i <= numLines;i++)
						{
							endLine = nextLine + stringSlice;
							endLine = (endLine > len)? len : endLine;
						
							stuffAscii(text.Substring(nextLine,(endLine) - nextLine));
							nextLine = endLine;
						}
                    }
                }
            }
		}

		protected internal virtual bool wasNull()
		{
			bool ret;
			lock (this)
			{
				ret = isNull;
			}
			return ret;
		}

		/// <summary>
		/// Copies 'length' bytes from 'offset' and makes the copy the whole list, with reading from
		/// its start.
		/// </summary>
		private void setList(byte[] list, int length, int offset)
		{
			if (m_aData == null)
			{
				// Always allocate in increments of 256 bytes
				m_aData = new byte[(length + CHUNKSIZE - 1) & (~(CHUNKSIZE - 1))];
			}
			else if (length > m_aData.Length)
			{
				ensureBuffer(length);
			}
			Array.Copy(list, offset, m_aData, 0, length);
			m_iLength = length;
			m_iLastIndex = 0;
			m_iLastOffset = 0;
		}

		// Assume structure alignment begins now.
		private void setList(byte[] list)
		{
			lock (this)
			{
				m_aData = list;
				m_iLength = list.Length;
				m_iLastIndex = 0;
				m_iLastOffset = 0;
			}
		}

		/// <summary>
		/// Appends a null as two bytes: prefix 2 and type ITEM_ASCII with no data. Readers report
		/// it through isNull.
		/// </summary>
		protected internal virtual void setNull()
		{
			lock (this)
			{
				if (m_iLength + 2 > m_aData.Length)
				{
					ensureBuffer(m_iLength + 2);
				}
				m_aData[m_iLastOffset] = 2;
				m_aData[m_iLastOffset + 1] = ITEM_ASCII;
				m_iLength += 2;
				m_iLastOffset += 2;
				m_iLastIndex++;
			}
		}

		// This funciton simply calls the appropriate getter based on the requested type name.
		protected internal object getParameter(string type)
		{
			if (type == "System.String")
			{
				return (getString());
			}
			else if (type == "System.Int32")
			{
				int i = getInt();
				// isNull is set by the read just done, so the null test must come after the
				// getter.
				if (isNull)
				{
					return null;
				}
				else
				{
					return i;
				}

			}
			else if (type == "System.Int64")
			{
				long l = getLong();
				if (isNull)
				{
					return null;
				}
				else
				{
					return l;
				}

			}
			else if (type == "System.Int16")
			{
				int i = getShort();
				if (isNull)
				{
					return null;
				}
				else
				{
					return (System.Int16)i;
				}

			}
			else if (type == "System.Double")
			{
				double d = getDouble();
				if (isNull)
				{
					return null;
				}
				else
				{
					return (System.Double)d;
				}

			}
			else if (type == "System.Single")
			{
				float f = getFloat();
				if (isNull)
				{
					return null;
				}
				else
				{
					return (System.Single)f;
				}

			}
			else if (type == "System.Boolean")
			{
				bool b = getBoolean();
				if (isNull)
				{
					return null;
				}
				else
				{
					return b;
				}

			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Appends one value, choosing the item type from the value's runtime type. Throws S1003
		/// for types not listed.
		/// </summary>
		protected internal virtual void setParameter(object value_Renamed)
		{
			lock (this)
			{
				if ((object) value_Renamed == null || value_Renamed.Equals(System.DBNull.Value))
				{
					setNull();
					return ;
				}

	            if (value_Renamed is string)
	            {
	                // An empty string is sent as a single NUL character so that the server can
	                // tell it from a null.
	                if (((string)value_Renamed).Length == 0)
	                {
	                    char[] space = new char[1];
	                    stuffAscii(new string(space));
	                }
	                else if (cnInfo.isUnicodeServer)
	                {
	                    stuffUnicode((string)value_Renamed);
	                }else{
	                    stuffAscii((string)value_Renamed);
	                }
	            }
	            else if (value_Renamed is int)
	            {
	                if (((int)value_Renamed) < 0)
	                {
	                    stuffNegInt((int)value_Renamed);
	                }
	                else
	                {
	                    stuffPosInt((int)value_Renamed);
	                }
	            }
	            else if (value_Renamed is double)
	            {
					// Servers on protocol 39 or later take binary doubles; earlier ones get
					// invariant culture text.
					if (cnInfo.protocolVersion > 38) {
						stuffDouble((double) value_Renamed);
					} else {
						stuffAscii(System.Convert.ToString(((double) value_Renamed), System.Globalization.NumberFormatInfo.InvariantInfo));
					}
	            }
	            else if (value_Renamed is System.Single)
	            {
	                stuffAscii(System.Convert.ToString(((System.Single)value_Renamed), System.Globalization.NumberFormatInfo.InvariantInfo));
	            }
	            else if (value_Renamed is decimal)
	            {
	                stuffAscii(System.Convert.ToString((System.Decimal)value_Renamed, System.Globalization.NumberFormatInfo.InvariantInfo));
	            }
	            else if (value_Renamed is System.Boolean)
	            {
	                set_Renamed(((System.Boolean)value_Renamed));
	            }
	            else if (value_Renamed is System.DateTime)
	            {
	                setTimestamp((System.DateTime)value_Renamed);
	            }
	            else if (value_Renamed is System.TimeSpan)
	            {
	                System.TimeSpan t = (System.TimeSpan)value_Renamed;
	                // Only hours, minutes and seconds are sent; days and fractions of a second are
	                // dropped.
	                stuffAscii(t.Hours.ToString("00") + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00"));
	            }
	            else if (value_Renamed is byte[])
	            {
	                set_Renamed((byte[])value_Renamed);
	            }
	            else if (value_Renamed is System.Int64)
	            {
	                if (((long)value_Renamed) < 0L)
	                {
	                    stuffNegLong((long)value_Renamed);
	                }
	                else
	                {
	                    stuffPosLong((long)value_Renamed);
	                }
	            }
	            else if (value_Renamed is System.Byte)
	            {
	                set_Renamed((int)(byte)value_Renamed);
	            }
	            else if (value_Renamed is System.Int16)
	            {
	                if (((short)value_Renamed) < 0)
	                {
	                    stuffNegInt((short)value_Renamed);
	                }
	                else
	                {
	                    stuffPosInt((short)value_Renamed);
	                }
	            }
	            else if (value_Renamed is System.Char)
	            {
	                set_Renamed(value_Renamed.ToString());
	            }
	            else if (value_Renamed is SysList)
	            {
	                set_Renamed((SysList)value_Renamed);
	            }
	            else
	            {
	                throw new CacheException(new CacheError("Type out of range: " + value_Renamed.GetType().FullName, "S1003"));
	            }
			}
		}


		/// <summary>
		/// Appends a parameter value, converting it by its declared DbType first. Null and DBNull
		/// become a null item, and an empty string becomes a single NUL character for any DbType.
		/// </summary>
		protected internal virtual void setParameter(CacheParameter cp)
		{
            char[] space;

			lock (this)
			{
                if ((object)cp.Value == null || cp.Value.Equals(System.DBNull.Value))
                {
                    setNull();
                    return ;
                }

                if ((cp.Value is string) && (((string)cp.Value).Length == 0))
                {
                    space = new char[1];
                    stuffAscii(new string(space));
                    return ;
                }
		
				switch (cp.DbType)
				{
					
				case System.Data.DbType.Date:
					// Our data type is a DateTime class.
					if (cp.Value is string)
					{
						// Our passed in value is a string
						if ((System.String) cp.Value == "")
						{
							setNull();
							break;
						}
						// Parsed with the current culture before being sent as yyyy-MM-dd.
						setDate(DateTime.Parse((System.String) cp.Value));
						break;
					}
					else if (cp.Value is System.DateTime)
					{
						setDate((System.DateTime) cp.Value);
						break;
					}
					// Fall through to details.
					setParameter(cp.Value);
					break;
					
				case System.Data.DbType.DateTime:
					if (cp.Value is string)
					{
						if ((System.String) cp.Value == "")
						{
							setNull();
							break;
						}
						setTimestamp(System.DateTime.Parse((string) cp.Value));
						break;
					}
					else if (cp.Value is DateTime)
					{
						setTimestamp((DateTime) cp.Value);
						break;
					}
					// Fall through to details.
					setParameter(cp.Value);
					break;
					
				case System.Data.DbType.Time: 
					if (cp.Value is string)
					{
						if ((System.String) cp.Value == "")
						{
							setNull();
							break;
						}
						setTime(System.DateTime.Parse((string) cp.Value));
						break;
					}
					else if (cp.Value is DateTime)
					{
						setTime((System.DateTime) cp.Value);
						break;
					}
					// Fall through to details.
					setParameter(cp.Value);
					break;

				case System.Data.DbType.Int32: 
					try
					{
						// A numeric string too large for Int32 is sent as the string instead; any
						// other overflow is thrown again.
						setParameter(System.Convert.ToInt32(cp.Value));
					}
					catch (System.OverflowException e)
					{
						if (cp.Value is string)
						{
							setParameter((String) cp.Value);
						}
						else
						{
							throw e;
						}
					}
					break;
				
				case System.Data.DbType.Byte: 
					setParameter(System.Convert.ToByte(cp.Value));
					break;
				
				case System.Data.DbType.Int16: 
					setParameter(System.Convert.ToInt16(cp.Value));
					break;
				
				case System.Data.DbType.Int64: 
					setParameter(System.Convert.ToInt64(cp.Value));
					break;
				
				case System.Data.DbType.Double: 
					setParameter(System.Convert.ToDouble(cp.Value));
					break;
				
				case System.Data.DbType.Decimal: 
					try
					{
						// Strings that Convert rejects are retried with NumberStyles.Any, which
						// accepts things like currency symbols and thousands separators.
						// Non-strings go through double, which can lose digits.
						setParameter(System.Convert.ToDecimal(cp.Value));
					}
					catch (System.FormatException)
					{
						if (cp.Value is string)
						{
							setParameter(Decimal.Parse((string) cp.Value, (System.Globalization.NumberStyles.Any)));
						}
						else
						{
							setParameter(System.Convert.ToDecimal(System.Convert.ToDouble(cp.Value)));
						}
					}
					break;

                case System.Data.DbType.Boolean:
                    setParameter(System.Convert.ToBoolean(cp.Value));
                    break;

                case System.Data.DbType.String:
                    // A size set by the user limits the string: to characters on a Unicode server
                    // and to encoded bytes otherwise.
                    if (cp._userSpecifiedSize && cp.Value is string)
                    {
                        if (((string)cp.Value).Length == 0)
                        {
                            space = new char[1];
                            stuffAscii(new string(space));
                        }
                        else if (cnInfo.isUnicodeServer)
                        {
                            stuffUnicode((string)cp.Value, cp.size);
                        }
                        else
                        {
                            stuffAscii((string)cp.Value, cp.size);
                        }
                        break;
                    }
                    setParameter(cp.Value);
                    break;

                case System.Data.DbType.Binary:
                    if (cp.Value is byte[])
                    {
                        if (((byte[])cp.Value).Length == 0)
                        {
                            char[] space2 = new char[1];
                            stuffAscii(new string(space2));
                            break;
                        }
                    }
                    else if (cp.Value is string)
                    {
                        if (((string)cp.Value).Length == 0)
                        {
                            char[] space3 = new char[1];
                            stuffAscii(new string(space3));
                            break;
                        }
                    }
                    setParameter(cp.Value);
                    break;

                case System.Data.DbType.Single:
                    if (cp.CacheDbType == CacheDbType.Double)
                    {
                        if (cp.Value is float)
                        {
                            // A float is turned into a double through its string form, so 0.1f is
                            // sent as 0.1 and not as its binary widened value.
                            setParameter(System.Convert.ToDouble(((System.Single)cp.Value).ToString()));
                        }
                        else
                        {
                            setParameter(System.Convert.ToDouble(cp.Value));
                        }
                        break;
                    }
			
                    setParameter(cp.Value);
                    break;
				
                default: 
                    setParameter(cp.Value);
                    break;
				
				}
			}
		}

		// Fills byte[] arrays into a list
		// if the byte[] array is null the item is set to null
		protected internal virtual void setByte(byte[] value_Renamed)
		{
			lock (this)
			{
				if (value_Renamed == null)
				{
					setNull();
				}
				else
				{
					set_Renamed(value_Renamed);
				}
			}
		}

		// Fills a string into a list
		protected internal virtual void setString(string value_Renamed)
		{
			lock (this)
			{
				set_Renamed(value_Renamed);
			}
		}

		// Fills a date into a list
		protected internal virtual void setDate(System.DateTime dt)
		{
			lock (this)
			{
				// DateTime is a value type, so this test never succeeds.
				if (((System.Object) dt) == null)
				{
					setNull();
				}
				stuffAscii(dt.ToString("yyyy-MM-dd"));
			}
		}

		// Fills a time into a list
		protected internal virtual void setTime(System.DateTime dt)
		{
			lock (this)
			{
				if (((System.Object) dt) == null)
				{
					setNull();
				}
				stuffAscii(dt.ToString("HH:mm:ss"));
			}
		}

		// Fills a timestamp into a list
		protected internal virtual void setTimestamp(System.DateTime dt)
		{
			lock (this)
			{
				if (((System.Object) dt) == null)
				{
					setNull();
				}

				// A whole second is sent without fraction digits; otherwise all seven fraction
				// digits are sent.
				if (dt.Millisecond == 0)
				{
					stuffAscii(dt.ToString("yyyy-MM-dd HH:mm:ss"));
				}
				else
				{
					stuffAscii(dt.ToString("yyyy-MM-dd HH:mm:ss.fffffff"));
				}
			}
		}

		// Same as set(decimal) except with a better name for clarity
		protected internal virtual void setBigDecimal(decimal value_Renamed)
		{
			lock (this)
			{
				if (value_Renamed == 0)
				{
					setNull();
				}
				else
				{
					set_Renamed(value_Renamed);
				}
			}
		}

		//------- Extraction methods, decipher ODBC parameter lists ------- //
		// Extract a sublist from a list. Moves the current position in the list
		protected internal virtual SysList getList(int pos)
		{
			SysList ret;
			lock (this)
			{
				setReadPosition(pos);
				ret = getList();
			}
			return ret;
		}

		// Needed to extract lists as well as construct new SysLists
		protected internal virtual SysList getList()
		{
			SysList ret;
			lock (this)
			{
				if (eltLength())
				{
					ret = new SysList(false, new byte[0], cnInfo);
				}
				else
				{
					if (m_aData[m_pos] != ITEM_ASCII)
					{
						throw new CacheException(new CacheError("Incorrect list format: item <> ITEM_ASCII", "S1000"));
					}
					byte[] b;
					b = new byte[m_len];
					// m_pos is still on the type byte, so the data starts one byte later.
					Array.Copy(m_aData, m_pos + 1, b, 0, m_len);
					ret = new SysList(false, b, cnInfo);
				}
			}
			return ret;
		}

		// Extracts ITEM_ASCII from a list into a byte buffer from a set point
		protected internal virtual byte[] getByte(int pos)
		{
			byte[] b;
			lock (this)
			{
				setReadPosition(pos);
				b = getByte();
			}
			return b;
		}

		// Extracts ITEM_ASCII from a list into a byte buffer
		protected internal virtual byte[] getByte()
		{
			byte[] ret;
			lock (this)
			{
				if (eltLength())
				{
					ret = null;
				}
				else if ((m_len == 1) && (m_aData[m_pos + 1] == 0))
				{
					ret = new byte[0];
				}
				else
				{
					byte[] b;
					b = new byte[m_len];
					Array.Copy(m_aData, m_pos + 1, b, 0, m_len);
					ret = b;
				}
			}
			return ret;
		}

		// Extracts ITEM_ASCII, ITEM_DOUBLE, ITEM_POSINT,
		// ITEM_NEGINT, ITEM_POSNUM or ITEM_NEGNUM into a string from a list at a given
		// position
		protected internal virtual string getString(int pos)
		{
			string str;
			lock (this)
			{
				setReadPosition(pos);
				str = getString();
			}
			return str;
		}

		// This next section is code specific for the stored procedure client for ODBC drivers. The main
		// difference between these methods and the
		// above methods are the forced data type conversions. Under these circumstances, it is expected that
		// the data type coming in from the server and the data type expected by the client may differ. In such
		// a case they things can be intelligently converted.
		protected internal virtual byte[] getByte(Descriptor desc, int pos)
		{
			setReadPosition(pos);
			return getByte(desc);
		}

		/// <summary>
		/// Reads the next item as bytes for a driver. Unicode text is re-encoded as UTF-8, and
		/// integer items become one byte through ListUtil.dblbyte. ASCII data may be cut to
		/// maxFieldSize.
		/// </summary>
		protected internal virtual byte[] getByte(Descriptor desc)
		{

			if (eltLength())
			{
				return null;
			}
			else if ((m_len == 1) && (m_aData[m_pos + 1] == 0))
			{
				return new byte[0];
			}

			// There is overhead associated with truncating Unicode strings. The overhead can actually be
			// more expensive than the truncation. So if the driver we're writing to needs a truncated
			// char field check the type and truncate.
			int maxLen = -1;
			if (maxFieldSize > 0)
			{
				// The limit applies only to the listed descriptor type codes.
				if (desc.type == - 3 || desc.type == - 4 || desc.type == 12 || desc.type == - 1)
				{
					maxLen = maxFieldSize;
				}
			}

			// Here are the ODBC equivalents for casting between data sent back in a SysList
			// and desired in raw form (byte[]).
			if (m_aData[m_pos] == ITEM_UNICODE)
			{
				byte[] b;
				b = ListUtil.getUTF8Bytes(m_aData, m_pos + 1, m_len, maxLen);
				return b;
			}
			else if (m_aData[m_pos] == ITEM_POSINT)
			{
				byte[] b = new byte[1];
				b[0] = ListUtil.dblbyte(0, grabPosLong(m_pos, m_len));
				return b;
			}
			else if (m_aData[m_pos] == ITEM_NEGINT)
			{
				byte[] b = new byte[1];
				b[0] = ListUtil.dblbyte(0, grabNegLong(m_pos, m_len));
				return b;
			}
			else if (m_aData[m_pos] != ITEM_ASCII)
			{
				throw new CacheException(new CacheError("Element cannot be read as byte[]", "S1000"));
			}

			// Lastly if we're here just grab the data start - to - length bytes.
			if ((maxLen > 0) && (m_len > maxLen))
			{
				// Changes m_len only; the read position was already set from the full length.
				m_len = maxLen;
			}

			byte[] b2;
			b2 = new byte[m_len];
			Array.Copy(m_aData, m_pos + 1, b2, 0, m_len);
			return b2;
		}

		protected internal virtual string getString(CacheParameter parm, int pos)
		{
			setReadPosition(pos);
			return getString(parm);
		}

		protected internal virtual double getDouble(Descriptor desc, int pos)
		{
			setReadPosition(pos);
			return getDouble(desc);
		}

		/// <summary>
		/// Same as getString(), except that a size set by the user limits the string. For ASCII
		/// items the size counts bytes; for Unicode items it is passed as a byte count to
		/// grabUnicode.
		/// </summary>
		protected internal virtual string getString(CacheParameter parm)
		{

			string ret;
			lock (this)
			{
				if (eltLength())
				{
					// NOTE that null's are different from nulls in the datatype. if( eltLength() ), then the string is null, otherwise it could be
					// the NULL datatype, e.g. "null"

					// default state
					ret = null;
				}
				else
				{
					// The type byte is read and skipped here, so m_pos is on the data inside each
					// case.
					switch (m_aData[m_pos++])
					{
						// ASCII string
					
						case ITEM_ASCII: 
	
							if (m_len == 1 && m_aData[m_pos] == 0)
							{
								ret = System.String.Empty;
							}
							else if (parm._userSpecifiedSize && (parm.Size < m_len))
							{
								ret = grabAscii(m_pos, parm.Size);
							}
							else
							{
								ret = grabAscii();
							}
							break;
					// Unicode string, server or client may be Unicode or not
					case ITEM_UNICODE: 
	
							if ((!parm._userSpecifiedSize) || (parm.Size >= m_len))
							{
								ret = grabUnicode();
							}
							else
							{
								ret = grabUnicode(m_pos, parm.Size);
							}
							break;

						// Integer or long
					case ITEM_POSINT: 

							// Lengths that may not fit a long are decoded through decimal.
							if (m_len >= 8 && (m_len != 8 || m_aData[m_pos + 7] <= 0))
							{
								decimal b = grabBigInteger(m_pos, m_len,false);
								ret = b.ToString();
							}
							else
							{
								ret = ListUtil.lngstr(grabPosLong(m_pos, m_len));
							}
							break;

						// Integer or long
					case ITEM_NEGINT: 

							if (m_len >= 8 && (m_len != 8 || m_aData[m_pos + 7] >= 0))
							{
								ret = grabBigInteger(m_pos, m_len,true).ToString();
							}
							else
							{
								ret = ListUtil.lngstr(grabNegLong(m_pos, m_len));
							}
							break;

						// Integer or long, but in scaled form
					case ITEM_POSNUM: 

							if (m_len < 9 || (m_len == 9 && m_aData[m_pos + 8] > 0))
							{
								// The first data byte is the scale, and the rest is the integer to
								// be scaled.
								ret = ListUtil.dblstr(m_aData[m_pos], grabPosLong(m_pos + 1, m_len - 1));
							}
							else
							{
								ret = ListUtil.scaledDecimaltoString(m_aData[m_pos], grabBigInteger(m_pos + 1, m_len - 1, false));
							}
							break;

						// Integer or long, but in scaled form
					case ITEM_NEGNUM: 

							if (m_len < 9 || (m_len == 9 && m_aData[m_pos + 8] < 0))
							{
								ret = ListUtil.dblstr(m_aData[m_pos], grabNegLong(m_pos + 1, m_len - 1));
							}
							else
							{
								ret = ListUtil.scaledDecimaltoString(m_aData[m_pos], grabBigInteger(m_pos + 1, m_len - 1, true));
							}
							break;

					//DOUBLE
					case ITEM_DOUBLE: 

							ret = grabDouble(m_pos, m_len).ToString();
							break;

						// Anything else - wierd.
					default: 

							throw new CacheException(new CacheError("Incorrect list format, unknown type: " + (int) (m_aData[m_pos-1] & (0xff)), "S1003"));
										
					}
				}
			}
			return ret;
		}

		protected internal virtual double getDouble(Descriptor desc)
		{
			return getDouble();
		}

		protected internal virtual decimal getBigDecimal(Descriptor desc)
		{
			decimal bd;
			lock (this)
			{
				bd = getBigDecimalScale(desc.scale);
			}
			return bd;
		}

		protected internal virtual decimal getBigDecimal(Descriptor desc, int pos)
		{
			decimal bd;
			lock (this)
			{
				setReadPosition(pos);
				bd = getBigDecimalScale(desc.scale);
			}
			return bd;
		}

		// Extracts ITEM_ASCII, ITEM_DOUBLE, ITEM_POSINT,
		// ITEM_NEGINT, ITEM_POSNUM or ITEM_NEGNUM into a string from the
		// current list position
		protected internal virtual string getString()
		{

			string ret;
			lock (this)
			{
				if (eltLength())
				{
					// NOTE that null's are different from nulls in the datatype. if( eltLength() ), then the string is null, otherwise it could be
					// the NULL datatype, e.g. "null"
					ret = null;
					// default state
				}
				else
				{
					switch (m_aData[m_pos++])
					{
						// ASCII string
					
						case ITEM_ASCII: 
	
							if (m_len == 1 && m_aData[m_pos] == 0)
							{
								ret = System.String.Empty;
							}
							else
							{
								ret = grabAscii();
							}
							break;
						// Unicode string, server or client may be unicode or not
					case ITEM_UNICODE: 

							ret = grabUnicode();
							break;

						// Integer or long
					case ITEM_POSINT: 

							if (m_len >= 8 && (m_len != 8 || m_aData[m_pos + 7] <= 0))
							{
								decimal b = grabBigInteger(m_pos, m_len,false);
								ret = (b).ToString();
							}
							else
							{
								ret = ListUtil.lngstr(grabPosLong(m_pos, m_len));
							}
							break;

						// Integer or long
					case ITEM_NEGINT: 

							if (m_len >= 8 && (m_len != 8 || m_aData[m_pos + 7] >= 0))
							{
								ret = (grabBigInteger(m_pos, m_len,true)).ToString();
							}
							else
							{
								ret = ListUtil.lngstr(grabNegLong(m_pos, m_len));
							}
							break;

						// Integer or long, but in scaled form
					case ITEM_POSNUM: 

							if (m_len < 9 || (m_len == 9 && m_aData[m_pos + 8] > 0))
							{
								ret = ListUtil.dblstr(m_aData[m_pos], grabPosLong(m_pos + 1, m_len - 1));
							}
							else
							{
								ret = ListUtil.scaledDecimaltoString(m_aData[m_pos], grabBigInteger(m_pos + 1, m_len - 1, false));
							}
							break;

						// Integer or long, but in scaled form
					case ITEM_NEGNUM: 

							if (m_len < 9 || (m_len == 9 && m_aData[m_pos + 8] < 0))
							{
								ret = ListUtil.dblstr(m_aData[m_pos], grabNegLong(m_pos + 1, m_len - 1));
							}
							else
							{
								ret = ListUtil.scaledDecimaltoString(m_aData[m_pos], grabBigInteger(m_pos + 1, m_len - 1, true));
							}
							break;


						//DOUBLE
					case ITEM_DOUBLE: 

							ret = grabDouble(m_pos, m_len).ToString();
							break;

						// Anything else - wierd.
					default: 

							throw new CacheException(new CacheError("Incorrect list format, unknown type: " + (int) (m_aData[m_pos - 1] & (0xff)), "S1003"));
										
					}
				}
			}
			return ret;
		}

		// Extracts ITEM_ASCII date, time or timestamp from a list at a specific position.
		protected internal virtual System.DateTime getTimestamp(int pos)
		{
			DateTime ret;
			lock (this)
			{
				setReadPosition(pos);
				ret = getTimestamp(m_defaultCalendar);
			}
			return ret;
		}

		protected internal virtual System.DateTime getTimestamp(int pos, System.Globalization.Calendar cal)
		{
			DateTime ret;
			lock (this)
			{
				setReadPosition(pos);
				ret = getTimestamp(cal);
			}
			return ret;
		}

		protected internal virtual System.DateTime getTimestamp()
		{
			DateTime ret;
			lock (this)
			{
				ret = getTimestamp(m_defaultCalendar);
			}
			return ret;
		}

		/// <summary>
		/// Reads a date, a time or a timestamp, depending on the length of the ASCII text. At least
		/// 19 characters are read as a timestamp, at least 10 as a date and at least 8 as a time on
		/// 1 January of year 1. A null item gives CacheDateTime.MinValue.
		/// </summary>
		protected internal virtual System.DateTime getTimestamp(System.Globalization.Calendar cal)
		{
			int[] date;
			int[] time;
			DateTime dt;
			lock (this)
			{
				date = (new int[3]);
				time = (new int[5]);
				if (eltLength())
				{
					dt = ((System.DateTime) CacheDateTime.MinValue);
				}
				else
				{
					switch (m_aData[m_pos++])
					{
						case ITEM_ASCII: 
							
							if (m_len >= 19)
							{
								// standard timestamp
								ListUtil.readTimestampb(m_aData, m_pos, m_len, date, time);
								System.Globalization.Calendar tmpCal = cal;
								// time[4] holds ticks below the millisecond and is added after the
								// DateTime is built.
								dt = new System.DateTime(date[0], date[1], date[2], time[0], time[1], time[2], time[3], tmpCal).AddTicks(time[4]);
							}
							else if (m_len >= 10)
							{
								// just the date portion
								ListUtil.readDateb(m_aData, m_pos, m_len, date);
								System.Globalization.Calendar calendar = cal;
								dt = new System.DateTime(date[0], date[1], date[2], 0, 0, 0, 0, calendar);
							}
							else if (m_len >= 8)
							{
								// just the time portion
								m_pos = ListUtil.readTimeb(m_aData, m_pos, m_len, time);
								System.Globalization.Calendar tmpCal2 = cal;
								dt = new System.DateTime(1, 1, 1, time[0], time[1], time[2], time[3], tmpCal2);
							}
							else
							{
								throw new CacheException(new CacheError("Invalid Timestamp", "22008", 22008));
							}
							break;
						case ITEM_POSINT:
						case ITEM_NEGINT:
						case ITEM_POSNUM:
						case ITEM_NEGNUM:
						case ITEM_DOUBLE:
							throw new CacheException(new CacheError("Incorrect list format, type: " + (int) (m_aData[m_pos-1] & (0xff)), "S1000"));
						case ITEM_UNICODE:
							throw new CacheException(new CacheError("Invalid Timestamp", "22008", 22008));
						default: 
							throw new CacheException(new CacheError("Incorrect list format, unknown type: " + (int) (m_aData[m_pos-1] & (0xff)), "S1000"));											
					}
				}
			}
			return dt;
		}

		protected internal virtual System.DateTime getDate(int pos)
		{
			DateTime ret;
			lock (this)
			{
				setReadPosition(pos);
				ret = getDate(m_defaultCalendar);
			}
			return ret;
		}

		protected internal virtual System.DateTime getDate(int pos, System.Globalization.Calendar cal)
		{
			DateTime ret;
			lock (this)
			{
				setReadPosition(pos);
				ret = getDate(cal);
			}
			return ret;
		}

		protected internal virtual System.DateTime getDate()
		{
			DateTime ret;
			lock (this)
			{
				ret = getDate(m_defaultCalendar);
			}
			return ret;
		}

		protected internal virtual System.DateTime getDate(System.Globalization.Calendar cal)
		{
			int[] date;
			DateTime dt;
			lock (this)
			{
				date = (new int[3]);
				if (eltLength())
				{
					dt = ((System.DateTime) CacheDateTime.MinValue);
				}
				else
				{
					switch (m_aData[m_pos++])
					{
						case ITEM_ASCII: 
							if (m_len >= 10)
							{
								m_pos = ListUtil.readDateb(m_aData, m_pos, m_len, date);
							}
							else
							{
								throw new CacheException(new CacheError("Invalid Date", "22008", 22008));
							}
							System.Globalization.Calendar tmpCal = cal;
							dt = new System.DateTime(date[0], date[1], date[2], 0, 0, 0, 0, tmpCal);
							break;
						
						case ITEM_UNICODE: 
							throw new CacheException(new CacheError("Invalid Date", "22008", 22008));
						
				
						case ITEM_POSINT:
							System.Globalization.Calendar tmpCal2 = cal;
							// An integer item counts days from 31 December 1840, so 1 gives 1
							// January 1841. The calendar is not used on this path.
							dt = (new System.DateTime(1840, 12, 31)) + (new System.TimeSpan(ListUtil.dblint(0, grabPosLong(m_pos, m_len)), 0, 0, 0));
							break;
						default: 
							throw new CacheException(new CacheError("Incorrect list format, unknown type: " + (int) (m_aData[m_pos-1] & (0xff)), "S1000"));											
					}
				}
			}
			return (System.DateTime) dt;
		}

		// Methods for extracting a time
		protected internal virtual System.TimeSpan getTime(int pos)
		{
			TimeSpan ret;
			lock (this)
			{
				setReadPosition(pos);
				ret = getTime(false, m_defaultCalendar);
			}
			return ret;
		}

		protected internal virtual System.TimeSpan getTime(int pos, System.Globalization.Calendar cal)
		{
			TimeSpan ret;
			lock (this)
			{
				setReadPosition(pos);
				ret = getTime(true, cal);
			}
			return ret;
		}

		protected internal virtual System.TimeSpan getTime()
		{
			TimeSpan ret;
			lock (this)
			{
				ret = getTime(false, m_defaultCalendar);
			}
			return ret;
		}

		protected internal virtual System.TimeSpan getTime(System.Globalization.Calendar cal)
		{
			TimeSpan ret;
			lock (this)
			{
				ret = getTime(true, cal);
			}
			return ret;
		}

		/// <summary>
		/// Reads a time of day from ASCII text. A full timestamp is accepted, and its date part is
		/// skipped. A null item gives TimeSpan.MinValue.
		/// </summary>
		protected internal virtual System.TimeSpan getTime(bool useCalendar, System.Globalization.Calendar cal)
		{
			int[] time;
			TimeSpan ret;
			lock (this)
			{
				time = (new int[5]);
				if (eltLength())
				{
					ret = System.TimeSpan.MinValue;
				}
				else
				{
					switch (m_aData[m_pos++])
					{
						case ITEM_ASCII: 
							if (m_len >= 19)
							{
								// A full timestamp must have a space between date and time
								if (m_aData[m_pos + 10] != 32)
								{
									throw new CacheException(new CacheError("Invalid Timestamp", "22008", 22008));
								}
								// skip the date portion
								m_len -= 11;
								m_pos += 11;
							}
							if (m_len >= 8)
							{
								m_pos = ListUtil.readTimeb(m_aData, m_pos, m_len, time);
								ret = new System.TimeSpan(0, time[0], time[1], time[2], time[3]);
							}
							else
							{
								throw new CacheException(new CacheError("Invalid Time", "22008", 22008));
							}
							break;
						case ITEM_POSINT:
						case ITEM_NEGINT:
						case ITEM_POSNUM:
						case ITEM_NEGNUM:
						case ITEM_DOUBLE:
							throw new CacheException(new CacheError("Incorrect list format for Time, type: " + (int) (m_aData[m_pos-1] & (0xff)), "S1000"));
						case ITEM_UNICODE:
							throw new CacheException(new CacheError("Invalid Date", "22008", 22008));
						default: 
							throw new CacheException(new CacheError("Incorrect list format, unknown type: " + (int) (m_aData[m_pos-1] & (0xff)), "S1000"));											
					}
				}
			}
			return ret;
		}

		protected internal virtual bool getBoolean(int pos)
		{
			bool b;
			lock (this)
			{
				setReadPosition(pos);
				b = getBoolean();
			}
			return b;
		}

		// Methods for extracting primitive types
		protected internal virtual bool getBoolean()
		{
			long[] l;
			decimal bd;
			bool ret;
			lock (this)
			{
				if (eltLength())
				{
					ret = false;
				}
				else
				{
					switch (m_aData[m_pos++])
					{
						case ITEM_ASCII: 
							l = new long[1];
							m_pos = ListUtil.parsenumb(m_aData, m_pos, m_len, l);
							ret = ((l[0] != (long) 0)?true:false);
							break;
						case ITEM_POSINT: 
							if (m_len < 8 || (m_len == 8 && m_aData[m_pos + 7] > 0))
							{
								ret = ((grabPosLong(m_pos, m_len) != (long) 0)?true:false);
							}
							else
							{
								bd = grabBigInteger(m_pos,m_len,false);
								ret = (!bd.Equals(Decimal.Parse("0",(System.Globalization.NumberStyles.Any)))?true:false);
							}
							break;
						case ITEM_NEGINT: 
						case ITEM_NEGNUM: 
							ret = true;
							break;
						case ITEM_POSNUM: 
							ret = ((grabPosLong(m_pos, m_len) != (long) 0)?true:false);
							break;
						case ITEM_DOUBLE: 
							ret = ((grabDouble(m_pos, m_len) != (double) 0)?true:false);
							break;
						case ITEM_UNICODE: 
							throw new CacheException(new CacheError("Invalid boolean: item = ITEM_UNICODE", "22008", 22008));
										
						default: 
							throw new CacheException(new CacheError("Incorrect list format, unknown type: " + (int) (m_aData[m_pos - 1] & (0xff)), "S1000"));
										
					}
				}
			}
            return ret;
		}

		protected internal virtual short getShort(int pos)
		{
			short ret;
			lock (this)
			{
				setReadPosition(pos);
				ret = getShort();
			}
			return ret;
		}

		/// <summary>
		/// Reads the next item as a short; a null item gives 0. Doubles that have a fraction or do
		/// not fit throw InvalidCastException.
		/// </summary>
		protected internal virtual short getShort()
		{
			long[] l;
			double d;
			short s;
			short ret;
			lock (this)
			{
				if (eltLength())
				{
					ret = (short) 0;
				}
				else
				{
					switch (m_aData[m_pos++])
					{
						case ITEM_ASCII: 
							l = new long[1];
							m_pos = ListUtil.parsenumb(m_aData, m_pos, m_len, l);
							ret = ListUtil.dblshort(m_pos, l[0]);
							break;
						case ITEM_POSINT: 
							ret = ListUtil.dblshort(0, grabPosLong(m_pos, m_len));
							break;
						case ITEM_NEGINT: 
							ret = ListUtil.dblshort(0, grabNegLong(m_pos, m_len));
							break;
						case ITEM_POSNUM: 
							ret = ListUtil.dblshort(m_aData[m_pos], grabPosLong(m_pos + 1, m_len - 1));
							break;
						case ITEM_NEGNUM: 
							ret = ListUtil.dblshort(m_aData[m_pos], grabNegLong(m_pos + 1, m_len - 1));
							break;
						case ITEM_DOUBLE: 
							d = grabDouble(m_pos, m_len);
							s = (short) d;
							if (s != d)
							{
								throw new System.InvalidCastException("Data is truncated");
							}
							else
							{
								ret = s;
							}
							break;
						case ITEM_UNICODE: 
							throw new CacheException(new CacheError("Invalid number; item = ITEM_UNICODE", "22008", 22008));
										
						default: 
							throw new CacheException(new CacheError("Incorrect list format, unknown type: " + (int) (m_aData[m_pos - 1] & (0xff)), "S1000"));
										
					}
				}
			}
			return ret;
		}

		protected internal virtual decimal getBigDecimalScale(int pos, int scale)
		{
			decimal bd;
			lock (this)
			{
				setReadPosition(pos);
				bd = getBigDecimalScale(scale);
			}
			return bd;
		}

		// Return a decimal rounded to the column's scale value.
		protected internal virtual decimal getBigDecimalScale(int scale)
		{
			decimal bd;
			decimal ret;
			lock (this)
			{
				bd = getBigDecimal();
				if (bd == 0)
				{
					ret = 0;
				}
				else
				{
					ret = decimal.Round(bd,scale);
				}
			}
			return ret;
		}

		protected internal virtual byte getOneByte(int pos)
		{
			byte b;
			lock (this)
			{
				setReadPosition(pos);
				b = getOneByte();
			}
			return b;
		}

		protected internal virtual byte getOneByte()
		{
			long[] l;
			double d;
			byte b;
			byte ret;
			lock (this)
			{
				if (eltLength())
				{
					ret = 0;
				}
				else
				{
					switch (m_aData[m_pos++])
					{
						case ITEM_ASCII: 
							l = new long[1];
							m_pos = ListUtil.parsenumb(m_aData, m_pos, m_len, l);
							ret = ListUtil.dblbyte(m_pos, l[0]);
							break;
						case ITEM_POSINT: 
							ret = ListUtil.dblbyte(0, grabPosLong(m_pos, m_len));
							break;
						case ITEM_NEGINT: 
							ret = ListUtil.dblbyte(0, grabNegLong(m_pos, m_len));
							break;
						case ITEM_POSNUM: 
							ret = ListUtil.dblbyte(m_aData[m_pos], grabPosLong(m_pos + 1, m_len - 1));
							break;
						case ITEM_NEGNUM: 
							ret = ListUtil.dblbyte(m_aData[m_pos], grabNegLong(m_pos + 1, m_len - 1));
							break;
						case ITEM_DOUBLE: 
							d = grabDouble(m_pos, m_len);
							b = (byte) d;
							if (b != d)
							{
								throw new System.InvalidCastException("Data is truncated");
							}
							else
							{
								ret = b;
							}
							break;
						case ITEM_UNICODE: 
							throw new CacheException(new CacheError("Invalid number; item = ITEM_UNICODE", "22008", 22008));
										
						default: 
							throw new CacheException(new CacheError("Incorrect list format, unknown type: " + (int) (m_aData[m_pos - 1] & (0xff)), "S1000"));
										
					}
				}
			}
			return ret;
		}

		protected internal virtual int getInt(int pos)
		{
			int ret;
			lock (this)
			{
				setReadPosition(pos);
				ret = getInt();
			}
			return ret;
		}

		/// <summary>
		/// Reads the next item as an int; a null item gives 0. A double is accepted only when it
		/// converts to an int with no loss.
		/// </summary>
		protected internal virtual int getInt()
		{
			long[] l;
			double d;
			int i;
			int ret;
			lock (this)
			{
				if (eltLength())
				{
					ret = 0;
				}
				else
				{
					switch (m_aData[m_pos++])
					{
						case ITEM_ASCII: 
							l = new long[1];
							m_pos = ListUtil.parsenumb(m_aData, m_pos, m_len, l);
							ret = ListUtil.dblint(m_pos, l[0]);
							break;
						case ITEM_POSINT: 
							ret = ListUtil.dblint(0, grabPosLong(m_pos, m_len));
							break;
						case ITEM_NEGINT: 
							ret = ListUtil.dblint(0, grabNegLong(m_pos, m_len));
							break;
						case ITEM_POSNUM: 
							ret = ListUtil.dblint(m_aData[m_pos], grabPosLong(m_pos + 1, m_len - 1));
							break;
						case ITEM_NEGNUM: 
							ret = ListUtil.dblint(m_aData[m_pos], grabNegLong(m_pos + 1, m_len - 1));
							break;
						case ITEM_DOUBLE: 
							d = grabDouble(m_pos, m_len);
							i = (int) d;
							if (i != d)
							{
								throw new System.InvalidCastException("Data is truncated");
							}
							ret = i;
							break;
						case ITEM_UNICODE: 
							throw new CacheException(new CacheError("Invalid number; item = ITEM_UNICODE", "22008", 22008));
										
						default: 
							throw new CacheException(new CacheError("Incorrect list format, unknown type: " + (int) (m_aData[m_pos - 1] & (0xff)), "S1000"));
										
					}
				}
			}
			return ret;
		}

		protected internal virtual long getLong(int pos)
		{
			long ret;
			lock (this)
			{
				setReadPosition(pos);
				ret = getLong();
			}
			return ret;
		}

		/// <summary>
		/// Reads the next item as a long; a null item gives 0. A double with a fraction throws
		/// InvalidCastException.
		/// </summary>
		protected internal virtual long getLong()
		{
			long[] l;
			double d;
			long i;
			long ret;
			lock (this)
			{
				if (eltLength())
				{
					ret = (long) 0;
				}
				else
				{
					switch (m_aData[m_pos++])
					{
						case ITEM_ASCII: 
							l = new long[1];
							m_pos = ListUtil.parsenumb(m_aData, m_pos, m_len, l);
							ret = ListUtil.dbllong(m_pos, l[0]);
							break;
						case ITEM_POSINT: 
							ret = grabPosLong(m_pos, m_len);
							break;
						case ITEM_NEGINT: 
							ret = grabNegLong(m_pos, m_len);
							break;
						case ITEM_POSNUM: 
							ret = ListUtil.dbllong(m_aData[m_pos], grabPosLong(m_pos + 1, m_len - 1));
							break;
						case ITEM_NEGNUM: 
							ret = ListUtil.dbllong(m_aData[m_pos], grabNegLong(m_pos + 1, m_len - 1));
							break;
						case ITEM_DOUBLE: 
							d = grabDouble(m_pos, m_len);
							i = (long) d;
							if (d != i)
							{
								throw new System.InvalidCastException("Data was truncated");
							}
							else
							{
								ret = i;
							}
							break;
						case ITEM_UNICODE: 
							throw new CacheException(new CacheError("Invalid number; item = ITEM_UNICODE", "22008", 22008));
										
						default: 
							throw new CacheException(new CacheError("Incorrect list format, unknown type: " + (int) (m_aData[m_pos - 1] & (0xff)), "S1000"));
										
					}
				}
			}
			return ret;
		}

		// Extracts ITEM_ASCII, ITEM_DOUBLE, ITEM_POSINT,
		// ITEM_NEGINT, ITEM_POSNUM or ITEM_NEGNUM into a decimal from a list at a given
		// position
		protected internal virtual decimal getBigDecimal(int pos)
		{
			decimal ret;
			lock (this)
			{
				setReadPosition(pos);
				ret = getBigDecimal();
			}
			return ret;
		}

		// Extracts ITEM_ASCII, ITEM_DOUBLE, ITEM_POSINT,
		// ITEM_NEGINT, ITEM_POSNUM or ITEM_NEGNUM into a decimal from the current list position
		protected internal virtual decimal getBigDecimal()
		{
			double d;
			decimal di;
			decimal ret;
			lock (this)
			{
				if (eltLength())
				{
					ret = 0;
				}
				else
				{
					switch (m_aData[m_pos++])
					{
						case ITEM_ASCII: 
							ret = ListUtil.parsedecb(m_aData, m_pos, m_len);
							break;
						case ITEM_POSINT: 
							ret = grabBigDecimal(m_pos, m_len, 0, false);
							break;
						case ITEM_NEGINT: 
							ret = grabBigDecimal(m_pos, m_len, 0, true);
							break;
						case ITEM_POSNUM: 
							ret = grabBigDecimal(m_pos + 1, m_len - 1, m_aData[m_pos], false);
							break;
						case ITEM_NEGNUM: 
							ret = grabBigDecimal(m_pos + 1, m_len - 1, m_aData[m_pos], true);
							break;
						// This unlike getString, getDouble cannot occur if the data is structure aligned. Structure
						// aligned items have no use for double data and would never send it.
						// However the driver is in control of the destiny of this class, and if for some reason it were
						// to send a structure aligned double
						case ITEM_DOUBLE: 
							d = grabDouble(m_pos, m_len);
							di = (decimal) d;
							// The value is rejected when it does not survive the round trip back
							// to double.
							if ((double) di != d)
							{
								throw new System.InvalidCastException("Data is truncated");
							}
							else
							{
								ret = di;
							}
							break;
						case ITEM_UNICODE: 
							throw new CacheException(new CacheError("Invalid number; item = ITEM_UNICODE", "22008", 22008));
										
						default: 
							throw new CacheException(new CacheError("Incorrect list format, unknown type: " + (int) (m_aData[m_pos - 1] & (0xff)), "S1000"));
										
					}
				}
			}
			return ret;
		}

        // Extracts ITEM_ASCII, ITEM_DOUBLE, ITEM_POSINT,
        // ITEM_NEGINT, ITEM_POSNUM or ITEM_NEGNUM into a double from a list at a given
        // position
		protected internal virtual double getDouble(int pos)
		{
			double ret;
			lock (this)
			{
				setReadPosition(pos);
				ret = getDouble();
			}
			return ret;
		}

		/// <summary>
		/// Reads the next item as a double; a null item gives 0.0. Integer items longer than 8
		/// bytes throw S1000 22003 through grabPosLong or grabNegLong.
		/// </summary>
		protected internal virtual double getDouble()
		{
			double ret;
			lock (this)
			{
				if (eltLength())
				{
					ret = 0.0;
				}
				else
				{
					switch (m_aData[m_pos++])
					{
						case ITEM_ASCII: 
							ret = ListUtil.parsedblb(m_aData, m_pos, m_len);
							break;
						case ITEM_POSINT: 
							ret = grabPosLong(m_pos, m_len);
							break;
						case ITEM_NEGINT: 
							ret = grabNegLong(m_pos, m_len);
							break;
						case ITEM_POSNUM: 
							ret = ListUtil.dbl2dbl(m_aData[m_pos], grabPosLong(m_pos + 1, m_len - 1));
							break;
						case ITEM_NEGNUM: 
							ret = ListUtil.dbl2dbl(m_aData[m_pos], grabNegLong(m_pos + 1, m_len - 1));
							break;
						case ITEM_DOUBLE: 
							ret = grabDouble(m_pos, m_len);
							break;
						case ITEM_UNICODE: 
							throw new CacheException(new CacheError("Invalid number; item = ITEM_UNICODE", "22008", 22008));
										
						default: 
							throw new CacheException(new CacheError("Incorrect list format, unknown type: " + (int) (m_aData[m_pos - 1] & (0xff)), "S1000"));
										
					}
				}
			}
			return ret;
		}

		// Methods for extracting a float
		// Extracts ITEM_ASCII, ITEM_DOUBLE, ITEM_POSINT,
		// ITEM_NEGINT, ITEM_POSNUM or ITEM_NEGNUM into a float from a list at a given
		// position
		protected internal virtual float getFloat(int pos)
		{
			float ret;
			lock (this)
			{
				setReadPosition(pos);
				ret = getFloat();
			}
			return ret;
		}

		// Extracts ITEM_ASCII, ITEM_DOUBLE, ITEM_POSINT,
		// ITEM_NEGINT, ITEM_POSNUM or ITEM_NEGNUM into a float from the current list position
		protected internal virtual float getFloat()
		{
			float ret;
			lock (this)
			{
				ret = (float) getDouble();
			}
			return ret;
		}


		// Extract data from our internal array as a double.
		private double grabDouble(int i, int l)
		{
			if (BitConverter.IsLittleEndian)
			{
				return BitConverter.ToDouble(m_aData, i);
			}
			else
			{
				byte[] temp = new byte[8];
				Array.Copy(m_aData, i, temp, 0, l);
				Array.Reverse(temp, 0, l);
				return BitConverter.ToDouble(temp, 0);
			}
		}

		// Extract data from our internal array as a long.
		// Since we receive the long value in little endian format, on a Big Endian
		// system such as PPC or SPARC, we have to explicitly reverse the bytes.
		private long grabPosLong(int i, int l)
		{

			byte[] temp;
			lock (this)
			{
				if (l == 1)
				{
					return m_aData[i] & (0xff);
				}
				else if (l == 0)
				{
					return 0L;
				}
				else if (l <= 8)
				{
					temp = new byte[8];
					Array.Copy(m_aData, i, temp, 0, l);
					if (!BitConverter.IsLittleEndian)
					{
						Array.Reverse(temp, 0, 8);
					}
					return BitConverter.ToInt64(temp, 0);
				}

				throw new CacheException(new CacheError("Numeric value out of range", "22003", 22003));
			}
		}

		// Called when specifically converting a negative integer item into a long.
		private long grabNegLong(int i, int l)
		{
			if (l == 1)
			{
				return ((m_aData[i] & (0xff)) | (-256));
			}
			else if (l == 0)
			{
				return -1;
			}
			else if (l <= 8)
			{
				byte[] temp = new byte[8]{0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff};
				Array.Copy(m_aData, i, temp, 0, l);
				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(temp, 0, 8);
				}
				return BitConverter.ToInt64(temp, 0);
			}

			throw new CacheException(new CacheError("Numeric value out of range", "22003", 22003));
		}

		/// <summary>
		/// Builds a decimal from up to 12 little endian bytes. 'sign' selects a negative result,
		/// whose magnitude is formed by inverting each byte and adding one. Longer items do not fit
		/// the three 32-bit words.
		/// </summary>
		private decimal grabBigInteger(int off, int len, bool sign)
		{
			int[] bits;
			decimal ret;
			lock (this)
			{
				bits = new int[4];
				if (len == 0 || sign ^ (m_aData[off + len - 1] < 0))
				{
					// Bit 31 of the fourth word is the sign flag in the decimal(int[]) layout.
					bits[3] = sign?unchecked((int) 0x80000000):0;
					if (sign || len != 0)
					{
						bits[0] = 1;
						for (int i = 0; i < len; i++)
						{
							bits[i / 4] += ((byte) ~m_aData[off++]) << (8 * (i % 4));
						}
					}
				}
				else
				{
					for (int i = 0; i < len; i++)
					{
						bits[i / 4] += m_aData[off++] << (8 * (i % 4));
					}
				}
				ret = new decimal(bits);
			}
			return ret;
		}

		private decimal grabBigDecimal(int offset, int len, int scale, bool sign)
		{
			return ListUtil.remainingPositiveScale(grabBigInteger(offset, len, sign), scale);
		}

		/**
		* Appends a sublist to the list
		*/
		protected internal virtual SysList set_Renamed(SysList value_Renamed)
		{
			lock (this)
			{
				stuffList(value_Renamed);
				return this;
			}
		}

		// This function takes an int and stores it as the smallest possible
		// int in a byte array and then stuffs THAT into the byte[].
		protected internal virtual SysList set_Renamed(int value_Renamed)
		{
			lock (this)
			{
				if (value_Renamed < 0)
				{
                    stuffNegInt(value_Renamed);
				}
                else
                {
                    stuffPosInt(value_Renamed);
                }
				return this;
			}
		}

		protected internal virtual SysList set_Renamed(long value_Renamed)
		{
			lock (this)
			{
                if (value_Renamed < 0)
				{
					stuffNegLong(value_Renamed);
				}
                else
				{
					stuffPosLong(value_Renamed);
				}
				return this;
			}
		}

		protected internal virtual SysList set_Renamed(double value_Renamed)
		{
			lock (this)
			{
				if (cnInfo.protocolVersion > 38) {
					stuffDouble(value_Renamed);
				} else {
					stuffAscii(System.Convert.ToString((double) value_Renamed, System.Globalization.NumberFormatInfo.InvariantInfo));
				}
				return this;
			}
		}

		// Called when you want to append a string to a sysList.
		protected internal virtual SysList set_Renamed(string s)
		{
			char[] space;

			lock (this)
			{

                if (s == null)
                {
                    setNull();
                    return this;
                }
                else if (s.Length == 0)
                {
                    space = new char[1];
                    stuffAscii(new string(space));
                    return this;
                }
                else if (cnInfo.isUnicodeServer)
                {
                    stuffUnicode(s);
                }
                else
                {
                    stuffAscii(s);
                }
				return this;
			}
		}

		protected internal virtual SysList set_Renamed(bool b)
		{
			lock (this)
			{
				if (b)
				{
					stuffPosInt(1);
				}
				else
				{
					stuffPosInt(0);
				}
				return this;
			}
		}

		/**
		* This method positions the current read position of the list
		*/
		protected internal virtual int setReadPosition(int pos)
		{

			if (pos == m_iLastIndex)
			{
				if (m_iLastOffset == m_iLength)
				{
					throw new NoMoreDataException();
				}
				return m_iLastIndex;
			}

			if (pos == 0)
			{
				if (m_iLength == 0)
				{
					throw new NoMoreDataException();
				}
				m_iLastIndex = m_iLastOffset = 0;
				return 0;
			}

			int cur_index;
			int cur_offset;

			if (pos > m_iLastIndex)
			{
				cur_index = m_iLastIndex;
				cur_offset = m_iLastOffset;
			}
			else
			{
				cur_index = 0;
				cur_offset = 0;
			}

			while (cur_offset < m_iLength)
			{
				if (m_aData[cur_offset] == ITEM_PLACEHOLDER)
				{
					// 3 byte length format
					if (((m_aData[cur_offset + 1]) == (byte)0) && ((m_aData[cur_offset + 2]) == (byte)0))
					{
						if ((cur_offset + 7) > m_iLength)
						{
							throw new CacheException(new CacheError("Incorrect list format: " + (cur_offset + 7) + " > " + m_iLength, "S1000"));
						}
						cur_offset += ((m_aData[cur_offset + 3] & 0xff) | ((m_aData[cur_offset + 4] & 0xff) << 8) | ((m_aData[cur_offset + 5] & 0xff) << 16)) + 7;
					}
						// 2 byte length format
					else
					{
						if ((cur_offset + 3) > m_iLength)
						{
							throw new CacheException(new CacheError("Incorrect list format: " + (cur_offset + 3) + " > " + m_iLength, "S1000"));
						}
						cur_offset += ((m_aData[cur_offset + 1] & 0xff) | ((m_aData[cur_offset + 2] & 0xff) << 8)) + 3;
					}
				}
					// 1 byte length format
				else
				{
					// The 1 byte prefix counts itself, so adding it lands on the next item. An
					// undefined item's byte 1 moves by one byte.
					cur_offset += (m_aData[cur_offset] & 0xff);
				}
				cur_index += 1;
				if (cur_index == pos)
				{
					if (cur_offset > m_iLength)
					{
						throw new CacheException(new CacheError("Incorrect list format: " + cur_offset + " > " + m_iLength, "S1000"));
					}
					m_iLastIndex = cur_index;
					m_iLastOffset = cur_offset;
					return cur_index;
				}
			}

			if (cur_offset != m_iLength)
			{
				throw new CacheException(new CacheError("Incorrect list format: " + cur_offset + " > " + m_iLength, "S1000"));
			}
			if (cur_index < pos)
			{
				throw new NoMoreDataException();
			}

			m_iLastIndex = cur_index;
			m_iLastOffset = cur_offset;
			return cur_index;
		}

        /// <summary>
        /// Fills in the payload length (all bytes after the 14 byte header) and the message count,
        /// then writes the whole message in one call.
        /// </summary>
        protected internal virtual void dumpData(System.IO.Stream outStream, int count)
        {
            lock (this)
            {
                int len = m_iLength - 14;
                write4ByteInt(m_aData, 0, len);
                write4ByteInt(m_aData, 4, count);
                // Locks the stream so that messages from several lists are not interleaved.
                lock (outStream)
                {
                    outStream.Write(m_aData, 0, m_iLength);
                }
            }
        }

		// Like dump but it also supports a log file
		internal virtual void dumpData(System.IO.Stream outStream, int count, LogFileStream logFile)
		{
			lock (this)
			{
				// First fill in count
				write4ByteInt(m_aData, 4, count);
				// Now do the header and dump
				int remainingBytes = m_iLength - 14;
				// Messages under 32000 payload bytes go out in one write; larger ones are cut into
				// fragments.
				if (remainingBytes < 32000)
				{
					write4ByteInt(m_aData, 0, remainingBytes);
					lock (outStream)
					{
						outStream.Write(m_aData, 0, m_iLength);
					}
					if (logFile != null)
					{
						logFile.dump(this, 0, 1, null);
					}
				}
				else
				{
					// Messages of 32000 bytes or more are sent in fragments, each with its own
					// copy of the 14 byte header. The high bit of the message number is set on
					// every fragment except the last one.
					byte[] buf;
					int next;
					int msgNumber;
					int len;
					// First save the 14 bytes of the message header in a temp buffer.
					buf = new byte[14];
					Array.Copy(m_aData, 0, buf, 0, 14);
					next = 14;
					msgNumber = read4ByteInt(buf, 8);
					while (remainingBytes > 0)
					{
						// 70000 payload bytes go out as 32000, 32000 and 6000. The first two
						// fragments have bit 31 of the message number set, and the last one has it
						// cleared.
						if (remainingBytes > 32000)
						{
							len = 32000;
							msgNumber = msgNumber | unchecked((int)0x80000000);
						}
						else
						{
							len = remainingBytes;
							msgNumber = msgNumber & (int)0x7fffffff;
						}
						write4ByteInt(buf, 0, len);
						write4ByteInt(buf, 8, msgNumber);
						lock (outStream)
						{
							// Header and fragment are written under one lock so that no other
							// message can come between them.
							outStream.Write(buf, 0, 14);
							outStream.Write(m_aData, next, len);
						}
						if (logFile != null)
						{
							logFile.dump(m_aData, next, len, 1, buf);
						}
						// The payload is sent in order; only the copy of the header in 'buf'
						// changes for each fragment.
						next += len;
						remainingBytes -= len;
					}
				}
			}
		}

		protected internal virtual void writeData(System.IO.Stream outStream)
		{
			lock (this)
			{
				int len = m_iLength - 14;
				write4ByteInt(m_aData, 0, len);
				outStream.Write(m_aData, 0, m_iLength);
			}
		}

		// The following section contains methods specific to the ODBC driver. Primarily these functions
		// are used to set internal data data in the client-server SysList-based protocol SysList[]. The m_aData
		// protocol is typically formatted as <header><list of parameters>. Every SysList (except for the Cancel
		// pakcet) contains a header at the beginning of the list.
		// Method used to extract output paramters from the packet.
		protected internal virtual SysList getOutputParameterList(int begin, int addNull)
		{
			SysList ret;
			lock (this)
			{
				if (addNull == 0)
				{
					ret = new SysList(m_aData, m_iLastOffset - begin, begin, cnInfo);
				}
				else
				{
					SysList lst;
					lst = new SysList(m_aData, m_iLastOffset - begin, begin, cnInfo);
					lst.m_iLastOffset = lst.m_iLength;
					lst.stuffAscii("");
					lst.reset();
					ret = lst;
				}
			}
			return ret;
		}

		// sets the current char in the list to ITEM_ASCII to indicate that default values should be used
		// makes a gap for the null
		protected internal virtual void setUndefined()
		{
			lock (this)
			{
				if (m_iLength + 1 > m_aData.Length)
				{
					ensureBuffer(m_iLength + 1);
				}
				// Writes at m_iLastOffset without moving the bytes after it, so this is meant for
				// appending at the end.
				m_aData[m_iLastOffset] = ITEM_ASCII;
				m_iLength++;
				m_iLastIndex++;
				m_iLastOffset++;
			}
		}

		// Detects if there is any more data in the list.
		protected internal virtual void isEndEx()
		{
			lock (this)
			{
				if (m_iLength == m_iLastOffset)
				{
					throw new NoMoreDataException();
				}
			}
		}

		/// <summary>
		/// A DateTime is sent as a timestamp string with seven fraction digits. An int in
		/// 'whatever' is taken as a scale, and the value is then sent as a double.
		/// </summary>
		protected internal virtual SysList setParameter(object value_Renamed, object whatever)
		{
			lock (this)
			{
				if (value_Renamed == null)
				{
					setNull();
					return this;
				}
				// used by data.cls to set time values
				else if (value_Renamed is System.DateTime)
				{
					return set_Renamed(((System.DateTime) value_Renamed).ToString("yyyy-MM-dd HH:mm:ss.fffffff"));
				}
				// deal with scale and passed in double or whatever
				else if (whatever is int)
				{
					if (value_Renamed is System.ValueType)
					{
						setNumberWithScale((System.ValueType) value_Renamed, (int) whatever);
						return this;
					}
					else if (value_Renamed is System.String)
					{
						setNumberWithScale(System.Double.Parse((System.String) value_Renamed), (int) whatever);
						return this;
					}
					else
					{
						throw new CacheException(new CacheError("Type out of range", "S1003"));
					}
				}
				else
				{
					throw new CacheException(new CacheError("Type out of range " + value_Renamed.GetType().FullName + " " + whatever.GetType().FullName, "S1003"));
				}
			}
		}

		// generic set scaled number
		protected internal virtual void setNumberWithScale(System.ValueType value_Renamed, int scale)
		{
			lock (this)
			{
				set_Renamed(System.Convert.ToDouble(value_Renamed));
			}
		}

		// Methods for extracting primitive types
		protected internal virtual int get2ByteInt()
		{
			int ret;
			lock (this)
			{
				// Reads a raw 2 byte little endian value with no item prefix, and counts it as one
				// item.
				m_iLastOffset += 2;
				m_iLastIndex++;
				ret = (m_aData[m_iLastOffset - 2] & (0xff)) | ((m_aData[m_iLastOffset - 1] & (0xff)) << 8);
			}
			return ret;
		}

		protected internal virtual void set2ByteInt(int s)
		{
			lock (this)
			{
				// Writes raw with no prefix; it does not grow the buffer, so room must already be
				// there.
				m_aData[m_iLastOffset] = ((byte) s);
				m_aData[m_iLastOffset + 1] = ((byte) (s >> 8));
				m_iLastOffset += 2;
				m_iLength += 2;
			}
		}

		// more Methods for extracting primitive types
		// required by ODBC driver
		protected internal virtual int get4ByteInt()
		{
			int ret;
			lock (this)
			{
				m_iLastOffset += 4;
				m_iLastIndex++;
				ret = (m_aData[m_iLastOffset - 4] & (0xff)) | ((m_aData[m_iLastOffset - 3] & (0xff)) << 8) | ((m_aData[m_iLastOffset - 2] & (0xff)) << 16) | ((m_aData[m_iLastOffset - 1] & (0xff)) << 24);
			}
			return ret;
		}


		/// <summary>
		/// Header layout: bytes 0-3 payload length, 4-7 count, 8-11 statement id or message number,
		/// 12-13 message type. Writing a header starts a new list after the header.
		/// </summary>
		protected internal virtual void writeHeader(byte[] type)
		{
			lock (this)
			{
				write4ByteInt(m_aData, 8, 0);
				m_aData[12] = type[0];
				m_aData[13] = type[1];
				m_iLastOffset = 14;
				m_iLength = 14;
			}
		}

		protected internal virtual void writeHeader(int statementID, byte[] type)
		{
			lock (this)
			{
				write4ByteInt(m_aData, 8, statementID);
				m_aData[12] = type[0];
				m_aData[13] = type[1];
				m_iLastOffset = 14;
				m_iLength = 14;
			}
		}

		/// <summary>
		/// Finishes a header on a list that is already built; the items already in the list are
		/// kept.
		/// </summary>
		protected internal virtual void writeHeader(int count, int statementID, int error)
		{
			lock (this)
			{
				int len = m_iLength - 14;

				write4ByteInt(m_aData, 0, len);
				write4ByteInt(m_aData, 4, count);
				write4ByteInt(m_aData, 8, statementID);
				m_aData[12] = (byte) error;
				m_aData[13] = (byte) (error >> 8);
			}
		}

		protected internal virtual void reserveHeader()
		{
			lock (this)
			{
				m_aData[0] = 0;
				m_aData[1] = 0;
				m_aData[2] = 0;
				m_aData[3] = 0;
				m_aData[4] = 0;
				m_aData[5] = 0;
				m_aData[6] = 0;
				m_aData[7] = 0;
				m_aData[8] = 0;
				m_aData[9] = 0;
				m_aData[10] = 0;
				m_aData[11] = 0;
				m_aData[12] = 0;
				m_aData[13] = 0;
				m_iLastOffset = 14;
				m_iLength = 14;
			}
		}

		// This function clears the data in a list after it has been sent. This way
		// the same variable can be reused for sends.
		protected internal virtual void clearList()
		{
			lock (this)
			{
				m_iLength = 0;
				m_iLastIndex = 0;
				m_iLastOffset = 0;
			}
		}

		// Skips the next item
		protected internal virtual object next()
		{
			lock (this)
			{
				int off = m_iLastOffset;
				if (off == m_iLength)
				{
					throw new NoMoreDataException();
				}
				if (m_aData[off] != (byte) 0)
				{
					off = off + (m_aData[off] & (0xff));
				}
				else
				{
					if ((m_aData[off + 1] == (byte) 0) && (m_aData[off + 2] == (byte) 0))
					{
						if ((off + 6) < m_iLength)
						{
							off = off + ((((m_aData[off + 3] & (0xff)) | ((m_aData[off + 4] & (0xff)) << 8) | ((m_aData[off + 5] & (0xff)) << 16))) + 7);
						}
					}
					else
					{
						if ((off + 2) < m_iLength)
						{
							off = off + ((((m_aData[off + 1] & (0xff)) | ((m_aData[off + 2] & (0xff)) << 8)))) + 3;
						}
					}
				}
				m_iLastOffset = off;
				m_iLastIndex++;
				return null;
			}
		}

		protected internal virtual object nextUnlessUndefined()
		{
			object ret;
			lock (this)
			{
				if (m_iLastOffset == m_iLength)
				{
					throw new NoMoreDataException();
				}

				// A lone ITEM_ASCII byte marks an output or default parameter that the server
				// never set.
				if (m_aData[m_iLastOffset] == ITEM_ASCII)
				{
					throw new CacheException(new CacheError("Output/Default parameter not assigned a value", "S1000"));
				}

				ret = next();
			}
			return ret;
		}

		protected internal void checkUndefined(bool update, bool output)
		{
			lock (this)
			{
				if (update)
				{
					if ((m_iLastOffset + m_aData[m_iLastOffset] == m_iLength))
					{
						throw new NoMoreDataException();
					}
					if (output)
					{
						if (m_aData[m_iLastOffset] == ITEM_ASCII)
						{
							throw new CacheException(new CacheError("Output/Default parameter not assigned a value", "S1000"));
						}
					}
					else
					{
						next();
					}
				}
				else
				{
					if (output)
					{
						if (m_iLastOffset == m_iLength)
						{
							throw new NoMoreDataException();
						}
						if (m_aData[m_iLastOffset] == ITEM_ASCII)
						{
							throw new CacheException(new CacheError("Output/Default parameter not assigned a value", "S1000"));
						}
					}
					else
					{
						next();
					}
				}
			}
		}

		// called 'Skip( int m_int_cpos, int num_items );'
		protected internal virtual int advance(int from, int to)
		{
			int i = from, off;
			lock (this)
			{
				off = m_iLastOffset;
				while (i < to)
				{
					if (off == m_iLength)
					{
						m_iLastOffset = off;
						return i;
					}
					if (m_aData[off] != (byte) 0)
					{
						off = off + (m_aData[off] & (0xff));
					}
					else
					{
						if ((m_aData[off + 1] == (byte) 0) && (m_aData[off + 2] == (byte) 0))
						{
							if ((off + 6) < m_iLength)
							{
								off = off + ((((m_aData[off + 3] & (0xff)) | ((m_aData[off + 4] & (0xff)) << 8) | ((m_aData[off + 5] & (0xff)) << 16))) + 7);
							}
						}
						else
						{
							if ((off + 2) < m_iLength)
							{
								off = off + ((((m_aData[off + 1] & (0xff)) | ((m_aData[off + 2] & (0xff)) << 8)))) + 3;
							}
						}
					}
					m_iLastIndex++;
					i++;
				}
				m_iLastOffset = off;
			}
			return to;
		}

		// Skips a certain number of items in the list
		protected internal virtual bool skip(int items)
		{
			int off;
			bool ret;
			lock (this)
			{
				off = m_iLastOffset;
				for (int i = 0; i < items; i++)
				{
					if (off == m_iLength)
					{
						m_iLastOffset = off;
						return false;
					}
					if (m_aData[off] != (byte) 0)
					{
						off = off + (m_aData[off] & (0xff));
					}
					else if ((m_aData[off + 1] == (byte) 0) && (m_aData[off + 2] == (byte) 0))
					{
						if ((off + 6) < m_iLength)
						{
							off = off + ((((m_aData[off + 3] & (0xff)) | ((m_aData[off + 4] & (0xff)) << 8) | ((m_aData[off + 5] & (0xff)) << 16))) + 7);
						}
					}
					else
					{
						if ((off + 2) < m_iLength)
						{
							off = off + ((((m_aData[off + 1] & (0xff)) | ((m_aData[off + 2] & (0xff)) << 8)))) + 3;
						}
					}
					m_iLastIndex++;
				}
				m_iLastOffset = off;
				ret = true;
			}
			return ret;
		}

		// reads list from a stream
		protected internal virtual void readData(System.IO.Stream in_Renamed, int len)
		{
			int j;
			int i;
			lock (this)
			{
				if (len + m_iLength > m_aData.Length)
				{
					ensureBuffer(len + m_iLength);
				}
				i = m_iLength;
				m_iLength = m_iLength + len;
				while (len > 0)
				{
					if ((object) in_Renamed is CacheInputStream)
					{
						j = ((CacheInputStream)(object) in_Renamed).read(m_aData, i, len);
					}
					else
					{
						j = in_Renamed.Read(m_aData, i, len);
					}
					if (j <= 0)
					{
						throw new System.IO.EndOfStreamException();
					}
					i = i + j;
					len = len - j;
				}
			}
		}


		// Moves the unread data from the saved row position to the start of the buffer.
		protected internal virtual int resetFDRead()
		{
			int ret;
			lock (this)
			{
				int total = m_iLength - currentRowOffset;
				Array.Copy(m_aData, currentRowOffset, m_aData, 0, total);
				m_iLength = total;
				m_iLastIndex -= currentRowIndex;
				m_iLastOffset = total;
				currentRowIndex = 0;
				currentRowOffset = 0;
				ret = total;
			}
			return ret;
		}

		// Called from the Statement's RetSP method to always put the list in a state of 'reset.'
		protected internal virtual void resetRead()
		{
			lock (this)
			{
				m_iLastIndex = 0;
				m_iLastOffset = 0;
				m_iLength = 0;
			}
		}

		// These methods save the list position and allow restoration from saved offset
		protected internal virtual void saveCurrentRowPosition()
		{
			lock (this)
			{
				currentRowIndex = m_iLastIndex;
				currentRowOffset = m_iLastOffset;
			}
		}

		protected internal virtual void resetRow()
		{
			lock (this)
			{
				m_iLastIndex = currentRowIndex;
				m_iLastOffset = currentRowOffset;
			}
		}

		// This method writes a batch count at offset 14, or with a count of -1
		// reserves room for it right after the header
		protected internal virtual void writeBatchCount(int count)
		{
			lock (this)
			{
				if (count == - 1)
				{
					// Make sure there is enough room for another integer
					// The statement level stuffX() methods will use makeItem
					// to grow the buffer dynamically, however we want to have
					// the buffer grow by 4 bytes and BEFORE the stuffX() methods
					// are called.
					if ((m_iLength + 4) > m_aData.Length)
					{
						ensureBuffer(m_iLength + 4);
					}
					// reset the read index to the location it would be in
					// after calling reserveHeader() plus sizeof(int)
					m_iLastOffset = 18;
					// Set the length so the buffer will be sent 18 bytes long
					m_iLength = 18;
				}
				else
				{
					write4ByteInt(m_aData, 14, count);
				}
			}
		}

		/// <summary>
		/// Builds a stream store message: header, then a 4 byte field reserved for character
		/// streams, then the data. Stream type 1 is binary and 0 reserves two bytes per unit. A
		/// handle other than -1 switches to the handle form.
		/// </summary>
		protected internal void writeInputStream(System.IO.Stream in_Renamed, int len, int streamType, int sqlType, int protocolVersion, int scn, int handle)
		{
			int off;
			int needed;
			System.Text.Encoding serverCharset;
			int numBytes;
			lock (this)
			{
				if (handle != - 1)
				{
					writeInputStream(handle, in_Renamed, len, streamType, sqlType, scn);
					return ;
				}
				off = - 1;
                try
                {
                    if (streamType == 1)
                    {
                        writeHeader(scn, CacheADOConnection.STORE_BINARY_STREAM);
                    }
                    else
                    {
                        writeHeader(scn, CacheADOConnection.STORE_CHARACTER_STREAM);
                        off = m_iLastOffset;
                        // The 4 bytes at 'off' are left for ListUtil.writeStream to fill in.
                        m_iLength += 4;
                        m_iLastOffset += 4;
                    }
                    needed = (streamType == 0)?m_iLength + len * 2:m_iLength + len;
                    if (needed > m_aData.Length)
                    {
                        ensureBuffer(needed);
                    }
                    serverCharset = (cnInfo.isUnicodeServer)?null:cnInfo.serverLocale;
                    numBytes = ListUtil.writeStream(in_Renamed, streamType, sqlType, m_aData, len, m_iLastOffset, off, serverCharset);
                    m_iLastOffset += numBytes;
                    m_iLength += numBytes;
                }
                catch (System.IO.IOException e)
                {
                    throw new CacheException(new CacheError("Error writing stream: " + e.Message), (CacheADOConnection)null, e);
                }
            }
		}

        protected internal void writeInputStream(System.IO.Stream in_Renamed, int len, int streamType, int sqlType)
        {
            int off;
            int needed;
            System.Text.Encoding serverCharset;
            int numBytes;
            lock (this)
            {
                off = -1;
                try
                {
                    off = m_iLastOffset;
                    m_iLength += 4;
                    m_iLastOffset += 4;
                    needed = (streamType == 0) ? m_iLength + len * 2 : m_iLength + len;
                    if (needed > m_aData.Length)
                    {
                        ensureBuffer(needed);
                    }
                    serverCharset = (cnInfo.isUnicodeServer) ? null : cnInfo.serverLocale;
                    numBytes = ListUtil.writeStream(in_Renamed, streamType, sqlType, m_aData, len, m_iLastOffset, off, serverCharset);
                    m_iLastOffset += numBytes;
                    m_iLength += numBytes;
                }
                catch (System.IO.IOException e)
                {
                    throw new CacheException(new CacheError("Error writing stream: " + e.Message), (CacheADOConnection)null, e);
                }
            }
        }

		/// <summary>
		/// Handle form: a header, a 4 byte handle at offset 14, then up to 'len' raw bytes. It
		/// stops early when the stream ends.
		/// </summary>
		protected internal void writeInputStream(int handle, System.IO.Stream in_Renamed, int len, int streamType, int sqlType, int scn)
		{
			int numBytes;
			lock (this)
			{
				numBytes = 0;
				try
				{
					if (streamType == 1)
					{
						writeHeader(scn, CacheADOConnection.STORE_BINARY_STREAM);
					}
					else
					{
						writeHeader(scn, CacheADOConnection.STORE_CHARACTER_STREAM);
					}

					if ((m_iLength + len + 4) > m_aData.Length)
					{
						ensureBuffer(m_iLength + len + 4);
					}

					write4ByteInt(m_aData, 14, handle);
					m_iLastOffset = 18;
					m_iLength = 18;
					while (len > 0)
					{
						if ((object) in_Renamed is CacheInputStream)
						{
							numBytes = ((CacheInputStream)(object) in_Renamed).read(m_aData, m_iLastOffset, len);
						}
						else
						{
							numBytes = in_Renamed.Read(m_aData, m_iLastOffset, len);
						}
						if (numBytes <= 0)
						{
							break;
						}
						len -= numBytes;
						m_iLastOffset += numBytes;
						m_iLength += numBytes;
					}
				}
				catch (System.IO.IOException e)
				{
					throw new CacheException(new CacheError("Error writing stream: " + e.Message), (CacheADOConnection)null, (System.Exception) e);
				}
			}
		}

		/// <summary>
		/// Appends a 4 byte character count and then the characters as UTF bytes. The count is
		/// written after reading, because the reader may end before 'len' characters.
		/// </summary>
		protected internal void writeReader(System.IO.StreamReader reader, int len)
		{
			int numChars;
			int totalBytes;
			int temp;
			char[] charBuf;
			int i, j, n, numNulls;
			lock (this)
			{
				numNulls = m_iLastOffset;
				m_iLength += 4;
				m_iLastOffset += 4;

				try
				{
					numChars = 0;
					totalBytes = 0;
					// Room for the worst case per character: 3 bytes on a Unicode server and 2
					// otherwise.
					temp = (cnInfo.isUnicodeServer)?len * 3:len * 2;
					if ((m_iLength + temp) > m_aData.Length)
					{
						ensureBuffer(m_iLength + temp);
					}
					// Read the characters in chunks to keep memory consumption to a minimum.
					charBuf = new char[STREAM_BUF_SIZE];
					while (len > 0)
					{
						// STREAM_BUF_SIZE is 32k...lets make sure we
						// don't read that many chars, and not unnecessarily
						// increase memory consumption.
						j = (len > STREAM_BUF_SIZE)?STREAM_BUF_SIZE:len;
						j = reader.Read(charBuf, 0, j);
						if (j == 0)
						{
							break;
						}
						numChars += j;
						len -= j;
						for (i = 0; i < j; i++)
						{
							temp = charBuf[i];
							n = ListUtil.getUTFBytes((char) temp, m_aData, m_iLastOffset, m_aData.Length - m_iLastOffset);
							totalBytes += n;
							m_iLastOffset += n;
							// A result of 0 or less means the character did not fit in the space
							// left.
							if (n <= 0)
							{
								throw new CacheException(new CacheError("Buffer length is not enough", "S1000"));
							}
						}
					}
					m_iLength += totalBytes;
					// Fix 8843 - 20030227
					m_aData[numNulls++] = (byte) numChars;
					m_aData[numNulls++] = (byte) (numChars >> 8);
					m_aData[numNulls++] = (byte) (numChars >> 16);
					m_aData[numNulls++] = (byte) (numChars >> 24);
				}
				catch (System.IO.IOException e)
				{
					throw new CacheException(new CacheError("Error writing stream: " + e.Message), (CacheADOConnection)null, (System.Exception) e);
				}
			}
		}

        protected internal void writeReader(System.IO.StreamReader reader, int len, int protocol, int scn, int handle)
        {
            int numChars;
            int totalBytes;
            int temp;
            char[] charBuf;
            int i, j, n, numNulls;
            lock (this)
            {
                writeHeader(scn, CacheADOConnection.STORE_CHARACTER_STREAM);
                if (handle != -1)
                {
                    write4ByteInt(m_aData, 14, handle);
                    m_iLength += 4;
                    m_iLastOffset += 4;
                }
                try
                {
                    numChars = 0;
                    totalBytes = 0;
                    numNulls = m_iLastOffset;
                    // Servers on protocol 25 or later expect the 4 byte character count in front
                    // of the data.
                    if (protocol >= 25)
                    {
                        m_iLength += 4;
                        m_iLastOffset += 4;
                    }
                    temp = (cnInfo.isUnicodeServer) ? len * 3 : len * 2;
                    if ((m_iLength + temp) > m_aData.Length)
                    {
                        ensureBuffer(m_iLength + temp);
                    }
                    charBuf = new char[STREAM_BUF_SIZE];
                    while (len > 0)
                    {
                        j = (len > STREAM_BUF_SIZE) ? STREAM_BUF_SIZE : len;
                        j = reader.Read(charBuf, 0, j);
                        if (j == 0)
                        {
                            break;
                        }
                        numChars += j;
                        len -= j;
                        for (i = 0; i < j; i++)
                        {
                            temp = charBuf[i];
                            n = ListUtil.getUTFBytes((char)temp, m_aData, m_iLastOffset, m_aData.Length - m_iLastOffset);
                            totalBytes += n;
                            m_iLastOffset += n;
                            if (n <= 0)
                            {
                                throw new CacheException(new CacheError("Buffer length is not enough", "S1000"));
                            }
                        }
                    }
                    m_iLength += totalBytes;
                    // Fix 8843 - 20030227
                    if (protocol >= 25)
                    {
                        m_aData[numNulls++] = (byte)numChars;
                        m_aData[numNulls++] = (byte)(numChars >> 8);
                        m_aData[numNulls++] = (byte)(numChars >> 16);
                        m_aData[numNulls++] = (byte)(numChars >> 24);
                    }
                }
                catch (System.IO.IOException e)
                {
                    throw new CacheException(new CacheError("Error writing stream: " + e.Message), (CacheADOConnection)null, (System.Exception) e);
                }
            }
        }

		protected internal void writeBinaryStream(byte[] value, int servercursornumber, byte[] streamoref, int bytesToSend, int offset)
		{
			int binStreamOffset;
			lock (this)
			{
				writeHeader(servercursornumber, CacheADOConnection.STORE_BINARY_STREAM);

				if (streamoref != null)
				{
					set_Renamed(streamoref);
				}

				try
				{
					binStreamOffset = m_iLastOffset;
					m_iLength += 4;
					m_iLastOffset += 4; // for 4 bytes long

					int bytesRead = bytesToSend;

					if ((m_iLength + bytesRead) > m_aData.Length)
					{
						ensureBuffer(m_iLength + bytesRead);
					}
					Array.Copy(value, offset, m_aData, m_iLastOffset, bytesRead);
					m_iLength = m_iLastOffset = m_iLastOffset + bytesRead;
					// The length field holds the payload bytes after the field itself.
					write4ByteInt(m_aData, binStreamOffset, m_iLength - binStreamOffset - 4);
				}
				catch (System.IO.IOException e)
				{
					throw new CacheException(new CacheError("Error writing binary stream: " + e.Message), (CacheADOConnection) null, (System.Exception) e);
				}
			}
		}

		protected internal void writeCharacterStream(string value, int servercursornumber, byte[] streamoref, int charToSend, int offset)
		{
			int charStreamOffset;
			lock (this)
			{
				writeHeader(servercursornumber, CacheADOConnection.STORE_CHARACTER_STREAM);
				if (streamoref != null)
				{
					set_Renamed(streamoref);
				}
				try
				{
					charStreamOffset = m_iLastOffset;
					m_iLength += 4;
					m_iLastOffset += 4; // Skip 4 bytes Where actual Char Stream length will set

					int totalBytesPut = System.Text.Encoding.UTF8.GetByteCount(value.ToCharArray(offset, charToSend));
					if ((m_iLength + totalBytesPut) > m_aData.Length)
					{
						ensureBuffer(m_iLength + totalBytesPut);
					}
					m_iLength = m_iLastOffset = m_iLastOffset + System.Text.Encoding.UTF8.GetBytes(value, offset, charToSend, m_aData, m_iLastOffset);
					//set actual char stream length in m_aData
					write4ByteInt(m_aData, charStreamOffset, charToSend);
				}
				catch (System.IO.IOException e)
				{
					throw new CacheException(new CacheError("Error writing character stream: " + e.Message), (CacheADOConnection) null, (System.Exception) e);
				}
			}
		}

		// Reads a zero terminated UTF-8 string from the current position into a char buffer
		protected internal char[] getNullCharacterStream(int CharLen)
		{
			string str = null;
			char[] chars = new char[CharLen];
			try
			{
				int byteCount = Array.IndexOf<byte>(m_aData, (byte) 0, m_iLastOffset) - m_iLastOffset;
				str = System.Text.Encoding.UTF8.GetString(m_aData, m_iLastOffset, byteCount);
				Array.Copy(str.ToCharArray(), chars, str.Length);
				m_iLastOffset += byteCount + 1;
			}
			catch (System.IO.IOException e)
			{
				throw new CacheException(new CacheError(e.Message), (CacheADOConnection) null, (System.Exception) e);
			}
			return chars;
		}

		// Appends the characters as UTF-8 bytes
		protected internal void setCharArray(char[] value)
		{
			int byteCount;
			lock (this)
			{
				try
				{
					byteCount = System.Text.Encoding.UTF8.GetByteCount(value);
					if ((m_iLength + byteCount) > m_aData.Length)
					{
						ensureBuffer(m_iLength + byteCount);
					}
					m_iLength = m_iLastOffset = m_iLastOffset + System.Text.Encoding.UTF8.GetBytes(value, 0, value.Length, m_aData, m_iLastOffset);
				}
				catch (System.IO.IOException e)
				{
					throw new CacheException(new CacheError("Error writing character stream: " + e.Message), (CacheADOConnection) null, (System.Exception) e);
				}
			}
		}


		protected internal virtual byte[] getm_aData()
		{
			return m_aData;
		}

		// This function is required by ODBC driver
		protected internal virtual void addRawBytes(byte[] b)
		{
			// Appends raw bytes with no item prefix and puts the read position at the new end.
			int blen = m_iLength + b.Length;
			if (blen > m_aData.Length)
			{
				ensureBuffer(blen);
			}
			Array.Copy(b, 0, m_aData, m_iLength, b.Length);
			m_iLastOffset = blen;
			m_iLength = blen;
		}

		protected internal virtual void addRawBytes(SysList s)
		{
			byte[] b = s.m_aData;
			int len = s.m_iLength;
			int blen = m_iLength + len;
			if (blen > m_aData.Length)
			{
				ensureBuffer(blen);
			}
			Array.Copy(b, 0, m_aData, m_iLength, len);
			m_iLastOffset = blen;
			m_iLength = blen;
		}

		// takes all data in a list and appends to 'this' list
		protected internal virtual SysList append(SysList list)
		{
			int len = list.m_iLength;
			if ((m_iLength + len) > m_aData.Length)
			{
				ensureBuffer(m_iLength + len);
			}
			Array.Copy(list.m_aData, 0, m_aData, m_iLength, len);
			m_iLastOffset += len;
			m_iLength += len;
			return this;
		}

		// takes all bytes in an array and appends to 'this' list
		protected internal virtual SysList appendBytes(byte[] list2)
		{
			int len = list2.Length;
			if ((m_iLength + len) > m_aData.Length)
			{
				ensureBuffer(m_iLength + len);
			}
			Array.Copy(list2, 0, m_aData, m_iLength, len);
			m_iLastOffset += len;
			m_iLength += len;
			return this;
		}

		// Creates a SysList around the next numItems items of this list.
		protected internal SysList getSubList(int numItems)
		{
		    int off, i, len;
		    byte[] b;
		    SysList sub;
		    lock (this)
		    {
		        // eltLength moves m_iLastOffset, so the bytes between 'off' and the new offset are
		        // exactly the prefixes and data of numItems items.
		        off = m_iLastOffset;
		        for (i = 0; i < numItems; i++) {
		            eltLength();
		        }
		        len = m_iLastOffset - off;
		        b = (new byte[len]);
		        Array.Copy(m_aData, off, b, 0, len);
		        sub = new SysList(false, b, cnInfo);
		    }
		    return (sub);
		}

		/// <summary>
		/// Scans the remaining items to keep the item index correct and checks that the last item
		/// ends exactly at the used length.
		/// </summary>
		protected internal virtual void moveToEnd()
		{

            int off = m_iLastOffset;
            while (off < m_iLength)
            {
                if (m_aData[off] == 0)
                {
                    if (m_aData[off + 1] == 0 && m_aData[off + 2] == 0)
                    {
                        if (off + 7 > m_iLength)
                        {
                            throw new CacheException(new CacheError("Incorrect list format: " + (off + 7) + " > " + m_iLength, "S1000"));
                        }
                        off += ((m_aData[off + 3] & 0xff) | ((m_aData[off + 4] & 0xff) << 8) | ((m_aData[off + 5] & 0xff) << 16)) + 7;
                    }
                    else
                    {
                        if (off + 3 > m_iLength)
                        {
                            throw new CacheException(new CacheError("Incorrect list format: " + (off + 3) + " > " + m_iLength, "S1000"));
                        }
                        off += ((m_aData[off + 1] & 0xff) | ((m_aData[off + 2] & 0xff) << 8)) + 3;
                    }
                }
                else
                {
                    off += (m_aData[off] & 0xff);
                }
                m_iLastIndex++;
            }
            if (off != m_iLength)
            {
                throw new CacheException(new CacheError("Incorrect list format: " + off + " > " + m_iLength, "S1000"));
            }
            m_iLastOffset = m_iLength;
        }

		protected internal virtual SysList cloneMe()
		{
			SysList lst = new SysList(cnInfo);
			lst = this;
			return lst;
		}

		protected internal virtual void reset()
		{
			lock (this)
			{
				m_iLastIndex = 0;
				m_iLastOffset = 0;
			}
		}

		// Method for extracting raw form (byte[]) from a list
		protected internal byte[] getByteArray(int length)
		{
			byte[] ret = new byte[length];
			Array.Copy(m_aData, m_iLastOffset, ret, 0, length);
			m_iLastOffset += length;
			return ret;
		}

		// These are two methods for reading and writing a 4 byte int to a byte array in Little Endian
		// format on any platform.
		protected internal static int read4ByteInt(byte[] ba, int offset)
		{
			int i = ba[offset] & 0xff;
			i |= (ba[offset + 1] & 0xff) << 8;
			i |= (ba[offset + 2] & 0xff) << 16;
			i |= (ba[offset + 3] & 0xff) << 24;
			return i;
		}

		// Write a numeric value into a buffer
		// - shift right means little-endian
		// - offset in bytes
		protected internal static void write4ByteInt(byte[] ba, int offset, int val)
		{
			ba[offset] = (byte) val;
			ba[offset + 1] = (byte) (val >> 8);
			ba[offset + 2] = (byte) (val >> 16);
			ba[offset + 3] = (byte) (val >> 24);
		}
	}
}
