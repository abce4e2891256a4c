/*
 * Event data that carries which ConfigurationType changed; the value is fixed at construction and
 * read-only afterwards.
 */
using System;

namespace Xceed.Silverlight.ListBox
{
  internal class ConfigurationChangedEventArgs: EventArgs
  {
    public ConfigurationChangedEventArgs( ConfigurationType configurationType )
    {
      this.ConfigurationType = configurationType;
    }

    public ConfigurationType ConfigurationType
    {
      get;
      private set;
    }
  }
}
