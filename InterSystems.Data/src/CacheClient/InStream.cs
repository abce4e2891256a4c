/*
 * Reads server replies from the device's input stream, each one a 14-byte header followed by a
 * payload, and keeps the last header's fields in instance state. A reply can span several
 * fragments. Bit 31 of the ID field marks that another fragment follows, so readHeader keeps
 * calling checkHeader and reading a payload until that bit is clear. checkHeader compares the
 * message count and statement ID with what the connection expects; a mismatch or a stream failure
 * closes the connection and throws a CacheException. Payloads go into the shared wire buffer, or
 * into ucs2 for byte streams, and every method locks this.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace InterSystems.Data.CacheClient {
  /// <summary>
  /// This class implements an Input Stream for reading Cach&eacute; protocol messages.
  /// </summary>
  internal sealed class InStream : WireStream {

    internal const int FETCH_DATA = 1;
    internal const int BYTE_STREAM = 2;

    /// <summary>
    /// Fixed 14-byte layout: length at 0, message count at 4, statement ID plus continuation bit at
    /// 8, and a 16-bit error code at 12.
    /// </summary>
    private byte[] header;
    private int messageLength;
    private int ID;
    private int count;

    private int error;
    /// <summary>
    /// Collects byte-stream payloads across fragments; readHeader with BYTE_STREAM resets it to
    /// null first, and RawBytes exposes the result.
    /// </summary>
    private byte[] ucs2;
    /// <summary>
    /// Nonzero while more fragments follow; taken from bit 31 of the ID field.
    /// </summary>
    private int highBit;

    internal int MessageLength 
    {
      get { return messageLength; }
    }

    internal byte[]	RawBytes
    {
      get{ return ucs2; }
    }

    /// <summary>
    /// Creates a new IO stream on top of the connection's socket.
    /// </summary>
    /// <param name="conn">The connection associated with this stream.</param>
    internal InStream(CacheADOConnection conn): base(conn) 
    {
      header = new byte[14];
    }
    

    private void checkHeader(int stmt_id) 
    {
      lock(this) 
      {
        try 
        {
          // readHeaderBytes returns fewer than 14 bytes only when the stream has ended, so a short
          // header means the server hung up.
          if (readHeaderBytes() < 14) 
          {
            connection.Close(false);
            throw new CacheException(new CacheError("Server closed communication device"), connection); 
          }

          messageLength = SysList.read4ByteInt(header, 0);
          count = SysList.read4ByteInt(header, 4);
          ID = SysList.read4ByteInt(header, 8);
          // Example: an ID field of 0x80000005 sets highBit and leaves ID at 5 after masking, so a
          // fragment of statement 5 with more to come passes the check below.
          highBit = ID & unchecked((int)0x80000000);
          if (highBit != 0) ID &= 0x7FFFFFFF;

          // The error code is read low byte first; bytes 0x01 and 0x02 give 513.
          error = (header[12] & 0xFF) | ((header[13] & 0xFF)<<8);

          // The server's count must match the connection's own counter; invalidMessageReceived
          // always ends by throwing.
          if (count != connection.messageCount.count)
            invalidMessageReceived();
          if (stmt_id != ID) 
          {
            connection.Close();
            throw new CacheException(new CacheError("Invalid Statement Number (452); expected: "+
              stmt_id+" got: "+ID+". Connection closed", "08S01", 452), connection);
          }          
        } 
        catch (Exception e) 
        {
          // Only I/O and invalid-operation failures are rewrapped as communication errors with the
          // connection closed; other exceptions are rethrown.
          if (e is IOException || e is InvalidOperationException) 
          {
            connection.Close(false);
            throw new CacheException(new CacheError("Communication error: "+e.Message, "08S01", 461), connection, e); 
          }
          else
            throw e;
      
        }
      }
    }

    /// <summary>
    /// Reads a single-fragment reply without checking the count or the statement ID; a nonzero
    /// error code closes the connection and is reported as access denied.
    /// </summary>
    internal void quickReadHeader() 
    {
      lock(this) 
      {
        // The header comes from a single Read call, and only a zero-byte read is treated as
        // failure.
        if (connection.device.inputStream.Read(header, 0, 14) == 0)  
        {
          connection.Close(false);
          throw new CacheException(new CacheError("Error retrieving info ", "08S01", 461), connection); 
        }

        messageLength = SysList.read4ByteInt(header, 0);

        error = (header[12] & 0xFF) | ((header[13] & 0xFF)<<8);
        if (error != 0) 
        {
          connection.Close(false);
          throw new CacheException(new CacheError("Access denied", "08S01", error), connection); 
        }

        wire.readData(connection.device.inputStream, messageLength);
        if (connection.ConnectionParams.logFile != null)
          connection.ConnectionParams.logFile.dump(wire, 0,0, header);
      }
    }
    
    /// <summary>
    /// This method reads a message header from the Device's input stream, decoding
    /// the information in the header.
    /// </summary>
    /// <returns>The value of the messages ErrorCode.</returns>
    internal int readHeader(int stmt_id, int type, int allowError)
    {
      int start;
      lock(this) 
        
      {
        // Starts nonzero so that each loop runs at least once; checkHeader then updates it from
        // every fragment.
        highBit = 1;
        try 
        {
          if (type == FETCH_DATA) 
          {
            // resetFDRead gives the offset in wire where this reply begins, so the log dump covers
            // only the new data.
            start = wire.resetFDRead();
            while (highBit != 0) 
            {
              checkHeader(stmt_id);
              wire.readData(connection.device.inputStream, messageLength);

              // Logging waits for the final fragment, so the whole reply is dumped once.
              if (connection.ConnectionParams.logFile != null && highBit == 0) 
                connection.ConnectionParams.logFile.dump(wire, start,0, header);
            }
          }
          else if (type == BYTE_STREAM) 
          {
            // Clearing ucs2 makes readStream allocate a fresh buffer for the first fragment and
            // grow it for each later one.
            ucs2 = null;
            while (highBit != 0) 
            {
              checkHeader(stmt_id);
              readStream(messageLength);
            }
          } 
          else 
          {
            wire.resetRead();
            while (highBit != 0) 
            {
              checkHeader(stmt_id);
              wire.readData(connection.device.inputStream, messageLength);

              if (connection.ConnectionParams.logFile != null && highBit == 0) 
                connection.ConnectionParams.logFile.dump(wire, 0,0, header);
            }
          }

          // A nonzero error from the last header goes to connection.processError along with
          // allowError, and its result is returned; a clean reply returns 0.
          if (error != 0 )
            return connection.processError(error, allowError);
          return 0;
        } 
        catch (Exception e) 
        {        
          if (e is IOException || e is InvalidOperationException) 
          {
            connection.Close(false);
            throw new CacheException(new CacheError("Communication error: "+e.Message, "08S01", 461), connection, e); 
          }
          else
            throw e;
        }
      }      
    }
      
    /// <summary>
    /// Fills length bytes of stream starting at offset, looping because one Read may return less; a
    /// zero-byte read or any other failure closes the connection and throws a CacheException.
    /// </summary>
    private void readRawBytes(byte[] stream,
      int offset,
      int length) 
    {
      int start;
      lock(this) 
      {
        start = offset;
        int bufRead = length; // Record the amount remaining to be read
        try {
          while (bufRead > 0) {
            int len = connection.device.inputStream.Read(stream, start, bufRead);
            if (len == 0)
              throw new IOException("Server closed communication device");

            start += len;
            bufRead -= len;
          }
          if (connection.ConnectionParams.logFile != null)
            connection.ConnectionParams.logFile.dump(stream, offset, length - bufRead, 0, header);
        } 
        catch (Exception e) 
        {
          connection.Close(false);
          throw new CacheException(new CacheError(e.Message, "08S01", 461), connection, e); 
        }
      }
    }

    /// <summary>
    /// Appends len bytes to ucs2 by growing and copying. Example: ucs2 holds 10 bytes and len is 6,
    /// so a 16-byte array is made, the 10 bytes are copied in, and reading starts at index 10.
    /// </summary>
    internal void readStream(int len) 
    {
      int bufRead, readLen, prevLen;
      byte[] temp;

      lock(this) 
      {
        readLen = len;
        if (ucs2 == null) 
        {
          ucs2 = new byte[len];
          bufRead = 0;
        }
        else
        {
          temp = new byte[ucs2.Length+len];
          System.Array.Copy(ucs2, 0, temp, 0, ucs2.Length);
          bufRead = ucs2.Length;
          ucs2 = temp;
        }

        // Loops because one Read may return fewer bytes; a zero return means the server closed the
        // link.
        while (len > 0) 
        {
          prevLen = connection.device.inputStream.Read(ucs2, bufRead, len);
          if (prevLen == 0)
          {
            connection.Close(false);
            throw new CacheException(new CacheError("Server closed communication device"), connection);
          }

          bufRead += prevLen;
          len -= prevLen;
        }
        if (connection.ConnectionParams.logFile != null)
          connection.ConnectionParams.logFile.dump(ucs2, 0, readLen, 0, header);
      }
    }

    /// <summary>
    /// Reads a message from the stream and decodes it, setting the InStream's status accordingly.
    /// </summary>
    /// <returns>The integer status of the InStream after reading the message.</returns>
    internal int readHeader() 
    {
      // Reads a reply without checking the message count, statement ID or error code; fragments
      // are appended to wire and each one is logged at its running offset in start.
      int start;
      int returnval;

      lock(this) 
      {
        highBit = 1;
        start = 0;
        wire.resetRead();
        while (highBit != 0) 
        {
          if (readHeaderBytes() < 14) 
          {
            // Unlike checkHeader, this throws a plain Exception and does not close the connection.
            throw new Exception("Server closed communication device");
          }

          messageLength = SysList.read4ByteInt(header, 0);
          count = SysList.read4ByteInt(header, 4);
          ID = SysList.read4ByteInt(header, 8);
          // ID is not masked here, because only the continuation bit is used.
          highBit = ID & unchecked((int)0x80000000);
          wire.readData(connection.device.inputStream, messageLength);
          if (connection.ConnectionParams.logFile != null)
            connection.ConnectionParams.logFile.dump(wire.Data, start, messageLength, 0, header);
          start += messageLength;
        }
        // The status is the last header's final byte minus 48; a byte of 49 yields 1.
        returnval = header[13] - 48;
      }
      return returnval;
    }

    /// <summary>
    /// Keeps reading until all 14 header bytes have arrived or Read returns 0; the count is below
    /// 14 only in the second case.
    /// </summary>
    private int readHeaderBytes()
    {
      int got = 0, n = 0;
      while (got < 14 && (n = connection.device.inputStream.Read(header, got, 14 - got)) > 0)
        got += n;
      return got;
    }

    /// <summary>
    /// Optionally drains pending data into wire for the log, then closes the connection and throws
    /// a count-mismatch error; it never returns normally.
    /// </summary>
    private void invalidMessageReceived()
    {
      int streamLen;
      long len;
      lock(this)
      {
        try
        {
          // Draining and logging happen only when a log file is set and the current header was the
          // final fragment.
          if (connection.ConnectionParams.logFile != null && highBit == 0)
          {
            while (true)
            {
              len = connection.device.inputStream.Length;
              streamLen = unchecked((int)len);

              if (streamLen < 1)
                break;
              wire.readData(connection.device.inputStream, streamLen);

            }
            connection.ConnectionParams.logFile.dump(wire, 0,0, header);
          }
          connection.Close();
          throw new CacheException(new CacheError("Invalid Message Count (452); expected: "+
            connection.messageCount.count+" got: "+count+". Connection closed", "08S01", 452),
            connection);
        }
        catch (Exception e)
        {
          if (e is IOException || e is InvalidOperationException)
          {
            connection.Close(false);
            throw new CacheException(new CacheError("Communication error: "+e.Message, "08S01", 461), connection, e);
          }
          else
            throw e;
        } 
      }

    }
  }
}
