/*
 * An immutable value describing one jump-move-and-fetch request: the start position, the move
 * count, the fetch count, whether the move may be approximate, and the data source context. Every
 * constructor funnels into the five-argument one, defaulting approximateMove to false and the
 * context to null. Each CreateWithNew method returns a copy with a single field replaced, so a
 * request changes only by replacing the whole value, as ReactiveOperationInfo does.
 */
namespace Xceed.Silverlight.Data
{
  internal struct JumpMoveAndFetchParameters
  {
    private SourcePosition m_sourcePosition;
    /// <summary>
    /// Signed: callers in this document pass 1 when starting from BeforeFirst and -1 when starting
    /// from AfterLast.
    /// </summary>
    private long m_expectedMoveCount;
    /// <summary>
    /// Zero disables fetching. FetchAll passes int.MaxValue for forward order and int.MinValue for
    /// reverse order.
    /// </summary>
    private int m_expectedFetchCount;
    private bool m_approximateMove;
    private DataSourceContext m_context;

    internal JumpMoveAndFetchParameters( SourcePosition sourcePosition, long expectedMoveCount, int expectedFetchCount )
      : this( sourcePosition, expectedMoveCount, expectedFetchCount, (DataSourceContext)null )
    {
    }

    internal JumpMoveAndFetchParameters( SourcePosition sourcePosition, long expectedMoveCount, int expectedFetchCount, bool approximateMove )
      : this( sourcePosition, expectedMoveCount, expectedFetchCount, approximateMove, null )
    {
    }

    internal JumpMoveAndFetchParameters( SourcePosition sourcePosition, long expectedMoveCount, int expectedFetchCount, DataSourceContext context )
      : this( sourcePosition, expectedMoveCount, expectedFetchCount, false, context )
    {
    }

    internal JumpMoveAndFetchParameters( SourcePosition sourcePosition, long expectedMoveCount, int expectedFetchCount, bool approximateMove, DataSourceContext context )
    {
      m_sourcePosition = sourcePosition;
      m_expectedMoveCount = expectedMoveCount;
      m_expectedFetchCount = expectedFetchCount;
      m_approximateMove = approximateMove;
      m_context = context;
    }

    internal SourcePosition SourcePosition
    {
      get
      {
        return m_sourcePosition;
      }
    }

    internal long ExpectedMoveCount
    {
      get
      {
        return m_expectedMoveCount;
      }
    }

    internal int ExpectedFetchCount
    {
      get
      {
        return m_expectedFetchCount;
      }
    }

    internal bool ApproximateMove
    {
      get
      {
        return m_approximateMove;
      }
    }

    internal DataSourceContext Context
    {
      get
      {
        return m_context;
      }
    }

    /// <summary>
    /// The source position is the only field replaced, and the move count, fetch count, approximate
    /// flag and context are all carried over.
    /// </summary>
    internal JumpMoveAndFetchParameters CreateWithNewSourcePosition( SourcePosition sourcePosition )
    {
      return new JumpMoveAndFetchParameters( sourcePosition, m_expectedMoveCount, m_expectedFetchCount, m_approximateMove, m_context );
    }

    internal JumpMoveAndFetchParameters CreateWithNewMoveCount( long expectedMoveCount )
    {
      return new JumpMoveAndFetchParameters( m_sourcePosition, expectedMoveCount, m_expectedFetchCount, m_approximateMove, m_context );
    }

    internal JumpMoveAndFetchParameters CreateWithNewFetchCount( int expectedFetchCount )
    {
      return new JumpMoveAndFetchParameters( m_sourcePosition, m_expectedMoveCount, expectedFetchCount, m_approximateMove, m_context );
    }

    internal JumpMoveAndFetchParameters CreateWithNewApproximateMoving( bool approximateMove )
    {
      return new JumpMoveAndFetchParameters( m_sourcePosition, m_expectedMoveCount, m_expectedFetchCount, approximateMove, m_context );
    }

    internal JumpMoveAndFetchParameters CreateWithNewContext( DataSourceContext context )
    {
      return new JumpMoveAndFetchParameters( m_sourcePosition, m_expectedMoveCount, m_expectedFetchCount, m_approximateMove, context );
    }
  }
}
