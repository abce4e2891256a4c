using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using InterSystems.Data.CacheClient;
using InterSystems.Data.CacheClient.ObjBind;
using InterSystems.Data.CacheClient.ObjBind.MetaInfo;
using InterSystems.Data.CacheClient.ObjBind.IO;

namespace InterSystems.Data.CacheTypes {
	/// <summary>
	/// Base class for InterSystems.Data.CacheTypes collections
	/// </summary>
	public abstract class CacheCollection : CacheObject {
		/// <summary>
		/// False means the client copy may differ from the server; Sync reloads it and then sets
		/// this to true.
		/// </summary>
		private bool inSync = false;

		internal abstract byte[] InitMessage { get ; }

		internal CacheCollection(CacheConnection conn, string srvClassName)
			: base(conn, srvClassName) {
		}

		internal abstract void SyncData();
		internal abstract void NotifyCollectionReset();

		// Reads a value as type. The caller is expected to be within a Monitor.Enter()
		internal object GetNextDTColnElem(MsgReader reader, ClientTypeId val) {
			switch (val) {
				case ClientTypeId.tInt:
					Int64? iVal;
					reader.GetNext(out iVal);
					return iVal;
				case ClientTypeId.tDouble:
					double? dVal;
					reader.GetNext(out dVal);
					return dVal;
				case ClientTypeId.tBinary:
					Byte[] bVal;
					reader.GetNext(out bVal);
					return bVal;
				case ClientTypeId.tString:
					String sVal;
					reader.GetNext(out sVal);
					return sVal;
				case ClientTypeId.tStatus:
					CacheStatus statVal;
					// Statuses and system lists are read with the connection because their values
					// are built against it, unlike the plain scalar types.
					reader.GetNext(out statVal, conn);
					return statVal;
				case ClientTypeId.tTime:
					CacheTime timeVal;
					reader.GetNext(out timeVal);
					return timeVal;
				case ClientTypeId.tDate:
					CacheDate dateVal;
					// Dates and MV dates share the CacheDate type, so the tag passed in tells the
					// reader which date encoding to decode.
					reader.GetNext(out dateVal, ClientTypeId.tDate);
					return dateVal;
				case ClientTypeId.tMVDate:
					CacheDate mvdateVal;
					reader.GetNext(out mvdateVal, ClientTypeId.tMVDate);
					return mvdateVal;
				case ClientTypeId.tTimeStamp:
					DateTime? dtVal;
					reader.GetNext(out dtVal);
					return dtVal;
				case ClientTypeId.tBool:
					Boolean? boolVal;
					reader.GetNext(out boolVal);
					return boolVal;
				case ClientTypeId.tCurrency:
					Decimal? curVal;
					reader.GetNext(out curVal);
					return curVal;
				case ClientTypeId.tDecimal:
					Decimal? decVal;
					reader.GetNext(out decVal);
					return decVal;
				case ClientTypeId.tList:
					CacheSysList sysListVal;
					reader.GetNext(out sysListVal, conn);
					return sysListVal;
				default:
					throw new InvalidOperationException();
			}
		}

		public void Sync() {
			// Only an out-of-sync collection reloads. The flag is set before the reset
			// notification so that handlers reading the list do not start a second sync.
			if (!inSync) {
				SyncData();
				inSync = true;
				// Listeners get a single Reset rather than per-item events, because SyncData
				// replaces the whole client copy.
				NotifyCollectionReset();
			}
		}

		public CacheCollection() {
		}

		/// <summary>
		/// Lets a freshly created collection count as current, so the first accessor does not ask
		/// the server for data it has just created empty.
		/// </summary>
		internal void MarkInSync() {
			inSync = true;
		}

		/// <summary>
		/// Clears the client cache of the collection. Further calls to any accessor will trigger a sync with the server
		/// </summary>
		public void InvalidateCache() { inSync = false; }

