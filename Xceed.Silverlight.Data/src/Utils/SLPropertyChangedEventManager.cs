/*
 * Forwards PropertyChanged events from INotifyPropertyChanged sources to ISLWeakEventListener
 * objects through one shared SLWeakEventManager. The static constructor creates and registers that
 * instance under this type before any static method uses it. AddListener and RemoveListener pass
 * their arguments to the base class. The StartListening and StopListening overrides attach and
 * detach a handler on a source, and that handler passes each event to DeliverEvent.
 */
using System.ComponentModel;

namespace Xceed.Silverlight.Data.Utils
{
	internal sealed class SLPropertyChangedEventManager : SLWeakEventManager
	{
		#region static members

		/// <summary>
		/// The one instance, set by the static constructor; every static method and the event
		/// handler go through it.
		/// </summary>
		private static SLPropertyChangedEventManager Instance = null;

		#endregion

		#region Static constructor

		static SLPropertyChangedEventManager()
		{
			if( Instance == null )
			{
				Instance = new SLPropertyChangedEventManager();
				SLWeakEventManager.SetCurrentManager( typeof( SLPropertyChangedEventManager ), Instance );
			}
		}

		#endregion

		#region Private constructor
		private SLPropertyChangedEventManager()
		{
		}
		#endregion

		#region public methods
		public static void AddListener( INotifyPropertyChanged source, ISLWeakEventListener listener )
		{
			Instance.AddListenerProtected( source, listener );
		}

		public static void RemoveListener( INotifyPropertyChanged source, ISLWeakEventListener listener )
		{
			Instance.RemoveListenerProtected( source, listener );
		}
	    #endregion

		protected override void StartListening( object source )
		{
			INotifyPropertyChanged typedSource = ( INotifyPropertyChanged )source;
			typedSource.PropertyChanged += new PropertyChangedEventHandler( OnPropertyChanged );
		}

		protected override void StopListening( object source )
		{
			INotifyPropertyChanged typedSource = ( INotifyPropertyChanged )source;
			// A new delegate still unsubscribes, because delegates are equal when their target and
			// method match.
			typedSource.PropertyChanged -= new PropertyChangedEventHandler( OnPropertyChanged );
		}

		private void OnPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			Instance.DeliverEvent( sender, e );
		}
	}
}
