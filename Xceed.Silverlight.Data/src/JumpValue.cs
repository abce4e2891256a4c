/*
 * One value within a JumpRequest; its storage comes from MemberValue.
 */
using System;
using System.Diagnostics;

namespace Xceed.Silverlight.Data
{
  [DebuggerDisplay( @"Value = {Value}" )]
  public sealed class JumpValue : MemberValue
  {
    internal JumpValue( Object value )
      : base( value )
    {
    }
  }
}
