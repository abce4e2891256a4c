namespace Brinotec.Common.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;

    /// <summary>
    /// The relationship override.
    /// </summary>
    public class RelationshipOverride : IAutoMappingOverride<Relationship>
    {
        /// <summary>
        /// The override.
        /// </summary>
        /// <param name="mapping">
        /// The mapping.
        /// </param>
        public void Override(AutoMapping<Relationship> mapping)
        {
            // Relationships are loaded but changes made to them are never written back.
            mapping.ReadOnly();
            mapping.Map(x => x.Name).Column("RELATIONSHIP");
            // Code comes from the X12_CODE column and the readable name from RELATIONSHIP.
            mapping.Map(x => x.Code).Column("X12_CODE");
            mapping.Table("RELATIONSHIP_9999999_36");
        }
    }
}
