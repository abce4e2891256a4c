/*
 * Holds a list's container configurations: one for dragged elements, one for items and one for
 * group headers, each in a dependency property. Setting the item or group-header configuration
 * moves weak listeners from the old object to the new one. Later template or style changes on that
 * object then arrive through ReceiveWeakEvent. Every property change and weak event ends in
 * Invalidate, which raises ContainerConfigurationsInvalidated with the affected ConfigurationType.
 * Readers call GetContainerConfiguration, which falls back to static defaults when a property
 * holds null.
 */
using System;
using System.Windows;
using Xceed.Silverlight.DragDrop;
using Xceed.Silverlight.ListBox;
using Xceed.Silverlight.ListBox.Utils;
using Xceed.Silverlight.Utils;

namespace Xceed.Silverlight.ListBox
{
  public abstract class ContainerConfigurationsBase : DependencyObject, IWeakEventListener
  {
    /// <summary>
    /// Fallbacks returned by GetContainerConfiguration when the matching property is null; being
    /// static, one object is shared by every instance.
    /// </summary>
    static ListBoxItemConfiguration DefaultListBoxItemConfiguration;
    static ListBoxGroupHeaderConfiguration DefaultListBoxGroupHeaderConfiguration;

    static ContainerConfigurationsBase()
    {
      DraggedElementConfigurationProperty = DependencyProperty.Register( "DraggedElementConfiguration", typeof( DraggedElementConfiguration ), typeof( ContainerConfigurationsBase ), new PropertyMetadata( null, OnDraggedElementConfigurationChanged ) );

      ListBoxItemConfigurationProperty = DependencyProperty.Register( "ListBoxItemConfiguration", typeof( ListBoxItemConfiguration ), typeof( ContainerConfigurationsBase ), new PropertyMetadata( null, OnListBoxItemConfigurationChanged ) );

      ListBoxGroupHeaderConfigurationProperty = DependencyProperty.Register( "ListBoxGroupHeaderConfiguration", typeof( ListBoxGroupHeaderConfiguration ), typeof( ContainerConfigurationsBase ), new PropertyMetadata( null, OnListBoxGroupHeaderConfigurationChanged ) );

      DefaultListBoxItemConfiguration = new ListBoxItemConfiguration();
      DefaultListBoxGroupHeaderConfiguration = new ListBoxGroupHeaderConfiguration();
    }

    public ContainerConfigurationsBase()
    {
      // This assignment fires OnDraggedElementConfigurationChanged, but no handler can be
      // subscribed yet, so the resulting Invalidate raises nothing.
      this.DraggedElementConfiguration = new DraggedElementConfiguration();
    }

    public static readonly DependencyProperty DraggedElementConfigurationProperty;

    public DraggedElementConfiguration DraggedElementConfiguration
    {
      get
      {
        return ( DraggedElementConfiguration )this.GetValue( DraggedElementConfigurationProperty );
      }
      set
      {
        this.SetValue( DraggedElementConfigurationProperty, value );
      }
    }

    /// <summary>
    /// Any change of the dragged-element configuration invalidates all configuration types; no weak
    /// listeners are attached to it here.
    /// </summary>
    private static void OnDraggedElementConfigurationChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ContainerConfigurationsBase contentProvider = ( ContainerConfigurationsBase )sender;

      var oldValue = e.OldValue;
      var newValue = e.NewValue;

      contentProvider.Invalidate();
    }

    public static readonly DependencyProperty ListBoxItemConfigurationProperty;

    public ListBoxItemConfiguration ListBoxItemConfiguration
    {
      get
      {
        return ( ListBoxItemConfiguration )this.GetValue( ListBoxItemConfigurationProperty );
      }
      set
      {
        this.SetValue( ListBoxItemConfigurationProperty, value );
      }
    }

    /// <summary>
    /// Detaches the weak listeners from the previous item configuration before attaching them to
    /// the new one, so only the current configuration triggers invalidation. A null on either side
    /// skips that half, so assigning null only detaches. The final Invalidate uses
    /// ConfigurationType.All, broader than the per-type invalidation that later weak events raise.
    /// </summary>
    private static void OnListBoxItemConfigurationChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ContainerConfigurationsBase contentProvider = ( ContainerConfigurationsBase )sender;

      ListBoxItemConfiguration oldValue = e.OldValue as ListBoxItemConfiguration;
      ListBoxItemConfiguration newValue = e.NewValue as ListBoxItemConfiguration;

      if( oldValue != null )
      {
        ContentTemplateChangedManager.RemoveListener( oldValue, contentProvider );
        ItemContainerStyleChangedManager.RemoveListener( oldValue, contentProvider );
      }

      if( newValue != null )
      {
        ContentTemplateChangedManager.AddListener( newValue, contentProvider );
        ItemContainerStyleChangedManager.AddListener( newValue, contentProvider );
      }

