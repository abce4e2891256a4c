using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CompatibilityUtils = Xceed.Silverlight.Compatibility.CompatibilityUtils;
using System.Windows.Input;

namespace Xceed.Silverlight.DragDrop
{
	/// <summary>
	/// Process-wide singleton that tracks one drag at a time. PrepareDrag hooks mouse events on the
	/// element, the drag begins once the mouse moves far enough, and it ends on button release,
	/// capture loss or CancelDrag.
	/// </summary>
	public sealed class DragDropManager
	{
		// This DragDropManager is a singleton. We expose it through the static property "Instance" :
		private DragDropContext m_dragContext;
		private static DragDropManager SingletonInstance;

		/// <summary>
		/// Weak so the manager never keeps a removed drop target alive. Readers must handle a
		/// collected target.
		/// </summary>
		private WeakReference m_draggedOverReference;
		private bool m_isDragActive;
		/// <summary>
		/// In root coordinates (GetPosition(null)). Move positions are compared against it to
		/// decide when the drag begins.
		/// </summary>
		private System.Windows.Point m_mouseLeftButtonDownLocation;
		/// <summary>
		/// Also in root coordinates. It is the base for the per-move delta passed to DragMove.
		/// </summary>
		private System.Windows.Point m_lastMousePosition;

		//The Popup that displays a custom cursor.
		private System.Windows.Controls.Primitives.Popup m_customCursorPopup = new System.Windows.Controls.Primitives.Popup();		
		private System.Windows.DataTemplate m_noDropCursorTemplate;
		private System.Windows.Input.Cursor m_previousCursor;

		#region Private Constructors
		private DragDropManager()
		{
			ContentPresenter cp = new ContentPresenter();
			cp.SetBinding( ContentPresenter.ContentTemplateProperty, new System.Windows.Data.Binding() );
			// The popup always hosts this one ContentPresenter. UpdateCursor and CleanDrag both
			// swap its template.
			m_customCursorPopup.Child = cp;

			//Creates a DataTemplate for the 'NoDrop' cursor. From http://msdn.microsoft.com/en-us/library/system.windows.input.cursors.no.aspx.
			string noDropTemplateString = @"<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' >" +
				@"<Canvas Width='16' Height='16'><Path Data='F1 M 8.000,12.950 C 7.063,12.950 6.195,12.675 5.447,12.221 L 12.222,5.447 " +
				@"C 12.675,6.195 12.950,7.062 12.950,8.000 C 12.950,10.733 10.733,12.950 8.000,12.950 Z M 3.050,8.000 C 3.050,5.266 5.267,3.050 8.000,3.050 " +
				@"C 8.839,3.050 9.617,3.278 10.310,3.646 L 3.646,10.310 C 3.278,9.617 3.050,8.839 3.050,8.000 Z M 8.000,0.000 C 3.582,0.000 0.000,3.582 0.000,8.000 " +
				@"C 0.000,9.687 0.525,11.250 1.417,12.540 L 1.415,12.541 L 1.424,12.550 C 2.868,14.633 5.273,16.000 8.000,16.000 C 12.418,16.000 16.000,12.418 16.000,8.000 " +
				@"C 16.000,3.582 12.418,0.000 8.000,0.000 Z'><Path.Fill><LinearGradientBrush MappingMode='Absolute' StartPoint='0,8' EndPoint='16,8'><GradientStop Offset='0' Color='red'/>" +
				@"<GradientStop Offset='1' Color='#FF850000'/></LinearGradientBrush></Path.Fill></Path></Canvas></DataTemplate>";

			// Parsed once per manager. It is drawn for the No cursor when no custom template is
			// given.
			m_noDropCursorTemplate = (CompatibilityUtils.XamlParse( noDropTemplateString ) as DataTemplate);
		}
		#endregion

