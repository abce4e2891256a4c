/*
 * Attaches a documentation string to a Web API action method, which DocProvider reads.
 */
using System;

namespace Brinotec.Infrastructure.Documentation
{
    [AttributeUsage(AttributeTargets.Method)]
  public class ApiDocAttribute : Attribute
  {
    public ApiDocAttribute(string doc)
    {
      this.Documentation = doc;
    }

    public string Documentation { get; set; }
  }
}
