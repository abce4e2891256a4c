/*
 * Holds a facility's Id and Name as plain settable properties.
 */
namespace Brinotec.Infrastructure.Core
{
  public class FacilityConfiguration
  {
    public string Id { get; set; }
    public string Name { get; set; }
  }
}
