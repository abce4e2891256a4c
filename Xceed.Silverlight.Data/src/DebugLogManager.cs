/*
 * Formats trace lines for method calls and passes them to a caller-supplied logger, indenting
 * nested calls by two spaces per level. Each instance is named from its class name plus a
 * per-class counter, so several instances of one class can be told apart in the log. A Before log
 * raises the indentation for the lines that follow it. An After log lowers the indentation before
 * writing its own line, while a return log lowers it only after writing. A null logger turns every
 * call into a no-op.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Xceed.Silverlight.Data
{
  internal class DebugLogManager
  {
    /// <summary>
    /// Holds the next free index for each class name and is shared by every instance of the
    /// manager.
    /// </summary>
    private static Dictionary<string, int> Ids = new Dictionary<string, int>();
    private const string NullString = "(null)";

    private enum LogType
    {
      Single,
      Before,
      /// <summary>
      /// All four names are six characters long, as is the "-----&gt;" prefix used for returns, so
      /// the prefixes line up in the log.
      /// </summary>
      After_,
      Return
    }

    private int m_commentDepth;
    private Action<string> m_logger;
    private string m_childClassName;

    public DebugLogManager( string className, Action<string> logger )
    {
      if( className == null )
        throw new ArgumentNullException( "className" );

      m_logger = logger;

      if( !Ids.ContainsKey( className ) )
        Ids.Add( className, 0 );

      // Example: the first two managers created for "Foo" are named "Foo[0]" and "Foo[1]", because
      // the post-increment stores the next index after reading the current one.
      m_childClassName = String.Format( "{0}[{1}]", className, Ids[ className ]++ );
    }

    public void LogBefore( string callName, params object[] args )
    {
      this.DoLog( LogType.Before, callName, null, args );
    }

    public void LogAfter( string callName, params object[] args )
    {
      this.DoLog( LogType.After_, callName, null, args );
    }

    public void LogSingle( string callName, params object[] args )
    {
      this.DoLog( LogType.Single, callName, null, args );
    }

    public void LogR( string callName, object ret, params object[] args )
    {
      // Replacing a null return with "(null)" keeps ret non-null, so DoLog picks a format with
      // "ret=" and a null return is still shown as a return.
      object strret = ret == null ? DebugLogManager.NullString : ret;
      this.DoLog( LogType.Return, callName, strret, args );
    }

    private void DoLog( LogType logType, string callName, object ret, params object[] args )
    {
      if( m_logger == null )
        return;

      // set call status prefix
      string prefix;
      if( logType == DebugLogManager.LogType.Return )
      {
        prefix = "----->";
      }
      else
      {
        prefix = logType.ToString();
      }

      StringBuilder builder = new StringBuilder();

      for( int index = 0; index < args.Length; index++ )
      {
        builder.Append( args[ index ] == null ? NullString : args[ index ].ToString() );

        // The comma goes only between arguments, so the arguments (1, null) print as "1,(null)".
        if( ( args.Length - 1 ) > index )
          builder.Append( "," );
      }

      string text;

      if( args.Length > 0 )
      {
        // The prefix comes first, then name, call and arguments, for example "Before
        // :Foo[0].Move(3)" or "-----> :Foo[0].Move(3) ret=True".
        string format = ret == null ? "{4} :{0}.{1}({2})" : "{4} :{0}.{1}({2}) ret={3}";
        text = String.Format( CultureInfo.InvariantCulture, format, this.m_childClassName, callName, builder.ToString(), ret, prefix );
      }
      else
      {
        string format = ret == null ? "{3} :{0}.{1}" : "{3} :{0}.{1}, ret={2}";
        text = String.Format( CultureInfo.InvariantCulture, format, this.m_childClassName, callName, ret, prefix );
      }

      // Decrementing here, before the line is built, prints an After line at the same depth as its
      // matching Before line.
      if( logType == DebugLogManager.LogType.After_ )
        m_commentDepth--;

      StringBuilder sb = new StringBuilder( ( m_commentDepth * 2 ) + text.Length );

      sb.Append( ' ', m_commentDepth * 2 );
      sb.Append( text );

      if( logType == DebugLogManager.LogType.Before )
        m_commentDepth++;
      else if( logType == DebugLogManager.LogType.Return )
        m_commentDepth--;

      m_logger( sb.ToString() );
    }
  }
}
