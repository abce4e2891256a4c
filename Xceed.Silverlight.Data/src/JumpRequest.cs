/*
 * Holds a non-empty list of jump values and a declared start position, exposed read-only. The
 * values are copied at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Xceed.Silverlight.Data
{
  [DebuggerDisplay( @"Jump = {DebuggerDisplayJump}" )]
  public sealed class JumpRequest
  {
    private ReadOnlyCollection<JumpValue> m_readOnlyValues;
    private JumpStartPosition m_startPosition;
    private List<JumpValue> m_values = new List<JumpValue>();

    internal JumpRequest( IEnumerable<JumpValue> values, JumpStartPosition startPosition )
    {
      if( values == null )
        throw new ArgumentNullException( "values" );
      if( !values.Any() )
        throw new ArgumentException( "At least one value must be specified.", "values" );
      // Enum.IsDefined rejects integers cast to JumpStartPosition that match none of its declared
      // members.
      if( !Enum.IsDefined( typeof( JumpStartPosition ), startPosition ) )
        throw new ArgumentException( "An invalid start position was specified.", "startPosition" );
      
      m_values.AddRange( values );
      m_readOnlyValues = new ReadOnlyCollection<JumpValue>( m_values );
      m_startPosition = startPosition;
    }

    public IList<JumpValue> Values
    {
      get { return m_readOnlyValues; }
    }
    
    public JumpStartPosition StartPosition
    {
      get { return m_startPosition; }
    }

    /// <summary>
    /// Prints "Before" only for JumpStartPosition.Before and "After" for every other position, then
    /// each value. For example, Before with the values 1 and null gives "Before {1}, {#null#}".
    /// </summary>
    private String DebuggerDisplayJump
    {
      get
      {
        var builder = new StringBuilder();

        if( m_startPosition == JumpStartPosition.Before )
        {
          builder.Append( "Before" );
        }
        else
        {
          builder.Append( "After" );
        }

        var first = true;
        foreach( var value in m_values )
        {
          if( !first )
          {
            builder.Append( "," );
          }
          else
          {
            first = false;
          }

          var realValue = value.Value;

          builder.Append( " {" );
          if( realValue == null )
            builder.Append( "#null#" );
          else
            builder.Append( realValue.ToString() );
          builder.Append( "}" );
        }

        return builder.ToString();
      }
    }
  }
}
