/*
 * Spinner control that uses its own type as default style key and stays out of tab navigation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Xceed.Silverlight.ListBox
{
  public class LoadingSpinner : SpinnerBase
  {
    public LoadingSpinner()
    {
      // IsTabStop isn't inherited
      this.DefaultStyleKey = typeof( LoadingSpinner );
      this.IsTabStop = false;
    }
  }
}
