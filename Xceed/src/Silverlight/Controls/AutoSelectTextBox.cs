/*
 * A TextBox that can select all its text when it gets focus and pushes each text edit into its
 * Text binding source at once. It keeps Shift+arrow keys that are pressed at either end of the
 * selection from travelling further, and it shows the "Licensed" or "NotLicensed" visual state
 * when loaded and unloaded. ChangeVisualState applies the licensing state first and then lets a
 * derived class add its own states through ChangeVisualStateCore. Nested ISupportInitialize calls
 * are counted, so the Core hooks run only for the outermost BeginInit/EndInit pair.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace Xceed.Silverlight.Controls
{
  [TemplateVisualState( GroupName = "LicensingStates", Name = "NotLicensed" )]
  [TemplateVisualState( GroupName = "LicensingStates", Name = "Licensed" )]
  public class AutoSelectTextBox : TextBox, ISupportInitialize
  {
    public static readonly DependencyProperty AutoSelectBehaviorProperty = DependencyProperty.Register(
     "AutoSelectBehavior",
     typeof( AutoSelectBehavior ),
     typeof( AutoSelectTextBox ),
     new PropertyMetadata( AutoSelectBehavior.Never ));

    public AutoSelectBehavior AutoSelectBehavior
    {
      get { return ( AutoSelectBehavior )GetValue( AutoSelectBehaviorProperty ); }
      set { SetValue( AutoSelectBehaviorProperty, value ); }
    }
 #region private data members 
      private bool m_isLicensed                = true;

    #endregion
     public AutoSelectTextBox()
    {
      // Read once at construction, so every later visual-state update uses this same value.
      m_isLicensed = Licenser.Helper.GetIsLicensed();

      TextChanged += OnTextChanged;
      Loaded += OnLoaded;
      Unloaded += OnUnloaded;
    }

    private void OnLoaded( object sender, RoutedEventArgs e )
    {
      this.ChangeVisualState( false );
    }

    private void OnUnloaded( object sender, RoutedEventArgs e )
    {
      this.ChangeVisualState( false );
    }


    protected override void OnKeyDown( KeyEventArgs e )
    {
      base.OnKeyDown( e );

      if( e.Handled )
        return;

      // Only Shift+arrow keys are filtered, and only when the base TextBox left the event
      // unhandled.
      if( ( Keyboard.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift )
      {
        switch( e.Key )
        {
          case Key.Left:
          case Key.Up:
            // The selection already starts at the first character, so the key is marked handled
            // here and not passed on.
            if( SelectionStart == 0 )
              e.Handled = true;
            break;

          case Key.Right:
          case Key.Down:
            // Example: with Text "abc", SelectionStart 1 and SelectionLength 2, 1 + 2 == 3 means
            // the selection reaches the end, so Shift+Right or Shift+Down is marked handled.
            if( SelectionStart + SelectionLength == Text.Length )
              e.Handled = true;
            break;
        }
      }
    }

    protected override void OnGotFocus( RoutedEventArgs e )
    {
      base.OnGotFocus( e );

      if( AutoSelectBehavior == Controls.AutoSelectBehavior.OnFocus )
      {
        SelectAll();
      }
    }

    protected virtual void OnTextChanged( object sender, TextChangedEventArgs e )
    {
      // Updates the source on every keystroke instead of waiting for the binding's own update
      // trigger; a Text with no binding is skipped.
      var bindingExpression = GetBindingExpression( TextBox.TextProperty );
      if(bindingExpression != null )
        bindingExpression.UpdateSource();
    }

    protected void ChangeVisualState()
    {
      ChangeVisualState( true );
    }

    protected void ChangeVisualState( bool useTransitions )
    {
      // Handle the Licensing VisualStates
      UpdateLicensingStates( useTransitions );

      // Allow the derived class to handle individual states
      ChangeVisualStateCore( useTransitions );
    }

    protected virtual void ChangeVisualStateCore( bool useTransitions )
    {
    }

    private void UpdateLicensingStates( bool useTransitions )
    {
      if( m_isLicensed )
      {
        VisualStateManager.GoToState( this, "Licensed", useTransitions );
      }
      else
      {
        VisualStateManager.GoToState( this, "NotLicensed", useTransitions );
      }
    }

    /// <summary>
    /// Depth of nested BeginInit calls; EndInit returns early at zero so an unmatched EndInit
    /// cannot push it below zero.
    /// </summary>
    int m_iSupportInitializeCount;
    void ISupportInitialize.BeginInit()
    {
      ++m_iSupportInitializeCount;
      if( m_iSupportInitializeCount == 1 )
      {
        BeginInitCore();
      }
    }

    void ISupportInitialize.EndInit()
    {
      if( m_iSupportInitializeCount == 0 )
        return;

      --m_iSupportInitializeCount;
      if( m_iSupportInitializeCount == 0 )
      {
        // Set before EndInitCore runs, so derived code sees the control as initialized inside that
        // hook.
        IsControlInitialized = true;
        EndInitCore();
      }
    }

    protected bool IsControlInitialized
    {
      get;
      private set;
    }

    protected virtual void BeginInitCore()
    {
    }

    protected virtual void EndInitCore()
    {
    }
  }
}
