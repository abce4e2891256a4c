using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.IO;
using InterSystems.Data.CacheClient.Common;
using InterSystems.Data.CacheTypes;

namespace InterSystems.Data.CacheClient
{
	/// <summary>
	/// Reads forward-only streams of rows from a data source.
	/// </summary>
	public  sealed class CacheDataReader : DbDataReader
	{
		#region Fields

		internal const int GET_RESULT_SET_OBJECT_INIT = 0;
		internal const int GET_RESULT_SET_OBJECT_MORE_DATA = 1;
		internal const int GET_RESULT_SET_OBJECT_CLOSE = 2;

		private int currentColumn;
		private int currentRow;

		private bool closed;
		private bool isAfterLast_Renamed_Field;

		private String cacheResultSetOref;

		#endregion

		#region ctors

		/// <summary>
		/// Used for results held in a server-side result set object named by crso. currentColumn
		/// starts at the column count, so reading a value before Read() fails.
		/// </summary>
		internal CacheDataReader(CacheCommand stmt, String crso)
			: this(stmt)
		{
			if (command.columns != null)
			{
				currentColumn = command.columns.Count;
			}
			cacheResultSetOref = crso;
		}

		internal CacheDataReader(CacheCommand command, CommandBehavior commandbehavior)
			: this(command)
		{
			this.commandBehavior = commandbehavior;
		}

		internal CacheDataReader(CacheCommand command)
		{
			init();
			this.command = command;
		}

		/// <summary>
		/// Returns the per-result state to its starting values. NextResult calls this too, keeps
		/// RecordsAffected as it was and drops the result set object name.
		/// </summary>
		private void init()
		{
			recordAffected = -1;
			schemaTable = null;
			currentRow = 0;
			closed = false;
			isAfterLast_Renamed_Field = false;
			cacheResultSetOref = null;
			this.currentColumn = 0;
		}

		#endregion

		#region Streams



		internal bool wasNull()
		{
			return command.inMessage.wire.wasNull();
		}

		/// <summary>
		/// Long types are streamed from the server. Short VARCHAR and VARBINARY values are already
		/// in the buffered row, so they are wrapped in a stream held in memory.
		/// </summary>
		internal Stream getAsciiStream(int i)
		{
			lock (this)
			{
				int sqlType;
				Stream asciiStream;

				if ((i < 0) || (i >= command.columns.Count))
				{
					throw new CacheException(new CacheError("Cursor out of range",
						"S1000",
						(int)ErrorCodes.ccIRISDataOutOfRange),
						Connection);
				}

				sqlType = command.getColumnType(i);
				switch (sqlType) 
				{
					case SQLTypeGlobals.LONGVARBINARY:
					case SQLTypeGlobals.LONGVARCHAR:
						asciiStream = (CacheInputStream)getStream(i, 0, sqlType);
						break;
					case SQLTypeGlobals.VARBINARY:
					case SQLTypeGlobals.VARCHAR:
						asciiStream = new CacheInputStream((byte[])internalGetBytes(i), 0, 
							sqlType, 
							command.inMessage.wire.MaxFieldSize);
						break;
					default:
						throw new CacheException(new CacheError("Restricted data type attribute violation",
							"07006",
							(int)ErrorCodes.ccIRISOtherDataTypeIssues),
							Connection);
				}

				return asciiStream;
			}
		}

		internal Stream getUnicodeStream(int i)
		{
			lock (this)
			{
				throw new CacheException(new CacheError("This api is no longer supported", 
					"S1000"),
					Connection);
			}
		}

		/// <summary>
		/// The same as getAsciiStream but with stream type 1. VARCHAR is not accepted here.
		/// </summary>
		internal Stream getBinaryStream(int i)
		{
			int sqlType;
			Stream binaryStream;

			lock (this)
			{
				if ((i < 0) || (i >= command.columns.Count))
				{
					throw new CacheException(new CacheError("Cursor out of range",
						"S1000",
						(int)ErrorCodes.ccIRISDataOutOfRange),
						Connection);
				}

				sqlType = command.getColumnType(i);
				switch (sqlType)
				{
					case SQLTypeGlobals.LONGVARBINARY:
					case SQLTypeGlobals.LONGVARCHAR:
						binaryStream = (CacheInputStream)getStream(i, 1, sqlType);
						break;
					case SQLTypeGlobals.VARBINARY:
						binaryStream = new CacheInputStream((byte[])internalGetBytes(i), 1, 
							sqlType, command.inMessage.wire.MaxFieldSize);
						break;
					default:
						throw new CacheException(new CacheError("Restricted data type attribute violation",
							"07006",
							(int)ErrorCodes.ccIRISOtherDataTypeIssues),
							Connection);
				}
				
				return binaryStream;
			}
		}
		#endregion Streams

		#region helpers

		internal void checkAndPosition(int i)
		{
			lock (this)
			{
				if (closed)
				{
					throw new CacheException(new CacheError("ResultSet closed",
						"S1000",
						(int)ErrorCodes.ccIRISDataOutOfRange),
						Connection);
				}

				// A value can only be read after a successful Read(). currentRow is 0 before the
				// first row and after Close, and isAfterLast is set once the rows run out.
				if ((i < 0) || (isAfterLast_Renamed_Field == true) || (currentRow == 0))
				{
					throw new CacheException(new CacheError("Cursor out of range",
						"S1000",
						(int)ErrorCodes.ccIRISDataOutOfRange),
						Connection);
				}

				// Columns are read in order off the wire. Asking for a column at or before the
				// last one read rewinds to the saved start of the row and rescans from column 0.
				if (currentColumn > i)
				{
					command.inMessage.wire.resetRow();
					currentColumn = 0;
				}

				if (i >= command.columns.Count)
				{
					throw new CacheException(new CacheError("Invalid column number",
						"S1002",
						(int)ErrorCodes.ccInvalidDescriptorIndex),
						Connection);
				}

				// currentColumn equals the column count right after construction or a FieldCount
				// call made before the first row, because both store the count there. A value read in that state is rejected
				// until Read() resets it to 0.
				if (currentColumn >= command.columns.Count)
				{
					throw new CacheException(new CacheError("Cursor positioned before first row",
						"S1000",
						(int)ErrorCodes.ccIRISDataOutOfRange),
						Connection);
				}

				// Skips the wire forward from the column last read to column i. If the buffered
				// page ends before i is reached, more rows are fetched and the skip is retried
				// from where it stopped. currentColumn then points one past i, so the next read of
				// a later column only has to skip the gap.
				currentColumn = command.inMessage.wire.advance(currentColumn, i);
				if (currentColumn != i || command.inMessage.wire.End)
				{
					fetchMoreData();
					currentColumn = command.inMessage.wire.advance(currentColumn, i);
				}

				currentColumn++;
			}
		}