		// This method returns the current DragDropContext for the current drag drop operation. It will
		// return null when there is no drag drop operation in progress.
		public static DragDropContext CurrentDragDropContext
		{
			get
			{
				// Reads the field rather than Instance, so querying never creates the singleton.
				// Returns null before any manager exists and between drags.
				DragDropManager manager = DragDropManager.SingletonInstance;
				if( ( manager != null ) && ( manager.m_isDragActive == true ) )
					return manager.m_dragContext;
				else
					return null;
			}
		}

		#region Internal Properties

		// Called from anywhere that needs to talk to us.
		internal static DragDropManager Instance
		{
			// Creation is not locked, so call this only from the UI thread, like the rest of this
			// class.
			get
			{
				// The singleton is constructed by the first guy that requests it.
				if( DragDropManager.SingletonInstance == null )
					DragDropManager.SingletonInstance = new DragDropManager();

				return DragDropManager.SingletonInstance;
			}
		}

		// A reference to the currently dragged over UIElement that implements IDropTarget.
		internal static IDropTarget DraggedOverReference
		{
			get
			{
				// Null when nothing is tracked or the target was collected. If the target is
				// collected after the IsAlive check, the as-cast still yields null.
				if( ( DragDropManager.Instance.m_draggedOverReference != null )
					&& ( DragDropManager.Instance.m_draggedOverReference.IsAlive == true ) )
				{
					return DragDropManager.Instance.m_draggedOverReference.Target as IDropTarget;
				}
				else
				{
					return null;
				}
			}
		}

		// A bool to show if an element is being dragged on screen.
		internal static bool IsDragActive
		{
			get
			{
				return DragDropManager.Instance.m_isDragActive;
			}
		}

		/// <summary>
		/// Returns <b>true</b> if the original element being dragged remains in the visual tree while being dragged;
		/// otherwise, <b>false</b>.
		/// </summary>
		public static bool IsDraggedElementConfigurationPreserved
		{
			get
			{
				// Backed by a static setting on DragDropAdornerManager, so it applies to every
				// drag, not to one context.
				return DragDropAdornerManager.IsDraggedElementConfigurationPreserved;
			}
			set
			{
				DragDropAdornerManager.IsDraggedElementConfigurationPreserved = value;
			}
		}

		#endregion Internal Properties

		/// <summary>
		/// Call from the element's left-button-down handler. This only arms the drag: nothing is
		/// raised until the mouse moves past the drag threshold.
		/// </summary>
		public static void PrepareDrag( DragDropContext dragContext, System.Windows.Input.MouseButtonEventArgs e )
		{
			DragDropManager.Instance.PrepareDragWorker( dragContext, e );
		}

		// This method cancels any drag operation that is currently active.
		public static void CancelDrag()
		{
			DragDropManager.Instance.CancelDragCore();
		}

		// This method pauses any drag operation that is currently active.
		public static void PauseDrag()
		{
			DragDropManager.Instance.PauseDragCore();
		}

		// This method resumes any drag operation that is currently paused.
		public static void ResumeDrag()
		{
			DragDropManager.Instance.ResumeDragCore();
		}

		#region Drag 'n Drop Management