		internal Int64 Count() {
			AssertIsConnected();
			CacheMethodSignature inParMtdSig;

			// The connection is locked for the whole call so that the signature taken from it and
			// the reply are not shared with another thread's call.
			lock (conn) {
				inParMtdSig = conn.GetMtdSignature();
				try {
					inParMtdSig.internalCall = true;
					inParMtdSig.SetReturnType(conn, ClientTypeId.tInt);
					conn.RunMethod(this, "Count", inParMtdSig);
					return ((CacheIntReturnValue)inParMtdSig.ReturnValue).Value.Value;
				}
				finally {
					// Clear and PostProcessing run even when the call throws, so a failed call
					// leaves the shared signature reset for the next caller.
					inParMtdSig.Clear();
					conn.PostProcessing();
				}
			}
		}
		internal void Clear() {
			AssertIsConnected();
			CacheMethodSignature inParMtdSig;
			lock (conn) {
				inParMtdSig = conn.GetMtdSignature();
				try {
					inParMtdSig.internalCall = true;
					inParMtdSig.SetReturnType(conn, ClientTypeId.tVoid);
					conn.RunMethod(this, "Clear", inParMtdSig);
				}
				finally {
					inParMtdSig.Clear();
					conn.PostProcessing();
				}
			}
		}
	}

	/// <summary>
	/// Provides base functinality for implementing IList<typeparamref name="T"/>.
	/// </summary>
	public abstract class CacheListImpl : CacheCollection {
		internal CacheListImpl() {
		}
        internal CacheListImpl(CacheConnection conn, String srvClassName)
			: base(conn, srvClassName) {
		}

		internal void SetOrInsertAt(Int64? key, Object val, ClientTypeId typeId, bool set) {
			AssertIsConnected();
			CacheMethodSignature inParMtdSig;
			String mtdName;
			CacheStatus stat;

			// The server list is 1-based while callers pass 0-based indexes, so index 0 goes out
			// as key 1; a null key is passed through unchanged.
			key = (key == null) ? null : key + 1; // Adjust from 0-based to 1-based indexing of server

			lock (conn) {
				inParMtdSig = conn.GetMtdSignature();
				mtdName = set ? "SetAt" : "InsertAt";
				try {
					inParMtdSig.internalCall = true;
					inParMtdSig.SetReturnType(conn, ClientTypeId.tStatus);
					// Element first, then key: arguments are sent in the order they are added.
					inParMtdSig.Add(val, conn, null, typeId, false); // Elem
					inParMtdSig.Add(key, false); // Key
					conn.RunMethod(this, mtdName, inParMtdSig);
					stat = ((CacheStatusReturnValue)inParMtdSig.ReturnValue).Value;
					// A status that is not OK becomes a CacheObjException. The finally block still
					// clears the signature before the exception leaves.
					if (!stat.IsOK) {
						throw new CacheObjException(stat.Message);
					}
				}
				finally {
					inParMtdSig.Clear();
					conn.PostProcessing();
				}
			}
		}
		internal void RemoveAt(Int64? key) {
			AssertIsConnected();
			CacheMethodSignature inParMtdSig;

			// Same 0-based to 1-based shift as SetOrInsertAt; removing client index 2 asks the
			// server to remove key 3.
			key = (key == null) ? null : key + 1; // Adjust from 0-based to 1-based indexing of server

			lock (conn) {
				inParMtdSig = conn.GetMtdSignature();
				try {
					inParMtdSig.internalCall = true;
					inParMtdSig.SetReturnType(conn, ClientTypeId.tVoid);
					inParMtdSig.Add(key, false); // Key
					conn.RunMethod(this, "RemoveAt", inParMtdSig);
				}
				finally {
					inParMtdSig.Clear();
					conn.PostProcessing();
				}
			}
		}
	}