		/// <summary>
		/// Asks the server for the next block of rows, using the request code that matches the kind
		/// of statement. It takes the connection's messageCount lock so the request and its reply
		/// are not interleaved with other traffic on the same connection.
		/// </summary>
		internal void fetchMoreData()
		{
			lock (this)
			{
				// Once the server has reported the end of the rows, no further requests are sent.
				if (command.fetchDone)
				{
					return;
				}

				lock (command.Connection.messageCount)
				{
					if (command.isCallableStatement())
					{
						if (command.multipleResultSets)
						{
							command.outMessage.wire.writeHeader(command.serverCursorNumber,
								CacheADOConnection.MULTIPLE_RESULT_SETS_FETCH_DATA);
						}
						else
						{
							command.outMessage.wire.writeHeader(command.serverCursorNumber,
								CacheADOConnection.STORED_PROCEDURE_FETCH_DATA);
						}
					}
					else if (cacheResultSetOref == null)
					{
						command.outMessage.wire.writeHeader(command.serverCursorNumber,
							CacheADOConnection.FETCH_DATA);
					}
					else
					{
						// Results that come from a server-side result set object are fetched by
						// naming that object and sending the MORE_DATA sub-code, not by cursor
						// number alone.
						command.outMessage.wire.writeHeader(command.serverCursorNumber,
							CacheADOConnection.GET_CACHE_RESULT_SET_OBJECT);
						command.outMessage.wire.set_Renamed(cacheResultSetOref);
						command.outMessage.wire.set_Renamed(GET_RESULT_SET_OBJECT_MORE_DATA);
					}

					command.outMessage.send(command.Connection.messageCount.Count);

					lock (command.inMessage.wire)
					{
						// A zero header status means more rows arrived and the cursor is still
						// open, so the connection keeps this command marked as executing. Any
						// other status ends the fetch and releases the cursor.
						if (command.inMessage.readHeader(command.serverCursorNumber,
							1,
							100) == 0)
						{
							command.Connection.markAsBeingExecuted(command.serverCursorNumber, command);
							return;
						}
					}
				}
				command.fetchDone = true;
				command.Connection.markAsNotBeingExecuted(command.serverCursorNumber, command);
			}
		}

		/// <summary>
		/// Reads the server reference for a long column and wraps it in the object type picked by
		/// streamType. If the reference is missing, or the server reports the value as null, the
		/// wire's isNull is set and null is returned.
		/// </summary>
		private Object getStream(int i,
				int streamType,
				int sqlType)
		{
			lock (this)
			{
				checkAndPosition(i);

				// The value of a long column on the wire is a reference to the server-side data,
				// not the data itself.
				byte[] oref = command.inMessage.wire.getByte();
				if (oref == null)
				{
					command.inMessage.wire.isNull = true;
					return null;
				}

				if (streamType == CacheCommon.CLOB)
				{
					CacheClob clob = new CacheClob(command.Connection,
													oref, 
													command.serverCursorNumber,
													streamType,
													sqlType);
					if (clob.Null)
					{
						command.inMessage.wire.isNull = true;
						return null;
					}
					else
					{
						return clob;
					}
				}
				else if (streamType == CacheCommon.BLOB)
				{
					CacheBlob blob = new CacheBlob(command.Connection,
													oref, 
													command.serverCursorNumber,
													streamType,
													sqlType);
					if (blob.Null)
					{
						command.inMessage.wire.isNull = true;
						return null;
					}
					else
					{
						return blob;
					}
				}
				else if (streamType == CacheCommon.READER)
				{
					CacheReader reader = new CacheReader(command.Connection,
						oref, 
						command.serverCursorNumber,
						sqlType,
						command.inMessage.wire.MaxFieldSize);
					if (reader.isNull())
					{
						command.inMessage.wire.isNull = true;
						return null;
					}
					else
					{
						return reader;
					}
				}
				else
				{
					CacheInputStream stream = new CacheInputStream(command.Connection,
						oref, 
						command.serverCursorNumber,
						streamType,
						sqlType,
						command.inMessage.wire.MaxFieldSize);
					if (stream.isNull())
					{
						command.inMessage.wire.isNull = true;
						return null;
					}
					else
					{
						return stream;
					}
				}
			}
		}

		/// <summary>
		/// Long columns are read through a server-backed reader. Short columns are converted to a
		/// string through the indexer and then wrapped.
		/// </summary>
		internal StreamReader getCharacterStream(int i)
		{ 
			lock (this)
			{
				int sqlType;
				StreamReader characterStream;

				if ((i < 0) || (i >= command.columns.Count))
				{
					throw new CacheException(new CacheError("Cursor out of range", 
						"S1000", 
						(int)ErrorCodes.ccIRISDataOutOfRange),
						Connection);
				}

				sqlType = command.getColumnType(i);
				switch (sqlType)
				{
					case SQLTypeGlobals.LONGVARBINARY:
					case SQLTypeGlobals.LONGVARCHAR:
						characterStream = (CacheReader)getStream(i, CacheCommon.READER, sqlType);
						break;
					case SQLTypeGlobals.VARBINARY:
					case SQLTypeGlobals.VARCHAR:
						characterStream = new CacheReader(Convert.ToString(this[i]));
						break;
					default:
						throw new CacheException(new CacheError("Restricted data type attribute violation",
							"07006",
							(int)ErrorCodes.ccIRISOtherDataTypeIssues),
							Connection);
				}
				return characterStream;
			}
		}

		internal void setFetchDirection(int direction)
		{
			if (direction != ResultSetTypes.FetchForward)
			{
				throw new CacheException(new CacheError("Not supported", "IM001"), Connection);
			}
		}

		internal int getFetchDirection()
		{
			return ResultSetTypes.FetchForward;
		}

		internal void setFetchSize(int rows)
		{
			lock (this)
			{
				if (rows < 0)
				{
					throw new CacheException(new CacheError("Invalid number of rows specified: " + rows,
						"S1000"),
						Connection);
				}
				else
				{
					command.fetchSize = rows;
				}
			}
		}

		internal int getFetchSize()
		{
			return command.fetchSize;
		}

		internal int getType()
		{
			return command.resultSetType;
		}

		internal int getConcurrency()
		{
			return command.resultSetConcurrency;
		}

		internal CacheCommand getStatement()
		{
			return command;
		}

		internal char[] getClob(int i)
		{
			lock (this)
			{
				if (command.getColumnType(i) != SQLTypeGlobals.LONGVARCHAR)
				{
					throw new CacheException(new CacheError("Restricted data type attribute violation",
						"07006",
						(int)ErrorCodes.ccIRISOtherDataTypeIssues),
						Connection);
				}

				return (internalGetString(i) as string)?.ToCharArray();
			}
		}

		internal char[] getClob(String columnName)
		{
			lock (this)
			{
				return getClob(GetOrdinal(columnName));
			}
		}

		internal DateTime getDate(int i, 
								System.Globalization.Calendar cal)
		{
			lock (this)
			{
				checkAndPosition(i);
				return command.inMessage.wire.getDate(cal);
			}
		}

