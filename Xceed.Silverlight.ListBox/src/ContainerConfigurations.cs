/*
 * Concrete container configuration set that adds only a public parameterless constructor to
 * ContainerConfigurationsBase.
 */
using System.Windows;
using Xceed.Silverlight.DragDrop;
using Xceed.Silverlight.ListBox;
using Xceed.Silverlight.ListBox.Utils;
using Xceed.Silverlight.Utils;

namespace Xceed.Silverlight.ListBox
{
  public class ContainerConfigurations : ContainerConfigurationsBase
  {
    public ContainerConfigurations()
    {

    }
  }
}