	/// <summary>
	/// Server-side half of CacheListOfDT, which forwards sync data and reset notifications to the
	/// list that owns it through Impl.
	/// </summary>
	internal class CacheListOfDTImpl<T> : CacheListImpl {
		/// <summary>
		/// Set by the owning CacheListOfDT constructor before any sync, since SyncData and
		/// NotifyCollectionReset use it without checking for null.
		/// </summary>
		public CacheListOfDT<T> Impl; // back pointer to the parent collection

		static readonly byte[] initMsg = {
			0x42, 0x43
		};

		internal override byte[] InitMessage { get { return initMsg; } }

		internal override void SyncData() {
			AssertIsConnected();
			MsgReader reader;

			// The initial message and the reading of every element happen under one lock, so no
			// other call can interleave with the stream.
			lock (conn) {
				reader = conn.MsgInitCollection(this); // Mode BC
				Impl.GetData(reader);
			}
		}

		internal override void NotifyCollectionReset() {
			Impl.OnCollectionReset();
		}
	}

	/// <summary>
	/// Represents a dynamically sized collection of a datatype.
	/// </summary>
	public class CacheListOfDT<T> : ICacheCollection, IList<T>, INotifyPropertyChanged, INotifyCollectionChanged {
		private const String CountString = "Count";
		private const String IndexerName = "Item[]";

		CacheListOfDTImpl<T> srvColn;
		List<T> clientColn;
		internal ClientTypeId typeId;

		/// <summary>
		/// Occurs when a property value changes.
		/// This is part of the INotifyPropertyChanged implementation.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Occurs when an item is added, removed, or the whole list is refreshed.
		/// </summary>
		public virtual event NotifyCollectionChangedEventHandler CollectionChanged;

		internal CacheListOfDT(ClientTypeId elemTypeId) {
			srvColn = new CacheListOfDTImpl<T>();
			clientColn = new List<T>();
			srvColn.Impl = this;
			typeId = elemTypeId;
		}

		internal CacheListOfDT(CacheConnection conn, ClientTypeId elemTypeId, String srvClassName)
			: this(elemTypeId) {
			// The new collection is marked in sync before Init, since the server object starts
			// empty and matches the empty client list.
			srvColn.MarkInSync();
			lock (conn) {
				srvColn.Init(conn, srvClassName);
			}
		}

		/// <summary>
		/// Update the data in the collection
		/// </summary>
		public void Sync() { srvColn.Sync(); }

		private void SyncIfConnected() {
			if (srvColn.IsConnected) {
				srvColn.Sync();
			}
		}

		/// <summary>
		/// Clears the client cache of the collection. Further calls to any accessor will trigger a sync with the server
		/// </summary>
		public void InvalidateCache() { srvColn.InvalidateCache(); }


		//---------------------------------------------------------------------
		// ICacheCollection implementation
		//---------------------------------------------------------------------

		internal void GetData(MsgReader reader) {
			Int32 colnLen;

			// The element count comes first in the stream and is never null. The client copy is
			// cleared and sized to that count before the elements are read; a count of zero leaves
			// it empty.
			reader.GetNextNotNull(out colnLen);
			clientColn.Clear();
			clientColn.Capacity = colnLen;
			for (int i = 0; i < colnLen; i++) {
				// Each element is cast to T, so typeId must be the tag that produces T; a
				// mismatched pair fails at this cast.
				clientColn.Add((T)srvColn.GetNextDTColnElem(reader, typeId));
			}
		}

		public Int64 Oref { get { return srvColn.Oref; } }

		public String ClassName { get { return srvColn.ClassName; } }

		public virtual String ClassServerName() { return ""; }

		public virtual GenRuntimeClassDef GetRuntimeMetaInfoWrapper() { return null; }

		public CacheConnection Connection { get { return srvColn.Connection; } }

		public void Init(CacheConnection conn, Int64 oref, String clsName) {
			srvColn.Init(conn, oref, clsName);
		}

		public void Dispose() { srvColn.Dispose(); }

		public void Close(bool useCache) { srvColn.Close(useCache); }