		#region Private Methods
		/// <summary>
		/// Throws if the context, its DraggedElement or the event args are null, or if a drag is
		/// already active.
		/// </summary>
		private void PrepareDragWorker( DragDropContext dragContext, MouseButtonEventArgs e )
		{
			if( dragContext == null )
				throw new ArgumentNullException( "dragContext" );

			this.m_dragContext = dragContext;

			// We cannot drag and drop other elements while dragging an element.
			if( m_isDragActive )
				throw new System.InvalidOperationException( "An attempt was made to drag an element while one is already being dragged." );

			UIElement dragSource = m_dragContext.DraggedElement;
			if( dragSource == null )
				throw new ArgumentException( "The dragContext's DraggedElement cannot be null." );

			if( e == null )
				throw new System.ArgumentNullException( "e" );

			// Register events on the mouse up/move, so that we can detect when we should drop the drag source
			// as well as when to start the drag drop operation :
			dragSource.MouseMove += new MouseEventHandler( OnDraggedElementMouseMove );
			// Every handler added here is removed in CleanDrag with the same methods. Otherwise
			// handlers would pile up across drags.
			dragSource.MouseLeftButtonUp += new MouseButtonEventHandler( OnDraggedElementMouseLeftButtonUp );
			dragSource.MouseEnter += new MouseEventHandler( OnDraggedElementMouseEnter );
			dragSource.MouseLeave += new MouseEventHandler( OnDraggedElementMouseLeave );
			dragSource.LostMouseCapture += new MouseEventHandler( OnDraggedElementLostMouseCapture );

			// We record this, so that we know when to really start the drag (when the user actually moves the mouse) :
			m_mouseLeftButtonDownLocation = e.GetPosition( null );
			// Press point inside the dragged element. A press at root (110,54) on an element
			// placed at (100,50) gives (10,4).
			dragContext.MouseOffset = e.GetPosition( dragSource as UIElement ); // element-local

			// We want this to be 'real mouse coordinates' not element-relative :
			m_lastMousePosition = m_mouseLeftButtonDownLocation;
		}

		//Prepares the DropTarget for a DragEnter.
		private void InvokeDragEnter( IDropTarget dropTarget )
		{
			// All four Invoke helpers ignore a null target, so callers can pass a collected or
			// non-target reference directly.
			if( dropTarget == null )
				return;

			dropTarget.DragEnter( m_dragContext );
		}

		//Prepares the DropTarget for a DragLeave.
		private void InvokeDragLeave( IDropTarget dropTarget )
		{
			if( dropTarget == null )
				return;

			dropTarget.DragLeave( m_dragContext );
		}

		//Prepares the DropTarget for a DragOver.
		private void InvokeDragOver( IDropTarget dropTarget, Point mousePosition )
		{
			if( dropTarget == null )
				return;

			dropTarget.DragOver( m_dragContext, mousePosition );
		}

		//Prepares the DropTarget for a DragDrop.
		private void InvokeDragDrop( IDropTarget dropTarget )
		{
			if( dropTarget == null )
				return;

			dropTarget.Drop( m_dragContext );
		}

		//Begins a drag drop operation.
		private void BeginDrag()
		{
			//If a drag operation is already in progress, just leave.
			if( m_isDragActive )
				return;

			//Given user and implementation code the chance to cancel the drag operation.
			DragDropCancelEventArgs args = new DragDropCancelEventArgs( this.m_dragContext );
			// If a handler cancels, nothing is frozen or captured, and the next mouse move past
			// the threshold raises DragStarting again.
			this.m_dragContext.OnDragStarting( args );
			if( args.Cancel )
				return;

			//Prevents any changes being made to the DragDropContext after a drag operation
			// has successfully started.
			m_dragContext.FreezeDragContext();

			// LastMouseMoveEventArgs, used for the adorner below, is always set by
			// OnDraggedElementMouseMove before it calls BeginDrag.
			FrameworkElement draggedElement = m_dragContext.DraggedElement;

			m_isDragActive = true;
			// The element's own cursor is saved so CleanDrag can restore it.
			m_previousCursor = draggedElement.Cursor;

			//In most cases, CaptureMouse will work... far from all, though...
			//When the user scrolls with the mousewheel, for example, the element can lose mouse capture, resulting in no mouse events forever.
			//That means that the drag would never stop... very bad.
			//Still, if we can get capture without any exceptions occuring, we call it, otherwise, - BAM - we can't drag.
			//It is a tradeoff... no drag or drags that might never stop until the next scroll.
			if( draggedElement.CaptureMouse() == false )
			{
				//We cannot get capture. No drag to be made.
				m_isDragActive = false;
				// Failed capture leaves the handlers hooked, so a later move retries BeginDrag.
				m_previousCursor = null;
				return;
			}
			else
			{
				//We can go forth !

				DragDropAdornerManager.PrepareAdorner( m_dragContext, m_dragContext.LastMouseMoveEventArgs );
				draggedElement.Cursor = System.Windows.Input.Cursors.Hand;
				m_dragContext.OnDragStarted();
			}
		}

