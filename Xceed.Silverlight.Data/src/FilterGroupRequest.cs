/*
 * Holds a non-empty list of group values, exposed through a read-only view, along with a string
 * for the debugger. The values are copied into a private list at construction, so later changes to
 * the source sequence do not reach the request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Xceed.Silverlight.Data
{
  [DebuggerDisplay( @"FilterGroup = {DebuggerDisplayFilterGroup}" )]
  public sealed class FilterGroupRequest
  {
    private ReadOnlyCollection<FilterGroupValue> m_readOnlyValues;
    private List<FilterGroupValue> m_values = new List<FilterGroupValue>();

    internal FilterGroupRequest( IEnumerable<FilterGroupValue> values )
    {
      if( values == null )
        throw new ArgumentNullException( "values" );
      if( !values.Any() )
        throw new ArgumentException( "At least one value must be specified.", "values" );

      m_values.AddRange( values );
      // Callers get a read-only wrapper over m_values, so they cannot alter the stored values.
      m_readOnlyValues = new ReadOnlyCollection<FilterGroupValue>( m_values );
    }
    
    public IList<FilterGroupValue> Values
    {
      get { return m_readOnlyValues; }
    }

    /// <summary>
    /// For the values 1 and null this yields " {1}, {#null#}".
    /// </summary>
    private String DebuggerDisplayFilterGroup
    {
      get
      {
        var stringBuilder = new StringBuilder();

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
