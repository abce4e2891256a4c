/*
 * One value within a FindRequest; its storage comes from MemberValue.
 */
using System;
using System.Diagnostics;

namespace Xceed.Silverlight.Data
{
  [DebuggerDisplay( @"Value = {Value}" )]
  public sealed class FindValue : MemberValue
  {
    internal FindValue( Object value )
      : base( value )
    {
    }
  }
}
