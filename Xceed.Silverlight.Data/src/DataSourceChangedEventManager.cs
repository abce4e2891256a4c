/*
 * Forwards DataSourceChanged events from INotifyDataSourceChanged sources to ISLWeakEventListener
 * objects through one shared SLWeakEventManager. The static constructor creates that instance and
 * registers it under this type, so it exists before AddListener or RemoveListener first run. Both
 * pass their arguments to the base class. The StartListening and StopListening overrides attach
 * and detach a handler on a source, and that handler passes each event to DeliverEvent.
 */
using System;
using Xceed.Silverlight.Data.Utils;


namespace Xceed.Silverlight.Data
{
	internal class DataSourceChangedEventManager : SLWeakEventManager
	{

		#region static members

		/// <summary>
		/// The one instance; every static method and the event handler go through it.
		/// </summary>
		private static DataSourceChangedEventManager Instance = null;

		#endregion

		#region Static constructor

		static DataSourceChangedEventManager()
		{
			if( Instance == null )
			{
				Instance = new DataSourceChangedEventManager();
				SLWeakEventManager.SetCurrentManager( typeof( DataSourceChangedEventManager ), Instance );
			}
		}

		#endregion

		#region Private constructor
		private DataSourceChangedEventManager()
		{
		}
		#endregion
		
		#region Public methods
		public static void AddListener( INotifyDataSourceChanged source, ISLWeakEventListener listener )
		{
			Instance.AddListenerProtected( source, listener );
		}

		public static void RemoveListener( INotifyDataSourceChanged source, ISLWeakEventListener listener )
		{
			Instance.RemoveListenerProtected( source, listener );
		}
		#endregion

		protected override void StartListening( object source )
		{
			INotifyDataSourceChanged typedSource = ( INotifyDataSourceChanged )source;
			typedSource.DataSourceChanged += new EventHandler<DataSourceChangedEventArgs>( OnDataSourceChanged );
		}

		protected override void StopListening( object source )
		{
			INotifyDataSourceChanged typedSource = ( INotifyDataSourceChanged )source;
			// A new delegate still unsubscribes, because delegates are equal when their target and
			// method match.
			typedSource.DataSourceChanged -= new EventHandler<DataSourceChangedEventArgs>( OnDataSourceChanged );
		}

		private void OnDataSourceChanged( object sender, DataSourceChangedEventArgs e )
		{
			Instance.DeliverEvent( sender, e );
		}

	}
}
