/*
 * Attaches documentation text for one named parameter to an action method. DocProvider matches
 * Parameter against the parameter's name.
 */
using System;

namespace Brinotec.Infrastructure.Documentation
{
  [AttributeUsage(AttributeTargets.Method)]
  public class ApiParameterDocAttribute : Attribute
  {
    public ApiParameterDocAttribute(string param, string doc)
    {
      this.Parameter = param;
      this.Documentation = doc;
    }

    public string Parameter { get; set; }

    public string Documentation { get; set; }
  }
}