		internal DateTime getDate(String columnName,
									System.Globalization.Calendar cal)
		{
			return getDate(GetOrdinal(columnName), cal);
		}

		internal TimeSpan getTime(int i,
									System.Globalization.Calendar cal)
		{
			lock (this)
			{
				checkAndPosition(i);
				return command.inMessage.wire.getTime(cal);
			}
		}

		internal TimeSpan getTime(String columnName,
									System.Globalization.Calendar cal)
		{
			return getTime(GetOrdinal(columnName), cal);
		}

		internal DateTime getTimestamp(int i,
										System.Globalization.Calendar cal)
		{
			lock (this)
			{
				checkAndPosition(i);
				return command.inMessage.wire.getTimestamp(cal);
			}
		}

		internal DateTime getTimestamp(String columnName,
										System.Globalization.Calendar cal)
		{
			return getTimestamp(GetOrdinal(columnName), cal);
		}

		internal byte[] getBlob(int i)
		{
			lock (this)
			{
				if (command.getColumnType(i) != SQLTypeGlobals.LONGVARBINARY)
				{
					throw new CacheException(new CacheError("Restricted data type attribute violation",
						"07006",
						(int)ErrorCodes.ccIRISOtherDataTypeIssues),
						Connection);
				}

				return (byte[])internalGetBytes(i);
			}
		}

		internal byte[] getBlob(String columnName)
		{
			lock (this)
			{
				return getBlob(GetOrdinal(columnName));
			}
		}

