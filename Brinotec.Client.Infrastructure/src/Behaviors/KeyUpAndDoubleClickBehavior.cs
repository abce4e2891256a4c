/*
 * Turns key releases and double clicks on a Control into ICommand executions. On attach it picks
 * where to listen for left-button releases: on each row as a DataGrid or RadGridView loads it, or
 * on the control itself for any other type. All of those releases go to one
 * ControlMouseClickManager, whose DoubleClick event runs DoubleClickCommand with
 * DoubleClickCommandParameter. KeyUp is registered on the control with handled events included and
 * runs KeyUpCommand with the raw KeyEventArgs. OnDetaching removes each subscription that
 * OnAttached made, using the same type test to pick them.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Brinotec.Client.Analytics.Utilities;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Brinotec.Client.Infrastructure.Behaviors
{
    public class KeyUpAndDoubleClickBehavior : Behavior<Control>
    {
        /// <summary>
        /// Registered under the name "DoubleClickCommandParameter" even though the field is
        /// CommandParameterProperty; with null metadata every one of these properties starts as
        /// null.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "valid style in silverlight")]
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(
            "DoubleClickCommandParameter",
            typeof(object),
            typeof(KeyUpAndDoubleClickBehavior),
            null);


        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "valid style in silverlight")]
        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.Register(
            "DoubleClickCommand",
            typeof(ICommand),
            typeof(KeyUpAndDoubleClickBehavior),
            null);

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "valid style in silverlight")]
        public static readonly DependencyProperty KeyUpCommandProperty =
            DependencyProperty.Register(
            "KeyUpCommand",
            typeof(ICommand),
            typeof(KeyUpAndDoubleClickBehavior),
            null);

        /// <summary>
        /// Shared by every row and by the control itself, so all clicks feed one click manager.
        /// </summary>
        private readonly ControlMouseClickManager gridClickManager;
        private readonly KeyEventHandler keyUpEventHandler;

        /// <summary>
        /// The key handler is built once and kept in a field so OnAttached and OnDetaching pass the
        /// same handler to AddHandler and RemoveHandler.
        /// </summary>
        public KeyUpAndDoubleClickBehavior()
        {
            gridClickManager = new ControlMouseClickManager(300);

            gridClickManager.DoubleClick += gridClickManager_DoubleClick;

            keyUpEventHandler = AssociatedObject_KeyUp;
        }


        public ICommand KeyUpCommand
        {
            get
            {
                return (ICommand)GetValue(KeyUpCommandProperty);
            }
            set
            {
                SetValue(KeyUpCommandProperty, value);
            }
        }

        public ICommand DoubleClickCommand
        {
            get
            {
                return (ICommand)GetValue(DoubleClickCommandProperty);
            }
            set
            {
                SetValue(DoubleClickCommandProperty, value);
            }
        }

        public object DoubleClickCommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        /// <summary>
        /// DataGrid rows get the handler as they load and lose it in OnUnloadingRow, so a row that
        /// is unloaded and loaded again holds only one subscription.
        /// </summary>
        protected void OnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.MouseLeftButtonUp += gridClickManager.HandleClick;
        }

        protected void OnRowLoaded(object sender, RowLoadedEventArgs e)
        {
            // For RadGridView, handledEventsToo is true, so the click manager still sees the
            // release when something inside the row has already marked the event handled.
            e.Row.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(gridClickManager.HandleClick), true);
        }

        protected void OnUnloadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.MouseLeftButtonUp -= gridClickManager.HandleClick;
        }

        protected void OnRowUnloaded(object sender, RowUnloadedEventArgs e)
        {
            // A new delegate can remove the handler because delegates with the same target and
            // method compare equal.
            e.Row.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(gridClickManager.HandleClick));
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // The test is on the exact type, so a subclass of DataGrid or RadGridView falls into
            // the last branch and listens on the control as a whole.
            if (AssociatedObject.GetType() == typeof(DataGrid))
            {
                ((DataGrid)AssociatedObject).LoadingRow += OnLoadingRow;
                ((DataGrid)AssociatedObject).UnloadingRow += OnUnloadingRow;
            }
            else if (AssociatedObject.GetType() == typeof(RadGridView))
            {
                ((RadGridView)AssociatedObject).RowLoaded += OnRowLoaded;
                ((RadGridView)AssociatedObject).RowUnloaded += OnRowUnloaded;
            }
            else
            {
                AssociatedObject.MouseLeftButtonUp += gridClickManager.HandleClick;
            }
            // handledEventsToo is true, so the key command runs even when a child control has
            // already handled the key.
            AssociatedObject.AddHandler(UIElement.KeyUpEvent, keyUpEventHandler, true);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject.GetType() == typeof(DataGrid))
            {
                ((DataGrid)AssociatedObject).LoadingRow -= OnLoadingRow;
                ((DataGrid)AssociatedObject).UnloadingRow -= OnUnloadingRow;
            }
            else if (AssociatedObject.GetType() == typeof(RadGridView))
            {
                ((RadGridView)AssociatedObject).RowLoaded -= OnRowLoaded;
                ((RadGridView)AssociatedObject).RowUnloaded -= OnRowUnloaded;
            }
            else
            {
                AssociatedObject.MouseLeftButtonUp -= gridClickManager.HandleClick; ;
            }
            AssociatedObject.RemoveHandler(UIElement.KeyUpEvent, keyUpEventHandler);
        }

        /// <summary>
        /// Enter is marked handled so handlers further up that skip handled events don't see it,
        /// but the command still runs for Enter as for every other key.
        /// </summary>
        protected void AssociatedObject_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
            }

            if (KeyUpCommand != null)
            {
                KeyUpCommand.Execute(e);
            }
        }

        /// <summary>
        /// The sender and mouse arguments are ignored; the command always gets the bound
        /// DoubleClickCommandParameter.
        /// </summary>
        protected void gridClickManager_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DoubleClickCommand != null)
            {
                DoubleClickCommand.Execute(DoubleClickCommandParameter);
            }
        }
    }
}
