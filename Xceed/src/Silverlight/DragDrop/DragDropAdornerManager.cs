/*
 * Shows a popup that follows the mouse during a drag, holding one ContentPresenter for the dragged
 * element and one for each displayed sibling, and defines the event argument types for drag and
 * drop events. One shared manager instance keeps the popup, the current drag context, the dragged
 * element and the last mouse position between calls. PrepareAdorner must run first: it captures
 * the mouse, places the popup over the dragged element, builds the presenters and fades them in.
 * OnAdornedElementMouseMove then moves the whole popup by each mouse delta. HideAdorner releases
 * capture and either fades the presenters out and clears them when the fade completes, or clears
 * them at once.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Xceed.Silverlight.Compatibility;

namespace Xceed.Silverlight.DragDrop
{
    #region DragDropAdornerManager class

    /// <summary>
    /// The static entry points forward to private workers on the single Instance, so every drag
    /// shares one popup and one current context.
    /// </summary>
    internal sealed class DragDropAdornerManager : DependencyObject
    {
        /// <summary>
        /// Created on the first read of Instance and never reset here.
        /// </summary>
        private static DragDropAdornerManager InstanceCache;

        /// <summary>
        /// Attached to each presenter: an image made from its dragged element by
        /// CompatibilityUtils.CreateImageFrom; ClearDraggedPopup clears it.
        /// </summary>
        internal static readonly DependencyProperty
          DraggedElementImageSourceProperty
            = DependencyProperty.RegisterAttached( "DraggedElementImageSource",
              typeof( ImageSource ),
              typeof( DragDropAdornerManager ), new PropertyMetadata( null ) );

        /// <summary>
        /// Attached to a presenter that an IProvideDraggedContentPresenter created, so
        /// ClearDraggedPopup can hand the presenter back to that provider for cleanup.
        /// </summary>
        internal static readonly DependencyProperty
          ContentPresenterProviderProperty
            = DependencyProperty.RegisterAttached( "ContentPresenterProvider",
              typeof( IProvideDraggedContentPresenter ),
              typeof( DragDropAdornerManager ), new PropertyMetadata( null ) );

        /// <summary>
        /// Kept so a running fade-out can be stopped when a new drag starts or another fade-out
        /// begins.
        /// </summary>
        private Storyboard m_fadeOutDraggedAdornersStoryboard;
        private DragDropContext m_dragContext;
        /// <summary>
        /// Created once and reused for every drag; its child is the canvas holding the presenters.
        /// </summary>
        private Popup m_draggedPopup;
        private FrameworkElement m_draggedElement;
        /// <summary>
        /// Mouse position relative to the application root (GetPosition(null)), recorded at the
        /// last prepare or move and used to compute move deltas.
        /// </summary>
        private Point m_LastMousePosition;

        public static DragDropAdornerManager Instance
        {
            get
            {
                if( InstanceCache == null )
                {
                    InstanceCache = new DragDropAdornerManager();
                }

                return InstanceCache;
            }
        }

        private DragDropAdornerManager()
        {
            // Until set otherwise, ClearDraggedPopup sets the configuration's ElementTemplate to
            // null at the end of each drag.
            this.IsDraggedElementConfigurationPreservedCore = false;
        }

        public static ImageSource GetDraggedElementImageSource( DependencyObject obj )
        {
            return ( ImageSource )obj.GetValue( DraggedElementImageSourceProperty );
        }
        internal static void SetDraggedElementImageSource( DependencyObject obj, ImageSource value )
        {
            obj.SetValue( DraggedElementImageSourceProperty, value );
        }

        public static IProvideDraggedContentPresenter GetContentPresenterProvider( DependencyObject obj )
        {
            return ( IProvideDraggedContentPresenter )obj.GetValue( ContentPresenterProviderProperty );
        }
        internal static void SetContentPresenterProvider( DependencyObject obj, IProvideDraggedContentPresenter value )
        {
            obj.SetValue( ContentPresenterProviderProperty, value );
        }

        /// <summary>
        /// When true, the ElementTemplate on the drag configuration survives the end of the drag
        /// instead of being set to null.
        /// </summary>
        internal static bool IsDraggedElementConfigurationPreserved
        {
            get
            {
                return Instance.IsDraggedElementConfigurationPreservedCore;
            }
            set
            {
                Instance.IsDraggedElementConfigurationPreservedCore = value;
            }
        }

        private bool IsDraggedElementConfigurationPreservedCore
        {
            get;
            set;
        }
        
        public static void PrepareAdorner( DragDropContext dragContext, MouseEventArgs e )
        {
            Instance.PrepareAdornerWorker( dragContext, e );
        }

        /// <summary>
        /// Order matters: the popup must exist before its offsets are set, earlier content must be
        /// cleared before the new canvas replaces it, and the fade-in needs the canvas in place to
        /// find the presenters.
        /// </summary>
        private void PrepareAdornerWorker( DragDropContext dragContext, MouseEventArgs e )
        {
            this.CreateDragDropContainer();

            DragDropContext previousDragContext = m_dragContext;
            m_dragContext = dragContext;
            m_draggedElement = dragContext.DraggedElement;

            // With no dragged element nothing is built and the mouse is not captured, though
            // m_dragContext already refers to the new context.
            if( m_draggedElement == null )
                return;

            UIElement elementRoot = this.GetElementRoot( dragContext, m_draggedElement );

            // Keeps mouse events going to the dragged element even after the cursor leaves it;
            // HideAdornerWorker releases the capture.
            m_draggedElement.CaptureMouse();
            DraggedElementConfiguration configuration = dragContext.Configuration;

            // Defaults to true when the context has no configuration, so the adorner then overlays
            // the element.
            bool positionAdornerRelativeToElement = true;

            if( configuration != null )
            {
                positionAdornerRelativeToElement = configuration.PositionAdornerRelativeToElement;
            }
            else
            {
                positionAdornerRelativeToElement = true;
            }

            // When the adorner position is relative to the element, this means that the adorner will perfectly
            // overlay the element.

            // If the adorner position is not relative to the element, then the mouse position reference to the dragged
            // element matters. By keeping this distance between the mouse position and the top-left corner of the
            // dragged element, we can keep the dragged element adorner position at a constant distance from
            // the mouse cursor.

            Point mousePositionReletiveToDraggedElement = positionAdornerRelativeToElement ? new Point() : e.GetPosition( m_draggedElement );
            
            // Mouse position in the root minus mouse position in the element gives the element's
            // top-left corner in root coordinates: a cursor at (150, 80) in the root and (20, 10)
            // in the element gives offsets (130, 70).
            m_draggedPopup.HorizontalOffset = e.GetPosition( elementRoot ).X - e.GetPosition( m_draggedElement ).X;
            m_draggedPopup.VerticalOffset = e.GetPosition( elementRoot ).Y - e.GetPosition( m_draggedElement ).Y;

            // Stored in the same root frame that OnAdornedElementMouseMoveWorker uses, so later
            // deltas line up.
            m_LastMousePosition = e.GetPosition( null );

            // Content left from an earlier drag, such as one still fading out, is removed at once
            // before the new canvas replaces it.
            if( this.GetDragDropContainerContent() != null )
            {
                if( m_fadeOutDraggedAdornersStoryboard != null )
                    m_fadeOutDraggedAdornersStoryboard.Stop();

                //No fading when dragging.  Don't know why this is the case, but it only works this way
                m_dragContext = previousDragContext;
                // The earlier context is put back only for this call so that its ElementTemplate
                // is the one reset; ClearDraggedPopup sets m_dragContext to null, hence the
                // reassignment after it.
                this.ClearDraggedPopup();
                m_dragContext = dragContext;
            }

            //Create a root for the dragged popup
            DragDropCanvas dragDropPopupRoot = new DragDropCanvas();
            this.AddToDragDropContainer( dragDropPopupRoot );
            
            //Create the main element
            ContentPresenter dragDropContentPresenter = this.CreateContentPresenterForDraggedElement( m_draggedElement, mousePositionReletiveToDraggedElement, dragContext );
            dragDropPopupRoot.Children.Add( dragDropContentPresenter );

            // Create sibling elements
            IEnumerable<FrameworkElement> siblingElements = dragContext.SiblingDraggedElements;
            // Siblings appear only when a configuration exists and asks for them, so a null
            // configuration shows just the main element.
            if( siblingElements != null && configuration != null && configuration.DisplaySiblingElements )
            {
                //Create a visual element for each element
                foreach( FrameworkElement element in siblingElements )
                {
                    ContentPresenter cpElement = this.CreateContentPresenterForDraggedElement( element, mousePositionReletiveToDraggedElement, dragContext );
                    dragDropPopupRoot.Children.Add( cpElement ); // Add them on top of the "main" visual created earlier.
                }
            }// end if

            // The fade-in is set up before the popup opens; with no configuration there is no
            // fade.
            this.FadeInDraggedAdorners( configuration );
            this.ShowDragDropContainer( true );
        }

        /// <summary>
        /// Builds one presenter for the main element or a sibling and places it on the canvas
        /// relative to the main dragged element, whose top-left sits at the popup origin.
        /// </summary>
        private ContentPresenter CreateContentPresenterForDraggedElement( FrameworkElement draggedElement, Point mousePositionToDraggedElement, DragDropContext dragContext )
        {
            DraggedElementConfiguration configuration = dragContext.Configuration;

            // Main element or sibling decides which configuration template the presenter binds to.
            bool isMainElement = ( m_draggedElement == draggedElement );

            ContentPresenter presenterElement = null;

            // An element that supplies its own presenter creates and prepares it, and the link is
            // stored so that same provider receives ClearDraggedContentPresenter later.
            IProvideDraggedContentPresenter provider = draggedElement as IProvideDraggedContentPresenter;
            if( provider != null )
            {
                presenterElement = provider.CreateDraggedContentPresenter();
                provider.PrepareDraggedContentPresenter( presenterElement );

                SetContentPresenterProvider( presenterElement, provider );
            }
            else
            {
                presenterElement = new ContentPresenter();
            }

            UIElement elementRoot = this.GetElementRoot( dragContext, m_draggedElement );

            // Offset of this element's top-left from the main element's top-left, (0, 0) for the
            // main element itself, then divided by ZoomFactor: a sibling measured 100 px below at
            // a ZoomFactor of 2 ends up 50 px below.
            Point elementPositionRelativeToRoot = draggedElement.TransformToVisual( m_draggedElement ).Transform( new Point() );

            // If a Viewbox or similar ScaleTransform is used somewhere in the visual tree, then we must take into account
            // the ZoomFactor of the Application.
            elementPositionRelativeToRoot.X /= Application.Current.Host.Content.ZoomFactor;
            elementPositionRelativeToRoot.Y /= Application.Current.Host.Content.ZoomFactor;
            
            // Zero when the adorner overlays the element; otherwise the mouse position inside the
            // main element, added to every presenter so the group shifts together.
            Point currentSiblingOffset = mousePositionToDraggedElement;

            // An empty TransformGroup replaces whatever RenderTransform the presenter had, so the
            // adorner is drawn without it.
            if( dragContext.Configuration != null && !dragContext.Configuration.ApplyDraggedElementRenderTransform )
            {
                presenterElement.RenderTransform = new TransformGroup();
            }
            
            // In overlay mode the main presenter lands at (0, 0) in the popup; otherwise at the
            // mouse's spot inside the element, e.g. (20, 10), putting its top-left corner under
            // the cursor.
            Canvas.SetLeft( presenterElement, ( elementPositionRelativeToRoot.X + currentSiblingOffset.X ) );
            Canvas.SetTop( presenterElement, ( elementPositionRelativeToRoot.Y + currentSiblingOffset.Y ) );
            // Hit testing is off so the adorner does not take mouse input from what lies beneath
            // it.
            presenterElement.IsHitTestVisible = false;

            if( configuration != null )
            {
                // OneWay, so a template changed on the configuration during the drag reaches the
                // presenter.
                Binding templateBinding =
                  new Binding
                  {
                      Mode = BindingMode.OneWay,
                      Source = configuration,
                      Path = ( isMainElement ) ? new PropertyPath( "ElementTemplate" ) : new PropertyPath( "SiblingElementTemplate" )
                  };
                presenterElement.SetBinding( ContentPresenter.ContentTemplateProperty, templateBinding );
            }

            // Drag data takes priority over the element's DataContext; a DataContext that is
            // itself a UIElement is not used, and if neither applies Content is not assigned here.
            if( dragContext.Data != null )
            {
                presenterElement.Content = dragContext.Data;
            }
            else if( !( draggedElement.DataContext is UIElement ) )
            {
                presenterElement.Content = draggedElement.DataContext;
            }

            // Lets the presenter's template reach the drag context; ClearDraggedPopup clears it
            // again.
            DragDropContext.SetParentDragContext( presenterElement, dragContext );
            SetDraggedElementImageSource( presenterElement, CompatibilityUtils.CreateImageFrom( draggedElement ) );

            return presenterElement;
        }

        public static void OnAdornedElementMouseMove( MouseEventArgs e )
        {
            Instance.OnAdornedElementMouseMoveWorker( e );
        }

        private void OnAdornedElementMouseMoveWorker( MouseEventArgs e )
        {
            // Measured against the application root like m_LastMousePosition, so a move from (150,
            // 80) to (160, 75) shifts the popup by (10, -5).
            Point currentMousePosition = e.GetPosition( null );

            double distX = currentMousePosition.X - m_LastMousePosition.X;
            double distY = currentMousePosition.Y - m_LastMousePosition.Y;
            this.MoveDragDropContainer( distX, distY );

            m_LastMousePosition = currentMousePosition;
        }

        public static void HideAdorner()
        {
            Instance.HideAdornerWorker();
        }

        /// <summary>
        /// Capture is released at once, but removal of the visuals may wait until the fade-out
        /// finishes.
        /// </summary>
        private void HideAdornerWorker()
        {
            if( m_draggedElement != null )
            {
                m_draggedElement.ReleaseMouseCapture();
                m_draggedElement = null;
            }

            if( this.GetDragDropContainer() != null )
            {
                // A started fade-out returns true and clears the popup from its Completed handler;
                // without a context or a fade, the popup is cleared immediately.
                if( (m_dragContext != null)
                  && this.FadeOutDraggedAdorners( m_dragContext.Configuration ) )
                    return;
                //No fading when dragging.  Don't know why this is the case, but it only works this way
                this.ClearDraggedPopup();
            }
        }

        /// <summary>
        /// Animates Opacity from 0 to 1 on every presenter on the canvas over the configuration's
        /// fade-in duration; the storyboard is not kept, so it cannot be stopped later.
        /// </summary>
        private void FadeInDraggedAdorners( DraggedElementConfiguration configuration )
        {
            if( configuration == null )
                return;

            if( this.GetDragDropContainer() == null )
                return;

            DragDropCanvas camera = this.GetDragDropContainerContent() as DragDropCanvas;
            if( camera == null )
                return;

            Storyboard storyboard = new Storyboard();

            foreach( FrameworkElement element in camera.Children )
            {
                DoubleAnimation animation = new DoubleAnimation();
                animation.From = 0;
                animation.To = 1;
                animation.Duration = configuration.GetDraggedElementFadeInDuration();
                Storyboard.SetTarget( animation, element );
                Storyboard.SetTargetProperty( animation, new PropertyPath( "Opacity" ) );
                storyboard.Children.Add( animation );
            }

            storyboard.Begin();
        }

        /// <summary>
        /// Returns false without animating when there is no configuration, popup or canvas, leaving
        /// the caller to clear the popup.
        /// </summary>
        private bool FadeOutDraggedAdorners( DraggedElementConfiguration configuration )
        {
            if( configuration == null )
                return false;

            if( this.GetDragDropContainer() == null )
                return false;

            DragDropCanvas camera = this.GetDragDropContainerContent() as DragDropCanvas;
            if( camera == null )
                return false;

            //If a storyboard is already fading those elements, we stop this one.
            if( m_fadeOutDraggedAdornersStoryboard != null )
                m_fadeOutDraggedAdornersStoryboard.Stop();

            m_fadeOutDraggedAdornersStoryboard = new Storyboard();

            foreach( UIElement element in camera.Children )
            {
                DoubleAnimation animation = new DoubleAnimation();
                // No From value, so each presenter fades from its current opacity, including one
                // partway through its fade-in.
                animation.To = 0;
                // Duration comes from the current context's configuration, which is the one
                // HideAdornerWorker passes in.
                animation.Duration = m_dragContext.Configuration.GetDraggedElementFadeOutDuration();
                Storyboard.SetTarget( animation, element );
                Storyboard.SetTargetProperty( animation, new PropertyPath( "Opacity" ) );
                m_fadeOutDraggedAdornersStoryboard.Children.Add( animation );
            }

            // Clearing waits for the fade to complete, so the presenters stay visible while they
            // fade.
            m_fadeOutDraggedAdornersStoryboard.Completed += this.OnFadeOutDraggedAdornersStoryboard_Completed;
            m_fadeOutDraggedAdornersStoryboard.Begin();
            return true;
        }

        private void OnFadeOutDraggedAdornersStoryboard_Completed( object sender, EventArgs e )
        {
            Storyboard storyboard = sender as Storyboard;
            if( storyboard != null )
                storyboard.Completed -= this.OnFadeOutDraggedAdornersStoryboard_Completed;

            this.ClearDraggedPopup();
        }

        /// <summary>
        /// Closes the popup, strips the values set during preparation from each presenter, lets
        /// providers clean up, detaches the canvas and drops the drag context.
        /// </summary>
        private void ClearDraggedPopup()
        {
            if( this.GetDragDropContainer() == null )
                return;

            this.ShowDragDropContainer( false );

            DragDropCanvas camera = this.GetDragDropContainerContent() as DragDropCanvas;
            if( camera == null )
                return;

            // Each child is a ContentPresenter, since PrepareAdornerWorker adds only presenters to
            // this canvas.
            foreach( ContentPresenter presenter in camera.Children )
            {
                IProvideDraggedContentPresenter provider = presenter.GetValue( ContentPresenterProviderProperty ) as IProvideDraggedContentPresenter;
                presenter.ClearValue( ContentPresenterProviderProperty );
                presenter.ClearValue( DragDropContext.ParentDragContextProperty );
                presenter.ClearValue( FrameworkElement.DataContextProperty );
                presenter.ClearValue( DragDropAdornerManager.DraggedElementImageSourceProperty );
                presenter.ClearValue( ContentPresenter.ContentTemplateProperty );

                //If there was an object that provided this ContentPresenter, we
                //must make sure that the object can do some cleanup.
                if( provider != null )
                {
                    provider.ClearDraggedContentPresenter( presenter );
                }
            }

            camera.Children.Clear();

            this.ClearDragDropContainer();

            //When we clear the popup, we need to restore the original ElementTemplate.
            if( !this.IsDraggedElementConfigurationPreservedCore
              && ( m_dragContext != null ) && ( m_dragContext.Configuration != null ) )
                m_dragContext.Configuration.ElementTemplate = null;

            // With a null context, a later HideAdornerWorker finds no configuration and skips the
            // fade-out.
            m_dragContext = null;
        }

        //Returns the drag context's root element, or the application's root visual when none is set
        private UIElement GetElementRoot( DragDropContext dragContext, UIElement draggedElement )
        {
            UIElement elementRoot = dragContext.DraggedElementRoot;

            if( elementRoot == null )
                elementRoot = Application.Current.RootVisual;

            return elementRoot;
        }

        /// <summary>
        /// Null until CreateDragDropContainer runs, which is why callers test it before using the
        /// popup.
        /// </summary>
        private UIElement GetDragDropContainer()
        {
            return m_draggedPopup;
        }

        /// <summary>
        /// Dereferences the popup directly, so it is only reached after the popup has been created.
        /// </summary>
        private object GetDragDropContainerContent()
        {
            return m_draggedPopup.Child;
        }

        private void ShowDragDropContainer( bool isShowing )
        {
            m_draggedPopup.IsOpen = isShowing;
        }

        private void CreateDragDropContainer()
        {
            if( m_draggedPopup == null )
            {
                m_draggedPopup = new Popup();
                // The popup ignores hit testing so it does not intercept the mouse during the
                // drag.
                m_draggedPopup.IsHitTestVisible = false;
            }
        }

        private void ClearDragDropContainer()
        {
            m_draggedPopup.Child = null;
            m_draggedPopup.DataContext = null;
        }

        private void AddToDragDropContainer( DragDropCanvas canvas )
        {
            // Replaces any previous canvas; only one canvas is shown at a time.
            m_draggedPopup.Child = canvas;
        }

        //Moves the whole container rather than the individual elements within the container
        private void MoveDragDropContainer( double distX, double distY )
        {
            // Adding deltas preserves the offset set in PrepareAdornerWorker, so the adorner keeps
            // its distance from the cursor.
            m_draggedPopup.HorizontalOffset += distX;
            m_draggedPopup.VerticalOffset += distY;
        }
    }

    #endregion

    #region DragDropEventArgs class

    /// <summary>
    /// Provides data for an event associated with a drag source or a drop target.
    /// </summary>
    public class DragDropEventArgs : EventArgs
    {
        internal DragDropEventArgs( DragDropContext dragDropContext )
        {
            // A context is required, so DragDropContext on these arguments is never null.
            if( dragDropContext == null )
                throw new ArgumentNullException( "dragDropContext" );

            this.DragDropContext = dragDropContext;
        }

        /// <summary>
        /// Gets the context of the current drag and drop operation.
        /// </summary>
        public DragDropContext DragDropContext
        {
            get;
            private set;
        }
    }

    #endregion

    #region DragDropCancelEventArgs class

    /// <summary>
    /// Provides data for a cancelable event associated with a drag source or a drop target.
    /// </summary>
    public class DragDropCancelEventArgs : DragDropEventArgs
    {
        internal DragDropCancelEventArgs( DragDropContext dragDropContext )
            : base( dragDropContext )
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the action associated with this event should be canceled.
        /// </summary>
        public bool Cancel
        {
            // Defaults to false, so the action proceeds unless a handler sets it.
            get;
            set;
        }
    }

    #endregion
}
