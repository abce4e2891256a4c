/*
 * Generates numeric navigation keys from Start to End in increments of Step and stores them in a
 * collection that GetKeys exposes as a read-only live view. Keys are rebuilt when initialization
 * ends and whenever Start, End or Step changes afterward; earlier changes are skipped.
 * ExtractDataTypeAndValues validates the three values, fills in defaults and converts them to
 * doubles for the loop. It keeps the original value type so that each key is converted back to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows;
using Xceed.Silverlight.Utils;

namespace Xceed.Silverlight.Controls
{
  public class RangeDataNavigationConfiguration : DataNavigationConfiguration
  {
    public static readonly DependencyProperty StartProperty = DependencyProperty.Register( "Start", typeof( object ), typeof( RangeDataNavigationConfiguration ), new PropertyMetadata( null, new PropertyChangedCallback( OnRangeRelatedPropertyChanged ) ) );
    public static readonly DependencyProperty EndProperty = DependencyProperty.Register( "End", typeof( object ), typeof( RangeDataNavigationConfiguration ), new PropertyMetadata( null, new PropertyChangedCallback( OnRangeRelatedPropertyChanged ) ) );
    public static readonly DependencyProperty StepProperty = DependencyProperty.Register( "Step", typeof( object ), typeof( RangeDataNavigationConfiguration ), new PropertyMetadata( null, new PropertyChangedCallback( OnRangeRelatedPropertyChanged ) ) );

    public object Start
    {
      get
      {
        return GetValue( StartProperty );
      }
      set
      {
        SetValue( StartProperty, value );
      }
    }

    public object End
    {
      get
      {
        return GetValue( EndProperty );
      }
      set
      {
        SetValue( EndProperty, value );
      }
    }

    public object Step
    {
      get
      {
        return GetValue( StepProperty );
      }
      set
      {
        SetValue( StepProperty, value );
      }
    }

    public override IList GetKeys()
    {
      // Each call wraps the same collection, so every wrapper handed out sees later rebuilds, and
      // callers cannot modify the keys through it.
      return new ReadOnlyObservableCollection<object>( m_keys );
    }

    protected virtual void UpdateKeys()
    {
      // Before initialization ends, Start, End and Step can be set one at a time in any
      // combination, so validation waits for EndInitCore.
      if( !this.IsInitialized )
      {
        return;
      }

      double start;
      double end;
      double step;
      Type dataType = ExtractDataTypeAndValues( out start, out end, out step );

      // Clearing and refilling happen inside the scope returned by
      // DeferPropertyAndCollectionChanged, which ends after the last key is added.
      using( m_keys.DeferPropertyAndCollectionChanged() )
      {
        m_keys.Clear();

        // Direction comes from comparing start and end. Step is positive in both loops, because
        // zero is rejected when start and end differ. For example, Start 10, End 0 and Step 5 as
        // int give 10, 5, 0.
        if( start < end )
        {
          for( double k = start; k <= end; k += step )
          {
            // Each double is converted back to the type of Start or End. For example, int values 1
            // and 5 with no Step give the Int32 keys 1, 2, 3, 4, 5.
            m_keys.Add( Convert.ChangeType( k, dataType, NumberFormatInfo.InvariantInfo ) );
          }
        }
        else if( end < start )
        {
          for( double k = start; k >= end; k -= step )
          {
            m_keys.Add( Convert.ChangeType( k, dataType, NumberFormatInfo.InvariantInfo ) );
          }
        }
        else
        {
          // Equal start and end produce a single key, with no step needed.
          m_keys.Add( Convert.ChangeType( start, dataType, NumberFormatInfo.InvariantInfo ) );
        }
      }
    }

    private Type ExtractDataTypeAndValues( out double calculatedStart, out double calculatedEnd, out double calculatedStep )
    {
      object start = this.Start;
      object end = this.End;
      object step = this.Step;

      // Only one of Start and End is required; the missing one becomes zero of the other's type,
      // so End 5 alone gives keys 0 to 5.
      if( ( start == null ) && ( end == null ) )
      {
        throw new InvalidOperationException( "The start and end values of the RangeDataNavigationConfiguration must be specified." );
      }

      // After the check above, at least one value is non-null, so dataType is taken from a real
      // value and is the type that defaults and keys are converted to.
      Type dataType = ( start != null ) ? start.GetType() : end.GetType();

      if( start == null )
      {
        start = Convert.ChangeType( 0.0, dataType, NumberFormatInfo.InvariantInfo );
      }
      else if( start is string )
      {
        throw new InvalidOperationException( "The start value of the RangeDataNavigationConfiguration cannot be a string. If set in XAML, the data type must be explicitly defined." );
      }
      else if( !( start is ValueType ) )
      {
        throw new InvalidOperationException( "The start value of the RangeDataNavigationConfiguration must be a value type." );
      }

      if( end == null )
      {
        end = Convert.ChangeType( 0.0, dataType, NumberFormatInfo.InvariantInfo );
      }
      else if( end is string )
      {
        throw new InvalidOperationException( "The end value of the RangeDataNavigationConfiguration cannot be a string. If set in XAML, the data type must be explicitly defined." );
      }
      else if( !( end is ValueType ) )
      {
        throw new InvalidOperationException( "The end value of the RangeDataNavigationConfiguration must be a value type." );
      }

      calculatedStart = Convert.ToDouble( start );
      calculatedEnd = Convert.ToDouble( end );

      // A missing step defaults to one unit of the data type, or to zero when start and end are
      // equal, so the same-type check below still passes.
      if( step == null )
      {
        if( calculatedStart != calculatedEnd )
        {
          step = Convert.ChangeType( 1.0, dataType, NumberFormatInfo.InvariantInfo );
        }
        else
        {
          step = Convert.ChangeType( 0.0, dataType, NumberFormatInfo.InvariantInfo );
        }
      }
      else if( step is string )
      {
        throw new InvalidOperationException( "The step value of the RangeDataNavigationConfiguration cannot be a string. If set in XAML, the data type must be explicitly defined." );
      }
      else if( !( step is ValueType ) )
      {
        throw new InvalidOperationException( "The step value of the RangeDataNavigationConfiguration must be a value type." );
      }

      // All three values must share one runtime type; Start as int 1 with End as double 5.0 throws
      // even though both convert to double. After initialization each set is checked on its own,
      // so switching all three values to a new type fails at the first set while the others keep
      // the old type.
      if( ( start.GetType() != end.GetType() ) || ( start.GetType() != step.GetType() ) )
      {
        throw new InvalidOperationException( "The start, end, and step values of the RangeDataNavigationConfiguration must be of the same data type." );
      }

      // The sign of Step is dropped, since direction comes only from Start and End; Step -2 and
      // Step 2 give the same keys.
      calculatedStep = Math.Abs( Convert.ToDouble( step ) );

      // Rejecting zero here keeps the loops in UpdateKeys from adding keys without end.
      if( ( calculatedStep == 0.0 ) && ( calculatedStart != calculatedEnd ) )
      {
        throw new InvalidOperationException( "The step value of the RangeDataNavigationConfiguration cannot be zero when the start and end values differ." );
      }

      return dataType;
    }

    /// <summary>
    /// Builds the keys once initialization ends, covering Start, End and Step values set earlier
    /// while UpdateKeys was returning early.
    /// </summary>
    protected override void EndInitCore()
    {
      base.EndInitCore();

      this.UpdateKeys();
    }

    private static void OnRangeRelatedPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      RangeDataNavigationConfiguration config = sender as RangeDataNavigationConfiguration;

      if( config == null )
      {
        return;
      }

      // Any exception from validation is thrown out of this callback, so an invalid value set
      // after initialization fails at the point it is assigned.
      config.UpdateKeys();
    }

    /// <summary>
    /// The collection is cleared and refilled in place rather than replaced, so wrappers returned
    /// earlier by GetKeys keep reflecting the current keys.
    /// </summary>
    private DeferableObservableCollection<object> m_keys = new DeferableObservableCollection<object>();
  }
}
