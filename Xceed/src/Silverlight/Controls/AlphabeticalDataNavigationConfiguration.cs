/*
 * Supplies the 26 single-letter keys "A" to "Z". The list is built on the first GetKeys call, and
 * later calls return that same cached list.
 */
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Silverlight.Controls
{
  public sealed class AlphabeticalDataNavigationConfiguration : DataNavigationConfiguration
  {
    public override IList GetKeys()
    {
      if( m_keys == null )
      {
        m_keys = new List<object>( 32 );

        for( char key = 'A'; key <= 'Z'; key++ )
        {
          m_keys.Add( key.ToString() );
        }
      }

      return m_keys;
    }

    private IList m_keys;
  }
}