		//Stop a drag drop operation.
		private void EndDrag()
		{
			if( m_isDragActive == true )
			{
				// m_isDragActive is checked again after Drop because a handler may call
				// CancelDrag. That clears the context and already raises DragAborted.
				if( this.DropOnTarget() == true )
				{
					// Tell the source and target that the drop was done.
					//In case the person cancels the DragDrop operation on the Completed event.
					if( m_isDragActive == true )
						m_dragContext.OnDragCompleted( new DragDropEventArgs( m_dragContext ) );
				}
				else
				{
					// Tell the source that the drag was aborted.
					if( m_isDragActive == true )
						m_dragContext.OnDragAborted( new DragDropEventArgs( m_dragContext ) );
				}
			}

			// Runs on both paths and copes with a context already cleared by a cancel inside the
			// callbacks above.
			CleanDrag();
		}

		//Does a drop on the current target.
		private bool DropOnTarget()
		{
			//Nothing can be dragged or a drag operation was not started, get out.
			if( ( m_isDragActive == false ) || ( m_draggedOverReference == null ) )
				return false;

			// A collected target or a non-target counts as no drop, which leads to DragAborted.
			IDropTarget dropTarget = m_draggedOverReference.Target as IDropTarget;
			if( dropTarget == null )
				return false;

			//Check if the drop target accept the drop.
			bool canDrop = dropTarget.CanDropElement( m_dragContext );
			// CanDropElement is asked again at release, so a target can still refuse after
			// accepting during DragOver.
			if( canDrop == true )
				this.InvokeDragDrop( dropTarget );

			return canDrop;
		}

		/// <summary>
		/// Returns to the idle state. It can run more than once per drag; a later call finds a null
		/// context and only resets fields.
		/// </summary>
		private void CleanDrag()
		{
			if( m_dragContext != null )
			{
				//Removes all events from the OriginalSource.
				FrameworkElement draggedElement = m_dragContext.DraggedElement;
				// A new delegate for the same instance method detaches the one added in
				// PrepareDragWorker, because delegates compare by target and method.
				draggedElement.MouseMove -= new MouseEventHandler( OnDraggedElementMouseMove );
				draggedElement.MouseLeftButtonUp -= new MouseButtonEventHandler( OnDraggedElementMouseLeftButtonUp );
				draggedElement.MouseEnter -= new MouseEventHandler( OnDraggedElementMouseEnter );
				draggedElement.MouseLeave -= new MouseEventHandler( OnDraggedElementMouseLeave );
				draggedElement.LostMouseCapture -= new MouseEventHandler( OnDraggedElementLostMouseCapture );

				// Capture is only taken once the drag becomes active, so it is released only then.
				if( m_isDragActive == true )
				{
					//Cease the capture for the mouse if one was being done.
					draggedElement.ReleaseMouseCapture();
					draggedElement.Cursor = m_previousCursor;
				}
			}

			//Close the DragDropAdorner
			DragDropAdornerManager.HideAdorner();

			//Clear all fields.
			m_previousCursor = null;
			m_customCursorPopup.IsOpen = false;
			m_draggedOverReference = null;
			m_isDragActive = false;
			m_dragContext = null;
			m_lastMousePosition = new System.Windows.Point();
			m_mouseLeftButtonDownLocation = new System.Windows.Point();

			//Disconnect the Template from the m_cursorPopup, Single Instance.
			ContentPresenter cp = m_customCursorPopup.Child as ContentPresenter;
			// The child is always the presenter created in the constructor, so the cast does not
			// yield null.
			cp.ContentTemplate = null;

		}

