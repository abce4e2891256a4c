/*
 * Forwards CollectionChanged events from INotifyCollectionChanged sources to ISLWeakEventListener
 * objects through one shared SLWeakEventManager. The static constructor creates that instance and
 * registers it under this type before any static method uses it. AddListener and RemoveListener
 * pass their arguments to the base class. The StartListening and StopListening overrides attach
 * and detach a handler on a source, and that handler passes each event to DeliverEvent.
 */
using System.Collections.Specialized;

namespace Xceed.Silverlight.Data.Utils
{
	internal sealed class SLCollectionChangedEventManager : SLWeakEventManager
	{
		#region static members

		/// <summary>
		/// The one instance, set by the static constructor; every static method and the event
		/// handler go through it.
		/// </summary>
		private static SLCollectionChangedEventManager Instance = null;

		#endregion

		#region Static constructor

		static SLCollectionChangedEventManager()
		{
			if( Instance == null )
			{
				Instance = new SLCollectionChangedEventManager();
				SLWeakEventManager.SetCurrentManager( typeof( SLCollectionChangedEventManager ), Instance );
			}
		}

		#endregion

		#region Private constructor
		private SLCollectionChangedEventManager()
		{
		}
		#endregion

		#region public methods
		public static void AddListener( INotifyCollectionChanged source, ISLWeakEventListener listener )
		{
			Instance.AddListenerProtected( source, listener );
		}

		public static void RemoveListener( INotifyCollectionChanged source, ISLWeakEventListener listener )
		{
			Instance.RemoveListenerProtected( source, listener );
		}
	    #endregion

		protected override void StartListening( object source )
		{
			// The cast throws if the source is not an INotifyCollectionChanged; AddListener's
			// parameter type keeps sources to that interface.
			INotifyCollectionChanged typedSource = ( INotifyCollectionChanged )source;
			typedSource.CollectionChanged += new NotifyCollectionChangedEventHandler( OnCollectionChanged );
		}

		protected override void StopListening( object source )
		{
			INotifyCollectionChanged typedSource = ( INotifyCollectionChanged )source;
			// A new delegate still unsubscribes, because delegates are equal when their target and
			// method match.
			typedSource.CollectionChanged -= new NotifyCollectionChangedEventHandler( OnCollectionChanged );
		}

		private void OnCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			Instance.DeliverEvent( sender, e );
		}
	}
}
