/*
 * Holds a non-empty list of find values and a declared FindPosition, with a read-only view and a
 * string for the debugger. The values are copied at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Xceed.Silverlight.Data
{
  [DebuggerDisplay( @"Find = {DebuggerDisplayFind}" )]
  public sealed class FindRequest
  {
    private ReadOnlyCollection<FindValue> m_readOnlyValues;
    private List<FindValue> m_values = new List<FindValue>();

    internal FindRequest( IEnumerable<FindValue> values, FindPosition position )
    {
      if( values == null )
        throw new ArgumentNullException( "values" );
      if( !values.Any() )
        throw new ArgumentException( "At least one value must be specified.", "values" );
      // Enum.IsDefined rejects integers cast to FindPosition that match none of its declared
      // members.
      if( !Enum.IsDefined( typeof( FindPosition ), position ) )
        throw new ArgumentException( "The specified position is invalid.", "position" );
      
      m_values.AddRange( values );
      m_readOnlyValues = new ReadOnlyCollection<FindValue>( m_values );
      this.Position = position;
    }

    public IList<FindValue> Values
    {
      get { return m_readOnlyValues; }
    }
    
    public FindPosition Position { get; private set; }

    private String DebuggerDisplayFind
    {
      get
      {
        var stringBuilder = new StringBuilder();
        // The doubled braces produce the position's name inside literal braces, followed by each
        // value as " {value}" separated by commas, with null shown as "#null#".
        stringBuilder.AppendFormat( "{{{0}}}", this.Position );

        var first = true;
        foreach( var value in m_values )
        {
          if( !first )
          {
            stringBuilder.Append( "," );
          }
          else
          {
            first = false;
          }

          var realValue = value.Value;
          
          stringBuilder.Append( " {" );
          if( realValue == null )
            stringBuilder.Append( "#null#" );
          else
            stringBuilder.Append( realValue.ToString() );
          stringBuilder.Append( "}" );
        }

        return stringBuilder.ToString();
      }
    }
  }
}