		//Cancel a drag drop operation.
		private void CancelDragCore()
		{
			// DragAborted is raised only for an active drag. A prepared but unstarted drag is
			// cleaned up silently.
			if( m_isDragActive == true )
				m_dragContext.OnDragAborted( new DragDropEventArgs( m_dragContext ) );

			CleanDrag();
		}

		//Pause a drag drop operation.
		private void PauseDragCore()
		{
			// Pause and resume only raise events. Mouse capture and hit-testing carry on
			// unchanged.
			if( m_isDragActive == true )
				m_dragContext.OnDragPaused( new DragDropEventArgs( m_dragContext ) );
		}

		//Resume a paused drag drop operation.
		private void ResumeDragCore()
		{
			if( m_isDragActive == true )
				m_dragContext.OnDragResumed( new DragDropEventArgs( m_dragContext ) );
		}

		/// <summary>
		/// mouseLocation is in root coordinates and places the popup's top-left corner at the
		/// pointer.
		/// </summary>
		private void UpdateCursor( System.Windows.Point mouseLocation, DragDropCursor cursor, System.Windows.DataTemplate customCursorTemplate )
		{
			bool isCustomCursor = false;

			FrameworkElement draggedElement = m_dragContext.DraggedElement;
			if( draggedElement == null )
				return;

			//Modify the Popup that displays the custom cursor.
			switch( cursor )
			{
				case DragDropCursor.Arrow: draggedElement.Cursor = System.Windows.Input.Cursors.Arrow; break;
				case DragDropCursor.Hand: draggedElement.Cursor = System.Windows.Input.Cursors.Hand; break;
				case DragDropCursor.IBeam: draggedElement.Cursor = System.Windows.Input.Cursors.IBeam; break;
				case DragDropCursor.None: draggedElement.Cursor = System.Windows.Input.Cursors.None; break;
				case DragDropCursor.SizeNS: draggedElement.Cursor = System.Windows.Input.Cursors.SizeNS; break;
				case DragDropCursor.SizeWE: draggedElement.Cursor = System.Windows.Input.Cursors.SizeWE; break;
				case DragDropCursor.Wait: draggedElement.Cursor = System.Windows.Input.Cursors.Wait; break;
				case DragDropCursor.Eraser: draggedElement.Cursor = System.Windows.Input.Cursors.Eraser; break;
				// No and Custom hide the system cursor and draw the popup instead. No falls back
				// to the built-in template when none is given.
				case DragDropCursor.No:
					draggedElement.Cursor = System.Windows.Input.Cursors.None;
					isCustomCursor = true;
					if( customCursorTemplate == null )
						customCursorTemplate = m_noDropCursorTemplate;
					break;

				case DragDropCursor.Stylus: draggedElement.Cursor = System.Windows.Input.Cursors.Stylus; break;
				case DragDropCursor.Custom:
					draggedElement.Cursor = System.Windows.Input.Cursors.None;
					isCustomCursor = true;
					break;

				default:
					draggedElement.Cursor = System.Windows.Input.Cursors.Arrow;
					break;
			}

			//Display a custom cursor, if need be.
			m_customCursorPopup.IsOpen = isCustomCursor;
			if( isCustomCursor == true )
			{
				ContentPresenter cp = m_customCursorPopup.Child as ContentPresenter;
				if( cp != null )
				{
					cp.ContentTemplate = customCursorTemplate;
				}

				m_customCursorPopup.VerticalOffset = mouseLocation.Y;
				m_customCursorPopup.HorizontalOffset = mouseLocation.X;
			}
		}

		// Element Events overrides :
		private void OnDraggedElementMouseMove( object sender, System.Windows.Input.MouseEventArgs e )
		{
			// Keep track of some event args...
			m_dragContext.LastMouseMoveEventArgs = e;

			// If we are not dragging an element, check to see if we should start dragging one :
			if( m_isDragActive == false )
			{
				// Root coordinates, to match m_mouseLeftButtonDownLocation.
				System.Windows.Point currentMouseLocation = e.GetPosition( null );
				if( DragDropHelper.IsMouseMoveDrag( m_mouseLeftButtonDownLocation, currentMouseLocation ) == true )
				{
					this.BeginDrag();
				}
			}

			// A separate check rather than an else, so a drag that begins on this move is
			// hit-tested on the same move.
			if( m_isDragActive == true )
			{
				this.PerformDragOperationHitTest( e );
				DragDropAdornerManager.OnAdornedElementMouseMove( e );
			}
		}

