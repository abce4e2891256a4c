/*
 * A mutable holder for one jump-move-and-fetch operation, with the request kept as a
 * JumpMoveAndFetchParameters value and the outcome kept in fields. Because the parameters struct
 * is immutable, each request setter rebuilds m_parameters through the matching CreateWithNew
 * method, and GetParameters returns the current copy. The context is fixed at construction and
 * cannot be null. DebuggerDisplayString gives a one-line summary in the debugger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Text;

namespace Xceed.Silverlight.Data
{
  [DebuggerDisplay( "{DebuggerDisplayString}" )]
  internal sealed class ReactiveOperationInfo<T>
  {
    JumpMoveAndFetchParameters m_parameters;

    /// <summary>
    /// These outcome fields are filled in by the code that runs the operation, and the constructor
    /// here sets only the first three.
    /// </summary>
    internal long? ActualMoveCount;
    internal ICollection<T> FetchedItems;
    internal bool Result;
    internal SourcePosition EndPosition;
    internal RelativeOffset EndPositionOffset;
    internal EstimateInt64 TotalCount;

    internal ReactiveOperationInfo( SourcePosition sourcePosition, long expectedMoveCount, int expectedFetchCount, bool approximateMove, DataSourceContext context )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      this.m_parameters = new JumpMoveAndFetchParameters( sourcePosition, expectedMoveCount, expectedFetchCount, approximateMove, context );

      this.ActualMoveCount = null;
      this.FetchedItems = null;
      // Result starts as true, so the operation counts as successful until some code sets it to
      // false.
      this.Result = true;
    }

    internal SourcePosition SourcePosition
    {
      get
      {
        return this.m_parameters.SourcePosition;
      }
      set
      {
        m_parameters = m_parameters.CreateWithNewSourcePosition( value );
      }
    }

    internal long ExpectedMoveCount
    {
      get
      {
        return this.m_parameters.ExpectedMoveCount;
      }
      set
      {
        m_parameters = m_parameters.CreateWithNewMoveCount( value );
      }
    }

    internal int ExpectedFetchCount
    {
      get
      {
        return this.m_parameters.ExpectedFetchCount;
      }
      set
      {
        m_parameters = m_parameters.CreateWithNewFetchCount( value );
      }
    }

    internal bool ApproximateMove
    {
      get
      {
        return this.m_parameters.ApproximateMove;
      }
      set
      {
        this.m_parameters = m_parameters.CreateWithNewApproximateMoving( value );
      }
    }

    internal DataSourceContext Context
    {
      get
      {
        return this.m_parameters.Context;
      }
    }


    private string DebuggerDisplayString
    {
      get
      {
        string prefix = this.ApproximateMove ? "approximative" : "precise";

        string items;

        if( this.FetchedItems != null )
        {
          StringBuilder builder = new StringBuilder();

          foreach( var item in this.FetchedItems )
          {
            if( builder.Length > 0 )
              builder.Append( "," );

            DataPath path = item as DataPath;

            // Each fetched item is shown as the last child of its path, and the items are
            // separated by commas.
            builder.Append( path.LastChild.ToString() );
          }

          items = builder.ToString();
        }
        else
        {
          items = "null";
        }

        // The source is padded to 70 characters so that the following columns line up, and the
        // move count is followed by "precise" or "approximative".
        return String.Format( "Operation: Source={0}, Move={1} {5}, Fetch={2}, EndPosition={3}, FetchedItems=({4})", this.SourcePosition.ToString().PadRight( 70 ), this.ExpectedMoveCount, this.ExpectedFetchCount, this.EndPosition, items, prefix );
      }
    }

    internal JumpMoveAndFetchParameters GetParameters()
    {
      return m_parameters;
    }
  }
}