		public void Close() { Close(true); }

		public void DropConnection() {
			srvColn.DropConnection();
		}
		

		public void AddRef() { CacheObject.AddRef(this); }

		public Boolean IsConnected { get { return srvColn.IsConnected; } }

		public Int32 RefCount { get { return CacheObject.GetRefCount(this); } }

		public void AddPropertyOwner(ICacheObject owner, string propName) {
			srvColn.AddPropertyOwner(owner, propName);
		}

		public void RemovePropertyOwner(ICacheObject owner, string propName) {
			srvColn.RemovePropertyOwner(owner, propName);
		}

		public void RemovePropertyOwner(ICacheObject owner) {
			srvColn.RemovePropertyOwner(owner);
		}

		public List<ICacheObject> GetPropertyOwners() {
			return srvColn.GetPropertyOwners();
		}

		public bool IsModified { get { return srvColn.IsModified; } set { srvColn.IsModified = value; } }

		public bool IsDescendantModified { get { return srvColn.IsDescendantModified; } set { srvColn.IsDescendantModified = value; } }

		public void MarkPropertyOwnersDescendantModified() {
			srvColn.MarkPropertyOwnersDescendantModified();
		}

		public Boolean IsClassGenerated { get { return IsClassGeneratedImpl(); } }

		public virtual Boolean IsClassGeneratedImpl() { return false; }


		//---------------------------------------------------------------------
		// IList<T> implementation
		//---------------------------------------------------------------------

		public int IndexOf(T item) {
			SyncIfConnected();
			return clientColn.IndexOf(item);
		}

		public void Insert(int index, T item) {
			// The server is written first and the client copy changed only after that call
			// returns, so a server error leaves the local list and its notifications untouched.
			if (Connection.State == System.Data.ConnectionState.Open) {
				srvColn.SetOrInsertAt(index, item, typeId, false);
			}
			else if (!Connection.LocalAccessAtDisconnect) {
				Connection.ExceptionIfNotOpen();
			}

			clientColn.Insert(index, item);
			OnPropertyChanged(CountString);
			// "Item[]" is the property name that binding uses for the indexer, so bound views
			// re-read items as well as Count.
			OnPropertyChanged(IndexerName);
			OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
			IsModified = true;
		}

		public void RemoveAt(int index) {
			T oldItem = default(T);

			// Retrieve the old item for use in the CollectionChanged event only if someone will actually listen to that event
			if (this.CollectionChanged != null) {
				oldItem = this[index];
			}

			if (Connection.State == System.Data.ConnectionState.Open) {
				srvColn.RemoveAt(index);
			}
			else if (!Connection.LocalAccessAtDisconnect) {
				Connection.ExceptionIfNotOpen();
			}

			clientColn.RemoveAt(index);
			OnPropertyChanged(CountString);
			OnPropertyChanged(IndexerName);
			OnCollectionChanged(NotifyCollectionChangedAction.Remove, oldItem, index);
			IsModified = true;
		}

		public T this[int index] {
			get {
				SyncIfConnected();
				return clientColn[index];
			}
			set {
				T oldItem = default(T);

				// Retrieve the old item for use in the CollectionChanged event only if someone will actually listen to that event
				if (this.CollectionChanged != null) {
					oldItem = this[index];
				}

				if (Connection.State == System.Data.ConnectionState.Open) {
					srvColn.SetOrInsertAt(index, value, typeId, true);
				}
				else if (!Connection.LocalAccessAtDisconnect) {
					Connection.ExceptionIfNotOpen();
				}

				clientColn[index] = value;
				// Replacing an item leaves Count unchanged, so only the indexer change is raised.
				OnPropertyChanged(IndexerName);
				OnCollectionChanged(NotifyCollectionChangedAction.Replace, oldItem, value, index);
				IsModified = true;
			}
		}

		//---------------------------------------------------------------------
		// ICollection<T> implementation
		//---------------------------------------------------------------------

