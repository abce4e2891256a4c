/*
 * Wraps a ward bed grid in a user control and exposes bindable dependency properties for its
 * items, header, display flags and a set of bed and patient commands. Each property follows the
 * same pattern: a static callback in its metadata casts the owner and passes the old and new
 * values to a protected virtual instance method. Only the ItemsSource and Header handlers pass
 * their values on, to the Ward element. The other handlers have empty bodies, so those values are
 * only stored on the control, where a binding or an overriding method can read them. A
 * context-menu handler lets the menu open only over a list item and selects that item first.
 */
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Adt.Controls.ADTBedGrid
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections;

    public partial class ADTBedGridEx
    {
        /// <summary>
        /// Registered as object with a null default, so any value is accepted, and the change
        /// callback first runs when a value other than null is set.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// The getter and setter go only through GetValue and SetValue, so a value set in code and
        /// one set by a binding share the same store and both reach OnItemsSourceChanged.
        /// </summary>
        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The cast assumes the owner is this control or a subclass, which holds whenever the
        /// property is set through the wrapper. Forwarding to the virtual instance method lets a
        /// subclass react by overriding it instead of registering its own callback.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnItemsSourceChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Only the new value is applied; the old one is ignored, so a previous collection is
        /// simply replaced. Ward must already exist here, which holds once the constructor's
        /// InitializeComponent has run.
        /// </summary>
        protected virtual void OnItemsSourceChanged(object oldValue, object newValue)
        {
            // The value reaches Ward only if it implements ICollection. For example, a List or an
            // array passes through unchanged, but a lazy LINQ query that is only IEnumerable
            // becomes null, and Ward then shows no items. Setting null also clears Ward.
            this.Ward.ItemsSource = (newValue as ICollection);
        }

        /// <summary>
        /// Header accepts any object, such as text or a visual element.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnHeaderChanged));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        private static void OnHeaderChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnHeaderChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// The header is copied to Ward.Header as is, with no conversion or null check, so null
        /// clears Ward's header.
        /// </summary>
        protected virtual void OnHeaderChanged(object oldValue, object newValue)
        {
            this.Ward.Header = newValue;
        }

        /// <summary>
        /// The field's name differs from the name it registers. Bindings and styles address this
        /// property as ShowBedCommands, while code reaches it through this field, as the wrapper
        /// below does.
        /// </summary>
        public static readonly DependencyProperty ShowInactivateBedProperty =
            DependencyProperty.Register("ShowBedCommands", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnShowBedCommandsChanged));

        /// <summary>
        /// Typed as object, so a bound bool is stored boxed, and an unset value reads as null
        /// rather than false. No conversion to visibility happens in this class.
        /// </summary>
        public object ShowBedCommands
        {
            get { return GetValue(ShowInactivateBedProperty); }
            set { SetValue(ShowInactivateBedProperty, value); }

        }

        private static void OnShowBedCommandsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnShowBedCommandsChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Empty, so a change to ShowBedCommands has no effect inside this class. Only an override
        /// in a subclass reacts to it.
        /// </summary>
        protected virtual void OnShowBedCommandsChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Typed as object rather than ICommand, so no type check happens when the value is set. A
        /// wrong value goes unnoticed here until something tries to use it as a command.
        /// </summary>
        public static readonly DependencyProperty InactivateBedCommandProperty =
            DependencyProperty.Register("InactivateBedCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnInactivateBedCommandChanged));

        public object InactivateBedCommand
        {
            get { return GetValue(InactivateBedCommandProperty); }
            set { SetValue(InactivateBedCommandProperty, value); }

        }

        private static void OnInactivateBedCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnInactivateBedCommandChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Empty. The stored command is left for bindings to pick up.
        /// </summary>
        protected virtual void OnInactivateBedCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Stored separately from InactivateBedCommand. Nothing here decides which of the two
        /// applies to a given bed.
        /// </summary>
        public static readonly DependencyProperty ReactivateBedCommandProperty =
            DependencyProperty.Register("ReactivateBedCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnReactivateBedCommandChanged));

        public object ReactivateBedCommand
        {
            get { return GetValue(ReactivateBedCommandProperty); }
            set { SetValue(ReactivateBedCommandProperty, value); }

        }

        private static void OnReactivateBedCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnReactivateBedCommandChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Empty, like the other command handlers.
        /// </summary>
        protected virtual void OnReactivateBedCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Another flag typed as object with a null default, handled the same way as
        /// ShowBedCommands.
        /// </summary>
        public static readonly DependencyProperty ShowAdmitPatientProperty =
            DependencyProperty.Register("ShowAdmitPatient", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnShowAdmitPatientChanged));

        public object ShowAdmitPatient
        {
            get { return GetValue(ShowAdmitPatientProperty); }
            set { SetValue(ShowAdmitPatientProperty, value); }

        }

        private static void OnShowAdmitPatientChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnShowAdmitPatientChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Empty, so toggling ShowAdmitPatient changes nothing in this class by itself.
        /// </summary>
        protected virtual void OnShowAdmitPatientChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Holds the admit command next to the ShowAdmitPatient flag. The two are independent
        /// properties, and nothing here links one to the other.
        /// </summary>
        public static readonly DependencyProperty AdmitPatientCommandProperty =
            DependencyProperty.Register("AdmitPatientCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnAdmitPatientCommandChanged));

        public object AdmitPatientCommand
        {
            get { return GetValue(AdmitPatientCommandProperty); }
            set { SetValue(AdmitPatientCommandProperty, value); }
        }

        private static void OnAdmitPatientCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnAdmitPatientCommandChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Empty.
        /// </summary>
        protected virtual void OnAdmitPatientCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// First of four transfer commands (ward, bed, provider, treating speciality). Each has its
        /// own field, wrapper, static callback and virtual method, so adding another means
        /// repeating all four parts with a matching name string.
        /// </summary>
        public static readonly DependencyProperty TransferWardCommandProperty =
            DependencyProperty.Register("TransferWardCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnTransferWardCommandChanged));

        public object TransferWardCommand
        {
            get { return GetValue(TransferWardCommandProperty); }
            set { SetValue(TransferWardCommandProperty, value); }
        }

        private static void OnTransferWardCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnTransferWardCommandChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Empty.
        /// </summary>
        protected virtual void OnTransferWardCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Registered under TransferBedCommand with its own callback, in the same pattern as
        /// TransferWardCommand.
        /// </summary>
        public static readonly DependencyProperty TransferBedCommandProperty =
            DependencyProperty.Register("TransferBedCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnTransferBedCommandChanged));

        public object TransferBedCommand
        {
            get { return GetValue(TransferBedCommandProperty); }
            set { SetValue(TransferBedCommandProperty, value); }
        }

        private static void OnTransferBedCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnTransferBedCommandChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnTransferBedCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Same pattern, for the provider transfer.
        /// </summary>
        public static readonly DependencyProperty TransferProviderCommandProperty =
            DependencyProperty.Register("TransferProviderCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnTransferProviderCommandChanged));

        public object TransferProviderCommand
        {
            get { return GetValue(TransferProviderCommandProperty); }
            set { SetValue(TransferProviderCommandProperty, value); }
        }

        private static void OnTransferProviderCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnTransferProviderCommandChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnTransferProviderCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// The registered name must match the wrapper's name exactly, spelling included, for XAML
        /// bindings to resolve it.
        /// </summary>
        public static readonly DependencyProperty TransferTreatingSpecialityCommandProperty =
            DependencyProperty.Register("TransferTreatingSpecialityCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnTransferTreatingSpecialityCommandChanged));

        public object TransferTreatingSpecialityCommand
        {
            get { return GetValue(TransferTreatingSpecialityCommandProperty); }
            set { SetValue(TransferTreatingSpecialityCommandProperty, value); }
        }

        private static void OnTransferTreatingSpecialityCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnTransferTreatingSpecialityCommandChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnTransferTreatingSpecialityCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// The field name repeats Command, but the registered name is DischargePatientCommand,
        /// which is what bindings use. The wrapper reads and writes through this field.
        /// </summary>
        public static readonly DependencyProperty DischargePatientCommandCommandProperty =
            DependencyProperty.Register("DischargePatientCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnDischargePatientCommandChanged));

        public object DischargePatientCommand
        {
            get { return GetValue(DischargePatientCommandCommandProperty); }
            set { SetValue(DischargePatientCommandCommandProperty, value); }
        }

        private static void OnDischargePatientCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnDischargePatientCommandChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnDischargePatientCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Cancel-admission command, stored like the others. Its handler does nothing.
        /// </summary>
        public static readonly DependencyProperty CancelPatientAdmissionCommandProperty =
            DependencyProperty.Register("CancelPatientAdmissionCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnCancelPatientAdmissionCommandChanged));

        public object CancelPatientAdmissionCommand
        {
            get { return GetValue(CancelPatientAdmissionCommandProperty); }
            set { SetValue(CancelPatientAdmissionCommandProperty, value); }
        }

        private static void OnCancelPatientAdmissionCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnCancelPatientAdmissionCommandChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnCancelPatientAdmissionCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Indented differently from the other registrations, but it registers the same way: object
        /// type, null default, forwarding callback.
        /// </summary>
        public static readonly DependencyProperty ViewAdmissionDetailCommandProperty =
           DependencyProperty.Register("ViewAdmissionDetailCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnViewAdmissionDetailCommandChanged));

        public object ViewAdmissionDetailCommand
        {
            get { return GetValue(ViewAdmissionDetailCommandProperty); }
            set { SetValue(ViewAdmissionDetailCommandProperty, value); }
        }

        private static void OnViewAdmissionDetailCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnViewAdmissionDetailCommandChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnViewAdmissionDetailCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Wristband printing command, stored only.
        /// </summary>
        public static readonly DependencyProperty PrintWristbandCommandProperty =
            DependencyProperty.Register("PrintWristbandCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnPrintWristbandCommandChanged));

        public object PrintWristbandCommand
        {
            get { return GetValue(PrintWristbandCommandProperty); }
            set { SetValue(PrintWristbandCommandProperty, value); }
        }

        private static void OnPrintWristbandCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnPrintWristbandCommandChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnPrintWristbandCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Registered under PrintASheetCommand. The wrapper uses the same name.
        /// </summary>
        public static readonly DependencyProperty PrintASheetCommandProperty =
            DependencyProperty.Register("PrintASheetCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnPrintASheetCommandChanged));

        public object PrintASheetCommand
        {
            get { return GetValue(PrintASheetCommandProperty); }
            set { SetValue(PrintASheetCommandProperty, value); }
        }

        private static void OnPrintASheetCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnPrintASheetCommandChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnPrintASheetCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Command for setting the remote patient context. Its handler is empty, so setting it
        /// triggers nothing here.
        /// </summary>
        public static readonly DependencyProperty SetRemotePatientContextCommandProperty =
            DependencyProperty.Register("SetRemotePatientContextCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnSetRemotePatientContextCommandChanged));

        public object SetRemotePatientContextCommand
        {
            get { return GetValue(SetRemotePatientContextCommandProperty); }
            set { SetValue(SetRemotePatientContextCommandProperty, value); }
        }

        private static void OnSetRemotePatientContextCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnSetRemotePatientContextCommandChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnSetRemotePatientContextCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// A permission-style flag typed as object. A null default means no value has been given,
        /// not false, so anything reading it has to handle null.
        /// </summary>
        public static readonly DependencyProperty CanViewClinicalDataProperty =
            DependencyProperty.Register("CanViewClinicalData", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnCanViewClinicalDataChanged));

        public object CanViewClinicalData
        {
            get { return GetValue(CanViewClinicalDataProperty); }
            set { SetValue(CanViewClinicalDataProperty, value); }
        }

        private static void OnCanViewClinicalDataChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnCanViewClinicalDataChanged(args.OldValue, args.NewValue);
        }

        /// <summary>
        /// Empty, so a change in CanViewClinicalData does not refresh anything in this class.
        /// </summary>
        protected virtual void OnCanViewClinicalDataChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// First of two toggle commands, both registered with the same pattern and default.
        /// </summary>
        public static readonly DependencyProperty ToggleSeriouslyIllCommandProperty =
           DependencyProperty.Register("ToggleSeriouslyIllCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnToggleSeriouslyIllCommandChanged));

        public object ToggleSeriouslyIllCommand
        {
            get { return GetValue(ToggleSeriouslyIllCommandProperty); }
            set { SetValue(ToggleSeriouslyIllCommandProperty, value); }
        }

        private static void OnToggleSeriouslyIllCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnToggleSeriouslyIllCommandChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnToggleSeriouslyIllCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// Second toggle command. Like the first, it is only stored.
        /// </summary>
        public static readonly DependencyProperty ToggleDoNotResuscitateCommandProperty =
           DependencyProperty.Register("ToggleDoNotResuscitateCommand", typeof(object), typeof(ADTBedGridEx), new PropertyMetadata(null, OnToggleDoNotResuscitateCommandChanged));

        public object ToggleDoNotResuscitateCommand
        {
            get { return GetValue(ToggleDoNotResuscitateCommandProperty); }
            set { SetValue(ToggleDoNotResuscitateCommandProperty, value); }
        }

        private static void OnToggleDoNotResuscitateCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ADTBedGridEx)obj;
            instance.OnToggleDoNotResuscitateCommandChanged(args.OldValue, args.NewValue);
        }

        protected virtual void OnToggleDoNotResuscitateCommandChanged(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// InitializeComponent builds the control's XAML tree, including Ward. The ItemsSource and
        /// Header handlers use Ward directly, so this must run before either property changes.
        /// </summary>
        public ADTBedGridEx()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender is cast directly to RadContextMenu, so attaching this handler to any other
        /// event source throws InvalidCastException. GetClickedElement comes from
        /// Telerik.Windows.Controls and finds the ListBoxItem under the click that opened the menu.
        /// </summary>
        protected virtual void OnContextMenuOpening(object sender, RadRoutedEventArgs e)
        {
            var contextMenu = (RadContextMenu)sender;

            //Select ListBoxItem right-clicked to close menu if null
            
            ListBoxItem item = contextMenu.GetClickedElement<ListBoxItem>();

            // Right-clicking the empty area below the last bed gives a null item, so IsOpen
            // becomes false. Right-clicking a bed gives an item, so the menu stays open.
            contextMenu.IsOpen = item != null;

            if (item == null) return;

            // Marks the right-clicked bed as selected before the menu shows, so the selection
            // matches the item under the pointer rather than whichever item was selected earlier.
            item.IsSelected = true;

        }
    }
}