      contentProvider.Invalidate();
    }

    public static readonly DependencyProperty ListBoxGroupHeaderConfigurationProperty;

    public ListBoxGroupHeaderConfiguration ListBoxGroupHeaderConfiguration
    {
      get
      {
        return ( ListBoxGroupHeaderConfiguration )this.GetValue( ListBoxGroupHeaderConfigurationProperty );
      }
      set
      {
        this.SetValue( ListBoxGroupHeaderConfigurationProperty, value );
      }
    }

    /// <summary>
    /// Same listener hand-over as for the item configuration, applied to the group-header
    /// configuration.
    /// </summary>
    private static void OnListBoxGroupHeaderConfigurationChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      ContainerConfigurationsBase contentProvider = ( ContainerConfigurationsBase )sender;

      ListBoxGroupHeaderConfiguration oldValue = e.OldValue as ListBoxGroupHeaderConfiguration;
      ListBoxGroupHeaderConfiguration newValue = e.NewValue as ListBoxGroupHeaderConfiguration;

      if( oldValue != null )
      {
        ContentTemplateChangedManager.RemoveListener( oldValue, contentProvider );
        ItemContainerStyleChangedManager.RemoveListener( oldValue, contentProvider );
      }

      if( newValue != null )
      {
        ContentTemplateChangedManager.AddListener( newValue, contentProvider );
        ItemContainerStyleChangedManager.AddListener( newValue, contentProvider );
      }

      contentProvider.Invalidate();
    }

    public void Invalidate()
    {
      this.Invalidate( ConfigurationType.All );
    }

    /// <summary>
    /// Raising does nothing while no handler is subscribed.
    /// </summary>
    internal void Invalidate( ConfigurationType configurationType )
    {
      if( m_containerConfigurationsInvalidated != null )
        m_containerConfigurationsInvalidated( this, new ConfigurationChangedEventArgs( configurationType ) );
    }

    /// <summary>
    /// Substitutes the shared static default when the matching property is null; for example, with
    /// ListBoxItemConfiguration unset, asking for Item yields DefaultListBoxItemConfiguration. Any
    /// is rejected here with ArgumentException. Any type other than Item or GroupHeader, such as
    /// All, makes GetContainerConfigurationCore throw InvalidOperationException.
    /// </summary>
    internal ListBoxContainerConfigurationBase GetContainerConfiguration( ConfigurationType configurationType )
    {
      if( configurationType == ConfigurationType.Any )
        throw new ArgumentException( "Any not a valid ConfigurationType value", "configurationType" );

      ListBoxContainerConfigurationBase containerConfiguration = this.GetContainerConfigurationCore( configurationType );

      if( containerConfiguration == null )
      {
        if( configurationType == ConfigurationType.Item )
          containerConfiguration = ContainerConfigurationsBase.DefaultListBoxItemConfiguration;
        else if( configurationType == ConfigurationType.GroupHeader )
          containerConfiguration = ContainerConfigurationsBase.DefaultListBoxGroupHeaderConfiguration;
      }

      return containerConfiguration;
    }

    /// <summary>
    /// Returns the property value as set, possibly null, without the default fallback.
    /// </summary>
    internal ListBoxContainerConfigurationBase GetContainerConfigurationCore( ConfigurationType configurationType )
    {
      ListBoxContainerConfigurationBase containerConfiguration = null;

      if( configurationType == ConfigurationType.Item )
        containerConfiguration = this.ListBoxItemConfiguration;
      else if( configurationType == ConfigurationType.GroupHeader )
        containerConfiguration = this.ListBoxGroupHeaderConfiguration;
      else
        throw new InvalidOperationException( "An error occured trying to fetch a ListBoxContainerConfigurationBase instance for the specified configuration type " + configurationType + "." );

      return containerConfiguration;
    }

    /// <summary>
    /// The delegate field is updated without a lock. Each pass combines or removes the handler on a
    /// snapshot, and Interlocked.CompareExchange stores the result only if the field still equals
    /// that snapshot. If another thread changed it in between, the loop retries with the newer
    /// value, so no concurrent subscription is lost.
    /// </summary>
    internal event EventHandler<ConfigurationChangedEventArgs> ContainerConfigurationsInvalidated
    {
      add
      {
        EventHandler<ConfigurationChangedEventArgs> StartupHandler = m_containerConfigurationsInvalidated;

        EventHandler<ConfigurationChangedEventArgs> assumedValue;
        do
        {
          assumedValue = StartupHandler;
          EventHandler<ConfigurationChangedEventArgs> newValue = ( EventHandler<ConfigurationChangedEventArgs> )System.Delegate.Combine( assumedValue, value );
          StartupHandler = System.Threading.Interlocked.CompareExchange( ref m_containerConfigurationsInvalidated, newValue, assumedValue );
        }
        while( StartupHandler != assumedValue );
      }
      remove
      {
        EventHandler<ConfigurationChangedEventArgs> StartupHandler = m_containerConfigurationsInvalidated;

        EventHandler<ConfigurationChangedEventArgs> assumedValue;
        do
        {
          assumedValue = StartupHandler;
          EventHandler<ConfigurationChangedEventArgs> newValue = ( EventHandler<ConfigurationChangedEventArgs> )System.Delegate.Remove( assumedValue, value );
          StartupHandler = System.Threading.Interlocked.CompareExchange( ref m_containerConfigurationsInvalidated, newValue, assumedValue );
        }
        while( StartupHandler != assumedValue );
      }
    }

    /// <summary>
    /// Called by the two weak event managers when a watched configuration changes its content
    /// template or item container style. The sender is cast to ListBoxContainerConfigurationBase,
    /// and only its own ConfigurationType is invalidated. For example, a group-header template
    /// change raises GroupHeader rather than All. For any other manager the method returns false,
    /// reporting the event as not handled.
    /// </summary>
    bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      bool handled = false;

      if( ( managerType == typeof( ContentTemplateChangedManager ) ) || ( managerType == typeof( ItemContainerStyleChangedManager ) ) )
      {
        handled = true;

        ListBoxContainerConfigurationBase senderObject = ( ListBoxContainerConfigurationBase )sender;

        this.Invalidate( senderObject.ConfigurationType );
      }

      return handled;
    }

    /// <summary>
    /// Backing delegate for ContainerConfigurationsInvalidated; null until a handler subscribes.
    /// </summary>
    private System.EventHandler<ConfigurationChangedEventArgs> m_containerConfigurationsInvalidated;
  }
}