		public void Add(T item) {
			if (Connection.State == System.Data.ConnectionState.Open) {
				// Appending is an insert at the current client count, which after the 1-based
				// shift is one past the last server key; this assumes the client copy has the same
				// length as the server list.
				srvColn.SetOrInsertAt(clientColn.Count, item, typeId, false);
			}
			else if (!Connection.LocalAccessAtDisconnect) {
				Connection.ExceptionIfNotOpen();
			}

			clientColn.Add(item);
			OnPropertyChanged(CountString);
			OnPropertyChanged(IndexerName);
			OnCollectionChanged(NotifyCollectionChangedAction.Add, item);
			IsModified = true;
		}

		public void Clear() {
			if (Connection.State == System.Data.ConnectionState.Open) {
				srvColn.Clear();
			}
			else if (!Connection.LocalAccessAtDisconnect) {
				Connection.ExceptionIfNotOpen();
			}

			clientColn.Clear();
			// A Reset event is raised here instead of Remove, and OnCollectionReset also announces
			// Count and the indexer.
			OnCollectionReset();
			IsModified = true;
		}

		public bool Contains(T item) {
			SyncIfConnected();
			return clientColn.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex) {
			SyncIfConnected();
			clientColn.CopyTo(array, arrayIndex);
		}

		public int Count {
			get { SyncIfConnected(); return clientColn.Count; }
		}

		public bool IsReadOnly {
			get { return false; }
		}

		/// <summary>
		/// Only the first equal item is removed, and server removal goes through RemoveAt by index.
		/// </summary>
		public bool Remove(T item) {
			int index = IndexOf(item);
			if (index >= 0) {
				RemoveAt(index);
				return true;
			}
			else {
				return false;
			}
		}

		//---------------------------------------------------------------------
		// IEnumerable<T> implementation
		//---------------------------------------------------------------------

		public IEnumerator<T> GetEnumerator() {
			SyncIfConnected();
			return clientColn.GetEnumerator();
		}

		//---------------------------------------------------------------------
		// IEnumerable implementation
		//---------------------------------------------------------------------

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			SyncIfConnected();
			return clientColn.GetEnumerator();
		}

		//---------------------------------------------------------------------
		// Property change notification methods
		//---------------------------------------------------------------------