		/// <summary>
		/// A release without a started drag still runs CleanDrag, which undoes PrepareDrag.
		/// </summary>
		private void OnDraggedElementMouseLeftButtonUp( object sender, System.Windows.Input.MouseButtonEventArgs e )
		{
			//Drag drop in progress ? Drop !
			if( m_isDragActive == true )
			{
				this.EndDrag();
			}
			//Otherwise, just clean out what needs to be.
			else
			{
				this.CleanDrag();
			}
		}

		/// <summary>
		/// Entering or leaving before the drag starts abandons it. Once the drag is active, leaving
		/// is allowed because the mouse is captured.
		/// </summary>
		private void OnDraggedElementMouseEnter( object sender, System.Windows.Input.MouseEventArgs e )
		{
			if( m_isDragActive == false )
			{
				this.CleanDrag();
			}
		}

		private void OnDraggedElementMouseLeave( object sender, System.Windows.Input.MouseEventArgs e )
		{
			if( m_isDragActive == false )
			{
				this.CleanDrag();
			}
			// Can leave element, and still drag it around...
		}

		/// <summary>
		/// Losing capture, for example on a mouse-wheel scroll, aborts the drag. Without this no
		/// further mouse events arrive and the drag never ends.
		/// </summary>
		private void OnDraggedElementLostMouseCapture( object sender, MouseEventArgs e )
		{
			if( m_isDragActive == false )
				return;

			m_dragContext.OnDragAborted( new DragDropEventArgs( m_dragContext ) );
			CleanDrag();
		}

		private void PerformDragOperationHitTest( MouseEventArgs e )
		{
			//No dragging ? No Hit testing...
			if( this.m_isDragActive == false )
				return;

			//Call the actual Hit testing
			Func<UIElement, Point> getPoint = element => e.GetPosition( element ); //This is a Lambda statement, aka. An anonymous function.
			bool canDrop;
			// When no target is under the mouse, canDrop stays false and the previous target, if
			// any, receives DragLeave.
			if( HitTestDropTargets( getPoint, out canDrop ) == false )
			{
				//No drop target is under the mouse.
				//If one was dragged over, we need to signal the user that (s)he left its Drop surface..
				if( m_draggedOverReference != null )
				{
					InvokeDragLeave( m_draggedOverReference.Target as IDropTarget );
					m_draggedOverReference = null;
				}
			}

			if( m_isDragActive == false )
				return;

			//Drag (and hence drop) is still allowed, no need to do anything more...
			//Call the user's code on drag/dragover
			System.Windows.Point currentMousePosition = e.GetPosition( null );
			// Delta since the previous move, with X negated for RightToLeft. From last (100,50) to
			// now (110,47), LeftToRight gives (10,-3) and RightToLeft gives (-10,-3).
			System.Windows.Point currentMouseOffset = (
						m_dragContext.DraggedElement.FlowDirection == System.Windows.FlowDirection.LeftToRight
					? new System.Windows.Point( currentMousePosition.X - m_lastMousePosition.X, currentMousePosition.Y - m_lastMousePosition.Y )
					: new System.Windows.Point( m_lastMousePosition.X - currentMousePosition.X, currentMousePosition.Y - m_lastMousePosition.Y ) );

			// Compute current cursor.
			DragDropCursor cursor = m_dragContext.GetCursor( canDrop );
			DataTemplate customCursorTemplate = null;
			DragDropMoveEventArgs eargs = new DragDropMoveEventArgs( m_dragContext, currentMouseOffset, cursor );
			m_dragContext.OnDragMove( eargs );
			if( m_isDragActive == false )
				return;

			// DragMove handlers may replace the cursor through eargs.Cursor.
			if( eargs.Cursor != cursor )
			{
				cursor = eargs.Cursor;
			}

			// Only Custom asks the context for a template. No uses the built-in template inside
			// UpdateCursor.
			if( cursor == DragDropCursor.Custom )
			{
				customCursorTemplate = m_dragContext.GetCustomCursorTemplate( canDrop );
			}

			//Set the current mouse cursor.
			this.UpdateCursor( currentMousePosition, cursor, customCursorTemplate );

			// Updated last, so the next delta is measured from this move.
			m_lastMousePosition = currentMousePosition;
		}

