/*
 * One value within a FilterGroupRequest; its storage comes from MemberValue.
 */
using System;
using System.Diagnostics;

namespace Xceed.Silverlight.Data
{
  [DebuggerDisplay( @"Value = {Value}" )]
  public sealed class FilterGroupValue : MemberValue
  {
    internal FilterGroupValue( Object value )
      : base( value )
    {
    }
  }
}