		private void OnPropertyChanged(String propName) {
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
			}
		}

		private void OnCollectionChanged(NotifyCollectionChangedAction action, Object item, int index) {
			if (this.CollectionChanged != null) {
				this.CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, item, index));
			}
		}

		private void OnCollectionChanged(NotifyCollectionChangedAction action, Object item, int index, int oldIndex) {
			if (this.CollectionChanged != null) {
				this.CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, item, index, oldIndex));
			}
		}

		/// <summary>
		/// The event argument order is new item, then old item, the reverse of this method's
		/// parameters.
		/// </summary>
		private void OnCollectionChanged(NotifyCollectionChangedAction action, Object oldItem, Object newItem, int index) {
			if (this.CollectionChanged != null) {
				this.CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, newItem, oldItem, index));
			}
		}

		private void OnCollectionChanged(NotifyCollectionChangedAction action, Object newItem) {
			if (this.CollectionChanged != null) {
				this.CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, newItem));
			}
		}

		// Method called when the collection is being replaced. This happens when sync
		// is used to bring the client list up-to-date with a modified one that already
		// exists on the server.
		internal void OnCollectionReset() {
			OnPropertyChanged(CountString);
			OnPropertyChanged(IndexerName);
			if (this.CollectionChanged != null) {
				this.CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}

		public override string ToString() {
			return srvColn.ToString();
		}
	}

	/// <summary>
	/// Represents a dynamically sized collection of integers
	/// </summary>
	public class CacheListOfIntegers : CacheListOfDT<Int64?> {
		internal CacheListOfIntegers() : base(ClientTypeId.tInt) { }
	}

	/// <summary>
	/// Represents a dynamically sized collection of doubles
	/// </summary>
	public class CacheListOfDoubles : CacheListOfDT<Double?> {
		internal CacheListOfDoubles() : base(ClientTypeId.tDouble) { }
	}

	/// <summary>
	/// Represents a dynamically sized collection of byte arrays
	/// </summary>
	public class CacheListOfBinaries : CacheListOfDT<Byte[]> {
		internal CacheListOfBinaries() : base(ClientTypeId.tBinary) { }
	}

	/// <summary>
	/// Represents a dynamically sized collection of strings
	/// </summary>
	public class CacheListOfStrings : CacheListOfDT<String> {
		internal CacheListOfStrings() : base(ClientTypeId.tString) { }
		internal CacheListOfStrings(CacheConnection conn, String srvClassName)
			: base(conn, ClientTypeId.tString, srvClassName) { }
	}

	/// <summary>
	/// Represents a dynamically sized collection of data types.
	/// </summary>
	public class CacheListOfDataTypes : CacheListOfStrings {
		// Added to such that strongly typed collections 
		// (CacheListOfStatuses) can be created with the 
		// generic ListOfDataTypes.
		/// <summary>
		/// Creates an empty collection of Data Types
		/// </summary>
		/// <param name="conn">The CacheConnection that the collection is associated with</param>
		public CacheListOfDataTypes(CacheConnection conn)
			: base(conn, "%Library.ListOfDataTypes") { }

		/// <summary>
		/// Creates an empty collection of Data Types
		/// </summary>
		public CacheListOfDataTypes() : base() { }
	}

	/// <summary>
	/// Represents a dynamically sized collection of statuses
	/// </summary>
	public class CacheListOfStatuses : CacheListOfDT<CacheStatus> {
		internal CacheListOfStatuses() : base(ClientTypeId.tStatus) { }
	}


	/// <summary>
	/// Represents a dynamically sized collection of times
	/// </summary>
	public class CacheListOfTimes : CacheListOfDT<CacheTime> {
		internal CacheListOfTimes() : base(ClientTypeId.tTime) { }
	}

	/// <summary>
	/// Represents a dynamically sized collection of dates
	/// </summary>
	public class CacheListOfDates : CacheListOfDT<CacheDate> {
		internal CacheListOfDates() : base(ClientTypeId.tDate) { }
	}

	/// <summary>
	/// Represents a dynamically sized collection of mv dates
	/// </summary>
	public class CacheListOfMVDates : CacheListOfDT<CacheDate> {
		internal CacheListOfMVDates() : base(ClientTypeId.tMVDate) { }
	}

	/// <summary>
	/// Represents a dynamically sized collection of datetimes
	/// </summary>
	public class CacheListOfDateTimes : CacheListOfDT<DateTime?> {
		internal CacheListOfDateTimes() : base(ClientTypeId.tTimeStamp) { }
	}

	/// <summary>
	/// Represents a dynamically sized collection of booleans
	/// </summary>
	public class CacheListOfBooleans : CacheListOfDT<Boolean?> {
		internal CacheListOfBooleans() : base(ClientTypeId.tBool) { }
	}

	/// <summary>
	/// Represents a dynamically sized collection of currency
	/// </summary>
	public class CacheListOfCurrency : CacheListOfDT<Decimal?> {
		internal CacheListOfCurrency() : base(ClientTypeId.tCurrency) { }
	}

	/// <summary>
	/// Represents a dynamically sized collection of decimals
	/// </summary>
	public class CacheListOfDecimals : CacheListOfDT<Decimal?> {
		internal CacheListOfDecimals() : base(ClientTypeId.tDecimal) { }
	}

	/// <summary>
	/// Represents a dynamically sized collection of lists
	/// </summary>
	public class CacheListOfSysLists : CacheListOfDT<CacheSysList> {
		internal CacheListOfSysLists() : base(ClientTypeId.tList) { }
	}
}