		//Enumerate the possible targets for a drop operation.
		private bool HitTestDropTargets( Func<UIElement, Point> getRelativeLocation, out bool canDrop )
		{
			// Stays false unless a target is found and accepts the element.
			canDrop = false;

			bool done = false;
			// The hit-test uses the root-relative point and takes the first IDropTarget in the
			// results, which list the topmost element first.
			if( getRelativeLocation == null )
				return done;

			///Find elements under the mouse... filtering the ones that are not IDropTargets.
			IDropTarget mouseOverDropTarget = System.Windows.Media.VisualTreeHelper.FindElementsInHostCoordinates( getRelativeLocation( null ), System.Windows.Application.Current.RootVisual )
				 .FirstOrDefault( elem => ( elem is IDropTarget ) ) as IDropTarget;

			//If the element under the mouse does not implement IDropTarget, just leave, we'll just keep on waiting.
			if( mouseOverDropTarget == null )
				return false;

			//The code comes here when there is a drop target involved in a drag. So, the boolean is set to true.
			//Call the IDropTarget 'CanDropElementmethod
			bool canDropOnTarget = mouseOverDropTarget.CanDropElement( this.m_dragContext );
			canDrop |= canDropOnTarget; // If any item can be dropped, drop will be enabled.
			// On a change of target, the old one gets DragLeave first. The new one gets DragEnter
			// only if it accepts, but it is tracked either way.
			if( mouseOverDropTarget != DragDropManager.DraggedOverReference )
			{
				if( m_draggedOverReference != null )
				{
					this.InvokeDragLeave( DragDropManager.DraggedOverReference as IDropTarget );
				}

				m_draggedOverReference = new WeakReference( mouseOverDropTarget );

				// Enters the item only if if can be dropped on it.
				if( canDropOnTarget == true )
					this.InvokeDragEnter( mouseOverDropTarget );
			}

			// If can drop on anything, raise DropOver, which can disable canDrop.
			if( canDropOnTarget == true )
				this.InvokeDragOver( mouseOverDropTarget, getRelativeLocation( mouseOverDropTarget as UIElement ) );

			// True means a drop target was found, even one that refused the element.
			return true;
		}

		#endregion
		#endregion
	}

	//This object is sent to the user when a drag operation is made (DragDropManager->DroppableFlag->HitTest->IDropTarget->DragDrop.Event->DragDropContext->IDropTarget)
	public class DragDropMoveEventArgs : DragDropEventArgs
	{
		#region Constructors
		/// <summary>
		/// MousePosition carries the movement delta since the previous move, not an absolute
		/// position.
		/// </summary>
		internal DragDropMoveEventArgs( DragDropContext dragDropContext, System.Windows.Point mousePosition, DragDropCursor cursor )
			: base( dragDropContext )
		{
			MousePosition = mousePosition;
			Cursor = cursor;
		}
		#endregion

		#region Properties
		public Point MousePosition
		{
			get;
			private set;
		}

		/// <summary>
		/// Settable so DragMove handlers can change the cursor the manager shows.
		/// </summary>
		public DragDropCursor Cursor
		{
			get;
			set;
		}
		#endregion

	}
}
