/*
 * Holds protocol constants and the exception types raised while reading and writing messages.
 * Every exception here derives from CacheObjException, and the MsgIOException subtypes carry an
 * empty message unless one is supplied.
 */
namespace InterSystems.Data.CacheClient.ObjBind.IO
{
	using System;
	using InterSystems.Data.CacheTypes;

	// This is no place for global data in .NET, so ...
	// .NET constants here only!

		internal class Consts
		{
			/// <summary>
			/// The same 14-byte header size that InStream reads.
			/// </summary>
			public const int HEADER_SIZE = 14;
			/// <summary>
			/// As a long, this value has bit 31 and every higher bit set; its low 32 bits equal the
			/// 0x80000000 continuation mask.
			/// </summary>
			public const long CONT_BIT_VEC = -0x80000000L;
			public const int INPUT_REDIRECTION_MSG_ID = 439;
		}

		internal class MsgIOException : CacheObjException
		{
			public MsgIOException() : base("")
			{}
			public MsgIOException(String msg) : base(msg)
			{}
		}

		internal class SrvException : CacheObjException
		{
			/// <summary>
			/// The server error code, stored next to the message; ErrCode has no access modifier,
			/// so only this class can read it.
			/// </summary>
			private int code = 0;
			int ErrCode 
			{
				get 
				{
					return code;
				}
			}
			public SrvException(int errCode, string msg) : base(msg)
			{
				code = errCode;
			}
		}
		
		internal class MissingElemException : MsgIOException
		{
			public MissingElemException()
			{}
		}
		
		internal class PutByteBackException : MsgIOException
		{
			public PutByteBackException()
			{}
		}
		
		internal class InvalidElemException : MsgIOException
		{
			public InvalidElemException()
			{}
			public InvalidElemException(string msg) : base(msg)
			{}
		}
		
		internal class UnexpectedEOFException : MsgIOException
		{
			public UnexpectedEOFException()
			{}
		}
}
