using System.Linq.Expressions;
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.AcceptanceCriteria;
using FluentNHibernate.Conventions.Inspections;
using FluentNHibernate.Conventions.Instances;
using FluentNHibernate.Utils;
using Brinotec.Modules.PatientInsurance.Models;
using NHibernate.Proxy;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
  /// <summary>
  /// Fluent NHibernate automapping applies this override to ResourceSequenceItem when overrides are
  /// loaded from this assembly.
  /// </summary>
  public class ResourceSequenceOverride : IAutoMappingOverride<ResourceSequenceItem>
  {
    /// <summary>
    /// Keep a public parameterless constructor, because automapping creates override instances
    /// itself.
    /// </summary>
    public ResourceSequenceOverride()
    {
    }

    /// <summary>
    /// AlternateResourceDetailOverride maps the item's view and columns; the entries of a sequence
    /// group are the rows of that view that carry the group's id in PRIORITY_KEY, so nothing is
    /// added here.
    /// </summary>
    public void Override(AutoMapping<ResourceSequenceItem> mapping)
    {
    }
  }
}