		/// <summary>
		/// Closes through Dispose and then suppresses finalization. KeepAlive keeps the object
		/// reachable until Dispose has returned.
		/// </summary>
		internal void DisposeAndSuppressFinalize()
		{
			Dispose(true);
			GC.KeepAlive(this);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Closes the <see cref="CacheDataReader"/> object.
		/// </summary>
		public override void Close()
		{
			if (closed)
			{
				return;
			}

			if (command == null)
			{
				return;
			}

			if (command.Connection == null)
			{
				return;
			}

			// A reader built on a result set object closes that object on the server instead of
			// a cursor. The local state below is then reset as for any other reader.
			if (cacheResultSetOref != null)
			{
				lock (command.Connection.messageCount)
				{
					command.outMessage.wire.writeHeader(command.serverCursorNumber,
						CacheADOConnection.GET_CACHE_RESULT_SET_OBJECT);
					command.outMessage.wire.set_Renamed(cacheResultSetOref);
					command.outMessage.wire.set_Renamed(GET_RESULT_SET_OBJECT_CLOSE);
					command.outMessage.send(command.Connection.messageCount.Count);
				}
			}

			// Only the command that currently owns the server cursor on this connection may close
			// it and release it.
			else if (command.Connection.isOwner(command.serverCursorNumber, command))
			{
				// The cursor only needs an explicit CLOSE_CURSOR when rows may still be pending on
				// the server. A forward-only cursor that has fetched everything is already
				// finished.
				if ((command.resultSetType != ResultSetTypes.ForwardOnly) || !command.fetchDone)
				{
					lock (command.Connection.messageCount)
					{
						command.outMessage.wire.writeHeader(command.serverCursorNumber,
							CacheADOConnection.CLOSE_CURSOR);
						command.outMessage.send(command.Connection.messageCount.Count);
					}
				}
				command.Connection.markAsNotBeingExecuted(command.serverCursorNumber, command);
			}

			currentRow = 0;
			currentColumn = 0;
			command.myResultSet = null;
			if (!command.multipleResultSets)
			{
				command.genericExecuteCalled = false;
			}
			command.genericExecuteCalled = false;
			closed = true;
			// Runs Dispose(true), which detaches the command and may close the connection.
			// Everything above that needs the command must come before this call.
			DisposeAndSuppressFinalize();
		}

		/// <summary>
		/// Releases the unmanaged resources consumed by the CacheDataReader and its resources, and 
		/// optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">
		/// If <c>true</c>, this call comes from the client's code, managed and unmanaged resources are 
		/// released. If <c>false</c>, only unmanaged resources are released.
		/// </param>
		new public void Dispose(bool disposing)
		{
			// Called from a finalizer, this does nothing, because the command and connection are
			// managed objects.
			if (!disposing)
			{
				return;
			}
			if (command != null)
			{
				command.CloseFromDataReader();
				// Under CommandBehavior.CloseConnection, closing the reader also closes its
				// connection. Connection is read through command, so this has to happen before
				// command is set to null.
				if (IsBehavior(CommandBehavior.CloseConnection))
				{
					Connection.Close();
				}
			}
			command = null;
			_isClosed = true;
			schemaTable = null;
			_isRead = false;
			_noMoreResults = true;
		}

		/// <summary>
		/// Starts the running total of affected rows. If the first result has no columns, for
		/// example an update count, the reader moves on to the next result.
		/// </summary>
		internal void FirstResult()
		{
			CalculateRecordsAffected(Command.updateCnt);

			if (this.FieldCount == 0)
			{
				this.NextResult();
			}
		}

		/// <summary>
		/// A negative count means "no count" and is skipped. The first count replaces the initial
		/// -1, and later counts are added to it. For example, the counts -1, 3 and 2 give 5.
		/// </summary>
		internal int CalculateRecordsAffected(int cRowsAffected)
		{
			if (0 <= cRowsAffected)
			{
				if (-1 == recordAffected)
				{
					recordAffected = cRowsAffected;
				}
				else
				{
					recordAffected += cRowsAffected;
				}
			}

			return recordAffected;
		}
		#endregion

		#region GetXXX methods
		/// <summary>
		/// Gets the value of the specified column as a <see cref="Boolean"/>.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the columnn.</returns>
		public override bool GetBoolean(int i)
		{
			if (command.getColumnSystemType(i) != typeof(bool))
			{
				throw new System.InvalidCastException();
			}
			return (bool)internalGetBoolean(i);
		}

		private Object internalGetBoolean(int i)
		{
			checkAndPosition(i);
			bool b = command.inMessage.wire.getBoolean();

			if (command.inMessage.wire.isNull)
			{
				return System.DBNull.Value;
			}

			return b;
		}

		/// <summary>
		/// Gets the value of the specified column as a <see cref="Byte"/>.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the column.</returns>
		public override Byte GetByte(int i)
		{
			if (command.getColumnSystemType(i) != typeof(Byte) &&
				command.getColumnSystemType(i) != typeof(byte[]))
			{
				throw new System.InvalidCastException();
			}

			return internalGetByte(i);
		}

		internal Byte internalGetByte(int i)
		{
			lock (this)
			{
				checkAndPosition(i);
				return command.inMessage.wire.getOneByte();
			}
		}

		/// <summary>
		/// Reads a stream of bytes from the specified column, starting at location indicated by dataIndex,
		/// into the buffer, starting at the location indicated by bufferIndex.
		/// </summary>
		/// <param name="i">The column from which to read.</param>
		/// <param name="dataIndex">The index within the column to start reading from.</param>
		/// <param name="buffer">The buffer to write the data to.</param>
		/// <param name="bufferIndex">The index within the buffer to start writing to.</param>
		/// <param name="length">The maximum length to copy into the buffer.</param>
		/// <returns>The actual number of bytes read.</returns>
		public override long GetBytes(int i, long dataIndex, byte[] buffer, int bufferIndex, int length)
		{
			// Validate the reader's state
			if (IsClosed)
			{
				throw ADP.DataReaderNoData();
			}
			if (!_isRead)
			{
				throw ADP.DataReaderNoData();
			}

			// Validate parameters
			if (dataIndex > Int32.MaxValue)
			{
				throw ADP.InvalidSourceBufferIndex(0, dataIndex);
			}
			if (bufferIndex < 0)
			{
				throw ADP.Argument(nameof(bufferIndex));
			}
			if (length < 0)
			{
				throw ADP.Argument(nameof(length));
			}

			// Moving to another column restarts the count of sequentially read bytes.
			if (sequentialOrdinal != i)
			{
				sequentialBytesRead = 0;
				sequentialOrdinal = i;
			}

			byte[] byteArray = null;
			int size = 0;

			if ((null == byteArray) && (0 == (CommandBehavior.SequentialAccess & commandBehavior)))
			{
				byteArray = (byte[])internalGetBytes(i);
			}

			if (null != byteArray)
			{
				size = byteArray.Length;
			}

			// Default to returning length of data (or throw)
			if ((null == buffer) && null != byteArray)
			{
				return size;
			}

			if (0 == length)
			{
				return 0;
			}

			if (null != byteArray)
			{

				int size2 = size - (int)dataIndex;
				int num = Math.Min(size2, length);
				if (num <= 0)
				{
					return 0;
				}

				Array.Copy(byteArray, (int)dataIndex, buffer, bufferIndex, num);

				return num;
			}
			
			// The sequential access path only allows reads that move forward. It copies the
			// requested part of the value and returns the number of bytes copied.
			if (dataIndex < sequentialBytesRead)
			{
				throw ADP.NonSeqByteAccess(dataIndex, sequentialBytesRead, "GetBytes");
			}

			byteArray = (byte[])internalGetBytes(i);
			if (null == byteArray)
			{
				return 0;
			}
			if (null == buffer)
			{
				return byteArray.Length;
			}

			int num2 = Math.Min(byteArray.Length - (int)dataIndex, length);
			if (num2 <= 0)
			{
				return 0;
			}

			Array.Copy(byteArray, (int)dataIndex, buffer, bufferIndex, num2);
			sequentialBytesRead = dataIndex + num2;

			return num2;
		}

		/// <summary>
		/// LONGVARBINARY is pulled in full from its server stream, and LONGVARCHAR is rejected. All
		/// other types are read straight from the row buffer.
		/// </summary>
		internal Object internalGetBytes(int i)
		{
			lock (this)
			{
				if ((i < 0) || (i >= command.columns.Count))
				{
					throw new CacheException(new CacheError("Cursor out of range", 
						"S1000", 
						(int)ErrorCodes.ccIRISDataOutOfRange),
						Connection);
				}
				Descriptor des = (Descriptor)command.columns[i];
				switch (des.type) 
				{
					case SQLTypeGlobals.LONGVARBINARY:
						CacheInputStream stream = (CacheInputStream)getStream(i, CacheCommon.BINARYSTREAM, des.type);
						if (stream == null)
						{
							return null;
						}
						else
						{
							return stream.toByte();
						}
					case SQLTypeGlobals.LONGVARCHAR:
						throw new CacheException(new CacheError("Restricted data type attribute violation",
							"07006",
							(int)ErrorCodes.ccIRISOtherDataTypeIssues),
							Connection);
				}

				checkAndPosition(i);

				return command.inMessage.wire.getByte(des);
			}
		}

		/// <summary>
		/// Gets the value of the specified column as a single character.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the column.</returns>
		public override char GetChar(int i)
		{
			if (command.getColumnSystemType(i) != typeof(Char))
			{
				throw new System.InvalidCastException();
			}
			return (char)internalGetChar(i);
		}

		/// <summary>
		/// Reads a stream of characters from the specified column, starting at location indicated by dataIndex,
		/// into the buffer, starting at the location indicated by bufferIndex.
		/// </summary>
		/// <param name="i">The column from which to read.</param>
		/// <param name="dataIndex">The index within the column to start reading from.</param>
		/// <param name="buffer">The buffer to write the data to.</param>
		/// <param name="bufferIndex">The index within the buffer to start writing to.</param>
		/// <param name="length">The maximum length to copy into the buffer.</param>
		/// <returns>The actual number of characters read.</returns>
		public override long GetChars(int i, long dataIndex, char[] buffer, int bufferIndex, int length)
		{
			// Validate the reader's state
			if (IsClosed)
			{
				throw ADP.DataReaderNoData();
			}
			if (!_isRead)
			{
				throw ADP.DataReaderNoData();
			}

			// Validate parameters
			if (dataIndex > Int32.MaxValue)
			{
				throw ADP.InvalidSourceBufferIndex(0, dataIndex);
			}
			if (bufferIndex < 0)
			{
				throw ADP.Argument(nameof(bufferIndex));
			}
			if (length < 0)
			{
				throw ADP.Argument(nameof(length));
			}

			if (sequentialOrdinal != i)
			{
				sequentialBytesRead = 0;
				sequentialOrdinal = i;
			}

			string str = null;
			int size = 0;

			if ((null == str) && (0 == (CommandBehavior.SequentialAccess & commandBehavior)))
			{
				str = (string)internalGetString(i);
			}

			if (null != str)
			{
				size = str.Length;
			}

			// Default to returning length of data (or throw)
			if ((null == buffer) && null != str)
			{
				return size;
			}

			if (0 == length)
			{
				return 0;
			}

			if (null != str)
			{

				int size2 = size - (int)dataIndex; ;
				int num = Math.Min(size2, length);
				if (num <= 0)
				{
					return 0;
				}

				str.CopyTo((int)dataIndex, buffer, bufferIndex, num);

				return num;
			}
			
			// sequentialBytesRead counts bytes, so character offsets are doubled to compare them,
			// assuming two bytes per character.
			if (dataIndex*2 < sequentialBytesRead)
			{
				throw ADP.NonSeqByteAccess(dataIndex, sequentialBytesRead, "GetChars");
			}

			str = internalGetString(i) as string;
			if (null == str)
			{
				return 0;
			}
			if (null == buffer)
			{
				return str.Length;
			}

			int num2 = Math.Min(str.Length - (int)dataIndex, length);
			if (num2 <= 0)
			{
				return 0;
			}

			str.CopyTo((int)dataIndex, buffer, bufferIndex, num2);
			sequentialBytesRead = (dataIndex + num2) * 2;

			return num2;
		}

		new public CacheDataReader GetData(int i)
		{
			throw ADP.NotSupported();
		}


		protected override DbDataReader GetDbDataReader(int ordinal)
		{
			return GetData(ordinal);
		}

		/// <summary>
		/// Gets the name of the source data type.
		/// </summary>
		/// <param name="i">The index of the column.</param>
		/// <returns>The name of the back-end data type.</returns>
		public override String GetDataTypeName(int i)
		{
			return command.getColumnTypeName(i);
		}

		/// <summary>
		/// Gets the value of the specified column as a <see cref="DateTime"/>.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the column.</returns>
		public DateTime GetDate(int i)
		{
			if (command.getColumnSystemType(i) != typeof(DateTime))
			{
				throw new System.InvalidCastException();
			}
			return (DateTime)internalGetDate(i);
		}

		private Object internalGetDate(int i)
		{
			checkAndPosition(i);
			DateTime dt = command.inMessage.wire.getDate();

			if (command.inMessage.wire.isNull)
			{
				return System.DBNull.Value;
			}

			return dt;
		}

		/// <summary>
		/// Gets the value of the specified column as a <see cref="TimeSpan"/>.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the column.</returns>
		public TimeSpan GetTime(int i)
		{
			if (command.getColumnSystemType(i) != typeof(TimeSpan))
			{
				throw new System.InvalidCastException();
			}
			return (TimeSpan)internalGetTime(i);
		}

		private Object internalGetTime(int i)
		{
			checkAndPosition(i);
			TimeSpan tim = command.inMessage.wire.getTime();

			if (command.inMessage.wire.isNull)
			{
				return System.DBNull.Value;
			}

			return tim;
		}

		/// <summary>
		/// Gets the value of the specified column as a <see cref="DateTime"/>.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the column.</returns>
		public override DateTime GetDateTime(int i)
		{
			if (command.getColumnSystemType(i) != typeof(DateTime))
			{
				throw new System.InvalidCastException();
			}
			return (DateTime)internalGetDateTime(i);
		}

		private Object internalGetDateTime(int i)
		{
			checkAndPosition(i);
			DateTime ts = command.inMessage.wire.getTimestamp();

			if (command.inMessage.wire.isNull)
			{
				return System.DBNull.Value;
			}
			return ts;
		}

		/// <summary>
		/// Gets the value of the specified column as a <see cref="Decimal"/>.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the column.</returns>
		public override decimal GetDecimal(int i)
		{
			if (command.getColumnSystemType(i) != typeof(decimal))
			{
				throw new System.InvalidCastException();
			}
			return (decimal)internalGetDecimal(i);
		}

		private Object internalGetDecimal(int i)
		{
			lock (this)
			{
				checkAndPosition(i);
		
				decimal bd = command.inMessage.wire.getBigDecimal((Descriptor)command.columns[i]);

				if (command.inMessage.wire.isNull)
				{
					return System.DBNull.Value;
				}
				return bd;
			}
		}

		/// <summary>
		/// Reads a decimal with the scale the caller passes in, not the scale from the column
		/// descriptor.
		/// </summary>
		internal decimal getBigDecimal(int i,
										int scale)
		{
			lock (this)
			{
				checkAndPosition(i);
				return command.inMessage.wire.getBigDecimalScale(scale);
			}
		}

		/// <summary>
		/// Gets the value of the specified column as a <see cref="Double"/>.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the column.</returns>
		public override Double GetDouble(int i)
		{
			if (command.getColumnSystemType(i) != typeof(double))
			{
				throw new System.InvalidCastException();
			}

			return (double)internalGetDouble(i);
		}

		private Object internalGetDouble(int i)
		{
			lock (this)
			{
				checkAndPosition(i);

				double dValue = command.inMessage.wire.getDouble((Descriptor)command.columns[i]);

				if (command.inMessage.wire.isNull)
				{
					return System.DBNull.Value;
				}

				return dValue;
			}
		}

		/// <summary>
		/// Gets the <see cref="Type"/> that is the data type of the object.
		/// </summary>
		/// <param name="i">The column to get the <see cref="Type"/> of.</param>
		/// <returns>The <see cref="Type"/> of the type value of the column.</returns>
		public override Type GetFieldType(int i)
		{
			return command.getColumnSystemType(i);
		}

		/// <summary>
		/// Gets the value of the specified column as a <see cref="Single"/>.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the column.</returns>
		public override float GetFloat(int i)
		{
			// The single-precision getter accepts only columns whose system type is double, and
			// narrows the value to float.
			if (command.getColumnSystemType(i) != typeof(double))
			{
				throw new System.InvalidCastException();
			}
			return (float)internalGetFloat(i);
		}

		private Object internalGetFloat(int i)
		{
			lock (this)
			{
				checkAndPosition(i);
				float floatValue = (float)command.inMessage.wire.getDouble(i);

				if (command.inMessage.wire.isNull)
				{
					return System.DBNull.Value;
				}

				return floatValue;
			}
		}

		/// <summary>
		/// Gets the value of the specified column as a GUID.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the column.</returns>
		public override Guid GetGuid(int i)
		{
			throw ADP.NotSupported();
		}

		/// <summary>
		/// Gets the value of the specified column as a <see cref="Int16"/>.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the column.</returns>
		public override Int16 GetInt16(int i)
		{
			if (command.getColumnSystemType(i) != typeof(Int16))
			{
				throw new System.InvalidCastException();
			}
			return (short)internalGetInt16(i);
		}

		private Object internalGetInt16(int i)
		{
			checkAndPosition(i);
			Int16 i16 = command.inMessage.wire.getShort();

			if (command.inMessage.wire.isNull)
			{
				return System.DBNull.Value;
			}

			return i16;
		}

		/// <summary>
		/// Gets the value of the specified column as a <see cref="Int32"/>.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the column.</returns>
		public override Int32 GetInt32(int i)
		{
			if (command.getColumnSystemType(i) != typeof(Int32))
			{
				throw new System.InvalidCastException();
			}
			return (int)internalGetInt32(i);
		}

		private Object internalGetInt32(int i)
		{
			checkAndPosition(i);
			Int32 i32 = command.inMessage.wire.getInt();

			if (command.inMessage.wire.isNull)
			{
				return System.DBNull.Value;
			}

			return i32;
		}

		/// <summary>
		/// Gets the value of the specified column as a <see cref="Int64"/>.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the column.</returns>
		public override Int64 GetInt64(int i)
		{
			if (command.getColumnSystemType(i) != typeof(Int64))
			{
				throw new System.InvalidCastException();
			}

			return (long)internalGetInt64(i);
		}

		private Object internalGetInt64(int i)
		{
			checkAndPosition(i);
			Int64 i64 = command.inMessage.wire.getLong();

			if (command.inMessage.wire.isNull)
			{
				return System.DBNull.Value;
			}

			return i64;
		}

		/// <summary>
		/// Gets the name of the column, given the zero-based column ordinal.
		/// </summary>
		/// <param name="i">The zero-based column ordinal.</param>
		/// <returns>The name of the specified column.</returns>
		public override String GetName(int i)
		{
			return command.getColumnName(i);
		}

		/// <summary>
		/// Gets the column ordinal, given the name of the column.
		/// </summary>
		/// <param name="columnName">The name of the column.</param>
		/// <returns>The zero-based column ordinal.</returns>
		public override int GetOrdinal(String columnName)
		{
			// Names are matched without regard to case, and the first match wins when names
			// repeat. A name that is not found throws instead of returning -1.
			for (int i = 0; i < command.columns.Count ; i++)
			{
				if ((columnName.ToUpper()).Equals(command.getColumnName(i).ToUpper()))
				{
					return i;
				}
			}
			throw new CacheException(new CacheError("Column does not exist: " + columnName,
				"S1002",
				(int)ErrorCodes.ccInvalidDescriptorIndex),
				Connection);
		}

		#endregion

		#region GetSchemaTable
		/// <summary>
		/// Returns a <see cref="DataTable"/> that describes the column metadata of the CacheDataReader.
		/// </summary>
		/// <returns>A <see cref="DataTable"/> that describes the column metadata.</returns>
		public override DataTable GetSchemaTable()
		{
			if (IsClosed)
			{
				throw ADP.DataReaderClosed("GetSchemaTable");
			}

			if (_noMoreResults)
			{
				// No schema information is available if there
				// are no current results.
				return null;
			}

			// The schema table is built once per result and cached. Each row holds one column's
			// metadata, in ordinal order.
			if (schemaTable != null)
			{
				return schemaTable;
			}

			DataTable table = new DataTable("SchemaTable");
			int count = FieldCount;
			table.MinimumCapacity = count;
			DataColumnCollection columns = table.Columns;
			
			// NOTE: Column order here is important.  Do not rearrange these columns without changing the ordinal constants.		
			columns.Add(new DataColumn("ColumnName", typeof(System.String)));                    // SchemaTableColumn.ColumnName = 0
			columns.Add(new DataColumn("ColumnOrdinal", typeof(System.Int32)));                  // SchemaTableColumn.ColumnOrdinal = 1
			columns.Add(new DataColumn("ColumnSize", typeof(System.Int32)));                     // SchemaTableColumn.ColumnSize = 2
			columns.Add(new DataColumn("NumericPrecision", typeof(System.Int16)));       // SchemaTableColumn.NumericPrecision = 3
			columns.Add(new DataColumn("NumericScale", typeof(System.Int16)));           // SchemaTableColumn.NumericScale = 4
			columns.Add(new DataColumn("IsUnique", typeof(System.Boolean)));                     // SchemaTableColumn.IsUnique = 5
			columns.Add(new DataColumn("IsKey", typeof(System.Boolean)));               // SchemaTableColumn.IsKey = 6
			columns.Add(new DataColumn("BaseServerName", typeof(System.String)));                // SchemaTableOptionalColumn.BaseServerName = 7
			columns.Add(new DataColumn("BaseCatalogName", typeof(System.String)));               // SchemaTableColumn.BaseCatalogName = 8
			columns.Add(new DataColumn("BaseColumnName", typeof(System.String)));                // SchemaTableColumn.BaseColumnName = 9
			columns.Add(new DataColumn("BaseSchemaName", typeof(System.String)));                // SchemaTableColumn.BaseSchemaName = 10
			columns.Add(new DataColumn("BaseTableName", typeof(System.String)));                 // SchemaTableColumn.BaseTableName = 11
			columns.Add(new DataColumn("DataType", typeof(System.Object)));                      // SchemaTableColumn.DataType = 12
			columns.Add(new DataColumn("AllowDBNull", typeof(System.Boolean)));                  // SchemaTableColumn.AllowDBNull = 13
			columns.Add(new DataColumn("ProviderType", typeof(System.Int32)));                   // SchemaTableColumn.ProviderType = 14
			columns.Add(new DataColumn("IsAliased", typeof(System.Boolean)));                    // SchemaTableColumn.IsAliased = 15
			columns.Add(new DataColumn("IsExpression", typeof(System.Boolean)));                 // SchemaTableColumn.IsExpression = 16
			columns.Add(new DataColumn("IsIdentity", typeof(System.Boolean)));                   // SchemaTableOptionalColumn.IsIdentity = 17
			columns.Add(new DataColumn("IsAutoIncrement", typeof(System.Boolean)));              // SchemaTableOptionalColumn.IsAutoIncrement = 18
			columns.Add(new DataColumn("IsRowVersion", typeof(System.Boolean)));                 // SchemaTableOptionalColumn.IsRowVersion = 19
			columns.Add(new DataColumn("IsHidden", typeof(System.Boolean)));                     // SchemaTableOptionalColumn.IsHidden = 20
			columns.Add(new DataColumn("IsLong", typeof(System.Boolean)));                       // SchemaTableColumn.IsLong = 21
			columns.Add(new DataColumn("IsReadOnly", typeof(System.Boolean)));                   // SchemaTableOptionalColumn.IsReadOnly = 22

			for (int i = 0; i < count; i++)
			{
				DataRow schemaRow = table.NewRow();
				schemaRow[columns[0]] = command.getColumnName(i);
				schemaRow[columns[1]] = i;
				schemaRow[columns[2]] = command.getColumnSize(i);
				schemaRow[columns[3]] = command.getColumnNumericPrecision(i);
				schemaRow[columns[4]] = command.getColumnNumericScale(i);
				schemaRow[columns[5]] = command.getColumnIsUnique(i);
				schemaRow[columns[6]] = command.getColumnIsKey(i);
				schemaRow[columns[7]] = null;
				schemaRow[columns[8]] = command.getColumnCatalogName(i);
				schemaRow[columns[9]] = command.getColumnLabel(i);
				schemaRow[columns[10]] = command.getColumnSchemaName(i);
				schemaRow[columns[11]] = command.getColumnTableName(i);
				schemaRow[columns[12]] = command.getColumnSystemType(i);
				schemaRow[columns[13]] = command.getColumnNullable(i);
				schemaRow[columns[14]] = command.getColumnType(i);
				schemaRow[columns[15]] = command.getColumnIsAliased(i);
				schemaRow[columns[16]] = command.getColumnIsExpression(i);
				schemaRow[columns[17]] = command.getColumnIsIdentity(i);
				schemaRow[columns[18]] = command.getColumnIsAutoIncrement(i);
				schemaRow[columns[19]] = command.getColumnIsRowVersion(i);
				schemaRow[columns[20]] = command.getColumnIsHidden(i);
				schemaRow[columns[21]] = command.getColumnIsLong(i);
				schemaRow[columns[22]] = command.getColumnIsReadOnly(i);
				table.Rows.Add(schemaRow);
				// Marks the rows as unchanged, so callers see the table as loaded and not as newly
				// added.
				schemaRow.AcceptChanges();
			}

			schemaTable = table;
			return table;
		}
		#endregion

		#region GetValue...

		/// <summary>
		/// Gets the value of the specified column as a <see cref="String"/>.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the column.</returns>
		public override String GetString(int i)
		{
			if (command.getColumnSystemType(i) != typeof(String))
			{
				throw new System.InvalidCastException();
			}
			return (string)internalGetString(i);
		}

		/// <summary>
		/// LONGVARCHAR is read from the server in full. An empty stream gives an empty string
		/// rather than DBNull. LONGVARBINARY is decoded as Unicode text.
		/// </summary>
		private Object internalGetString(int i)
		{
			if ((i < 0) || (i >= command.columns.Count))
			{
				throw new CacheException(new CacheError("Cursor out of range", 
					"S1000", 
					(int)ErrorCodes.ccIRISDataOutOfRange),
					Connection);
			}
			
			Descriptor des = (Descriptor)command.columns[i];
			switch(des.type) 
			{
				case SQLTypeGlobals.LONGVARCHAR:
					CacheReader sr = (CacheReader)getStream(i, CacheCommon.READER, des.type);
					if (sr == null)
					{
						return System.DBNull.Value;
					}
					else
					{
						if (sr.stream.size == 0)
						{
							return string.Empty;
						}
						else
						{
							String s;
							sr.Read(out s, 0, sr.stream.size);
							return s;
						}
					}
				case SQLTypeGlobals.LONGVARBINARY:
					CacheInputStream stream = (CacheInputStream)getStream(i, CacheCommon.BINARYSTREAM, des.type);
					if (stream == null)
					{
						return System.DBNull.Value;
					}
					else
					{
						return stream.toUnicodeString();
					}
			}

			checkAndPosition(i);

			String str = command.inMessage.wire.getString();

			if (str == null)
			{
				return System.DBNull.Value;
			}

			return str;
		}

		/// <summary>
		/// Gets the value of the specified column as an <see cref="Object"/>.
		/// </summary>
		/// <param name="i">The column to be retrieved.</param>
		/// <returns>The value of the column.</returns>

		public override Object GetValue(int i)
		{
			if ((i < 0) || (i >= command.columns.Count))
			{
				throw new CacheException(new CacheError("Cursor out of range", 
					"S1000", 
					(int)ErrorCodes.ccIRISDataOutOfRange),
					Connection);
			}

			Object o = null;
			Descriptor des = (Descriptor)command.columns[i];
			if (des.type == SQLTypeGlobals.LONGVARCHAR)
			{
				CacheReader sr = (CacheReader)getStream(i, CacheCommon.READER, des.type);
				if (sr == null)
				{
					return System.DBNull.Value;
				}
				else
				{
					if (sr.stream.size == 0)
					{
						return string.Empty;
					}
					else
					{
						String s;
						sr.Read(out s, 0, sr.stream.size);
						return s;
					}
				}
			}

			if (des.type == SQLTypeGlobals.LONGVARBINARY)
			{
				CacheInputStream stream = (CacheInputStream)getBinaryStream(i);
				if (stream == null)
				{
					return System.DBNull.Value;
				}
				else
				{
					return stream.toByte();
				}
			}

			checkAndPosition(i);

			switch(des.type) 
			{
				case SQLTypeGlobals.VARCHAR:
					o = command.inMessage.wire.getString();
					break;
				case SQLTypeGlobals.TINYINT:
					o = command.inMessage.wire.getOneByte();
					break;
				case SQLTypeGlobals.SMALLINT:
					o = command.inMessage.wire.getShort();
					break;
				case SQLTypeGlobals.INTEGER:
					o = command.inMessage.wire.getInt();
					break;
				case SQLTypeGlobals.DOUBLE:
					o = command.inMessage.wire.getDouble();
					break;
				case SQLTypeGlobals.DATE:
					o = command.inMessage.wire.getDate();
					break;
				case SQLTypeGlobals.TIME:
					o = command.inMessage.wire.getTime();
					break;
				case SQLTypeGlobals.TIMESTAMP:
					o = command.inMessage.wire.getTimestamp();
					break;
				case SQLTypeGlobals.BIT:
					o = command.inMessage.wire.getBoolean();
					break;
				case SQLTypeGlobals.NUMERIC:
					o = command.inMessage.wire.getBigDecimal(des);
					break;
				case SQLTypeGlobals.VARBINARY:
					o = command.inMessage.wire.getByte();
					break;
				case SQLTypeGlobals.BIGINT:
					o = command.inMessage.wire.getLong();
					break;
				default:
					o = command.inMessage.wire.getString();
					break;
			}
			if (command.inMessage.wire.isNull)
			{
				return System.DBNull.Value;
			}
			else
			{
				return o;
			}
		
		}
		
		/// <summary>
		/// Gets all attribute columns in the collection for the current row.
		/// </summary>
		/// <param name="values"></param>
		/// <returns>The number of instances of <see cref="Object"/> in the array.</returns>
		public override int GetValues(object[] values)
		{
			// Copies no more than the shorter of the array and the field count. A shorter array is
			// allowed and returns fewer values.
			if (_isRead)
			{
				int copyLen = Math.Min(values.Length, FieldCount);
				for (int i = 0; i < copyLen; ++i)
				{
					values[i] = GetValue(i);
				}

				return copyLen;
			}
			else
			{
				throw ADP.DataReaderNoData();
			}
		}

		#endregion GetValue

		#region data

		private bool _isClosed = false;
		private bool _isRead = false;
		private bool _noMoreResults = false;
		private bool _skipReadOnce = false;

		internal CacheCommand command;
		internal CommandBehavior commandBehavior;

		private int recordAffected;
		private DataTable schemaTable;

		private long sequentialBytesRead;
		private int sequentialOrdinal;
		#endregion

        #region odbc-like

		private object internalGetChar(int i)
		{
			if (!_isRead)
			{
				throw ADP.DataReaderNoData();
			}

			throw ADP.DataReaderNoData();
		}

		internal bool IsBehavior(CommandBehavior behavior)
		{
			return ((commandBehavior & behavior) == behavior);
		}

		/// <summary>
		/// Gets a value that indicates whether the column contains non-existent or missing values.
		/// </summary>
		/// <param name="i">The zero-based column ordinal.</param>
		/// <returns>true if the specified column value is equivalent to <see cref="DBNull"/>; otherwise false.</returns>
		override public bool IsDBNull(int i)
		{
			// This reads the whole value, which streams long columns from the server, just to test
			// it for null.
			return (Convert.IsDBNull(GetValue(i)));
		}

		/// <summary>
		/// Resets the per-result state before asking the command for the next result, and closes
		/// the current one. FieldCount is read afterwards so currentColumn is set to the new column
		/// count.
		/// </summary>
		override public bool NextResult()
		{
			int affected = recordAffected;
			this.init();
			recordAffected = affected;
			bool returnval = command.getMoreResults(ResultSetTypes.CloseCurrentResult);
			int f = this.getFieldCount();
			return returnval;
		}

		/// <summary>
		/// Tracks the ADO.NET-side read state. SingleRow behaviour marks that no more results
		/// follow after the first row.
		/// </summary>
		internal bool UpdateReadState()
		{
			if (IsClosed)
			{
				throw ADP.DataReaderClosed("Read");
			}
			if (command != null && command.Canceling)
			{ 
				_isRead = false;
				return false;
			}
			if ((_noMoreResults) || (IsBehavior(CommandBehavior.SchemaOnly)))
			{
				return false;
			}
			if (_skipReadOnce)
			{
				_skipReadOnce = false;
				return (_isRead);
			}

			_isRead = true;
			if (IsBehavior(CommandBehavior.SingleRow))
			{
				_noMoreResults = true;
			}
			GC.KeepAlive(this);
			return _isRead;
		}

		override public bool Read()
		{
			if (closed)
			{
				throw new CacheException(new CacheError("CacheDataReader closed",
					"S1000",
					(int)ErrorCodes.ccIRISDataOutOfRange),
					Connection);
			}

			if (command == null)
			{
				throw new CacheException(new CacheError("CacheCommand disposed",
					"S1000",
					(int)ErrorCodes.ccIRISDataOutOfRange),
					Connection);
			}

			// A maxRows of 0 means no limit. Otherwise Read stops as soon as that many rows have
			// been returned, even if the server has more.
			if ((command.maxRows != 0) && (currentRow == command.maxRows))
			{
				return false;
			}

			// An empty message that is already at its end carries no rows at all, so there is
			// nothing to fetch.
			if (command.inMessage.wire.End && command.inMessage.MessageLength == 0)
			{
				return false;
			}

			// Skips any unread columns of the current row so the wire sits at the start of the
			// next row. If the skip stops short of the column count, the buffer ran out partway
			// through.
			currentColumn = command.inMessage.wire.advance(currentColumn, command.columns.Count);
			// A short skip means the rest of the row is on the server. Once the fetch is done
			// nothing more can come, so the reader is after the last row.
			if (currentColumn != command.columns.Count)
			{
				if (command.fetchDone)
				{
					isAfterLast_Renamed_Field = true;
					return false;
				}

				fetchMoreData();
				
				currentColumn = command.inMessage.wire.advance(currentColumn, command.columns.Count);
			}

			// This is checked again after fetching, because the fetch may bring back nothing and
			// set fetchDone.
			if (command.inMessage.wire.End && command.fetchDone)
			{
				isAfterLast_Renamed_Field = true;
				return false;
			}

			// Saves where this row starts so checkAndPosition can rewind with resetRow when a
			// column is asked for out of order.
			command.inMessage.wire.saveCurrentRowPosition();
			currentColumn = 0;
			currentRow++;

			UpdateReadState();

			return true;
		}

		public override IEnumerator GetEnumerator()
		{
			return new DbEnumerator(this, (0 != (CommandBehavior.CloseConnection & commandBehavior)));
		}
		#endregion odbc-like

		#region internal properties
		/// <summary>
		/// Checks the row with the last column as the target, then rewinds and returns the whole
		/// row as one sublist.
		/// </summary>
		internal Object Wire
		{    
			get
			{
				int count = command.columns.Count;
				checkAndPosition(count - 1);
				command.inMessage.wire.resetRow();
				Object o = command.inMessage.wire.getSubList(count);
				return o;
			}
		}

		/// <summary>
		/// Reads the first column of the current row as an int. currentColumn is reset because the
		/// wire was rewound.
		/// </summary>
		internal int RowID
		{
			get
			{
				lock (this)
				{
					if (isAfterLast_Renamed_Field == true)
					{
						throw new CacheException(new CacheError("Cursor out of range",
							"S1000",
							(int)ErrorCodes.ccIRISDataOutOfRange),
							Connection);
					}

					command.inMessage.wire.resetRow();
					int id = command.inMessage.wire.getInt();
					currentColumn = 0;
					return id;
				}
			}
		}

		internal CacheCommand Command
		{
			get
			{
				return command;
			}

			set
			{
				command = value;
			}
		}

		private CacheADOConnection Connection
		{
			get
			{
				return command.Connection;
			}
		}
		#endregion

		#region External Properties

		/// <summary>
		/// Gets a value indicating the depth of nesting for the current row. 
		/// This method is not supported currently and always returns zero.
		/// </summary>
		override public int Depth
		{
			get
			{
				if (IsClosed)
				{
					throw ADP.DataReaderClosed("Depth");
				}

				return 0; // this is always 0
			}
		}

		/// <summary>
		/// Gets the number of columns in the current row.
		/// </summary>
		override public int FieldCount
		{
			get
			{
				return this.getFieldCount();
			}
		}

		/// <summary>
		/// This has a side effect before the first row: it sets currentColumn to the column count,
		/// so a value read before the next Read() is rejected.
		/// </summary>
		internal int getFieldCount()
		{
			int fieldCount = 0;
			if (IsClosed)
			{
				throw ADP.DataReaderClosed("FieldCount");
			}
			if ((command != null) && (!command.Canceling) && (command.columns != null))
			{
				fieldCount = command.columns.Count;
				if (currentRow == 0)
				{
					currentColumn = fieldCount;
				}
			}

			return fieldCount;
		}

		/// <summary>
		/// Gets a value that indicates whether this CacheDataReader has one or more rows.
		/// </summary>
		override public bool HasRows
		{
			get
			{
				if (IsClosed)
				{
					throw ADP.DataReaderClosed("HasRows");
				}
				// This reduces to "not at the end of the wire, or the fetch is not yet done". Rows
				// are assumed to exist while the server may still send more.
				bool returnval = !(
					(command.inMessage.wire.End) &&
					((!command.inMessage.wire.End) || (command.fetchDone)));
				return returnval;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the data reader is closed.
		/// </summary>
		override public bool IsClosed
		{
			get
			{
				return _isClosed;
			}
		}

		/// <summary>
		/// Gets the value of the specified column in its native format given the column ordinal.
		/// </summary>
		override public object this[int i]
		{
			get
			{
				return GetValue(i);
			}
		}

		/// <summary>
		/// Gets the value of the specified column in its native format given the column name.
		/// </summary>
		override public object this[string value]
		{
			get
			{
				return GetValue(GetOrdinal(value));
			}
		}

		/// <summary>
		/// Gets the number of rows that are affected by execution of the batch SQL statement.
		/// </summary>
		override public int RecordsAffected
		{
			get
			{
				return recordAffected;
			}
		}

		#endregion

	}
}
