/*
 * Maps InternetAccessQuestion onto the view AG_INTERNET_ACCESS_QUESTION_VIEW in schema BMW_BSF_VW,
 * and also describes that view through Name and Version. Name repeats the table string literally,
 * so renaming the view means changing both places.
 */
using System;
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.NHIbernateExtensions;

using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides {
    public class InternetAccessQuestionOverride : IAutoMappingOverride<InternetAccessQuestion>, IViewDefinition
    {
        public void Override(AutoMapping<InternetAccessQuestion> mapping)
        {
			// ZeroOneType converts this column for CanYouAccessTheInternet in place of the default
			// mapping.
			mapping.Map(x => x.CanYouAccessTheInternet).Column("CAN_YOU_ACCESS_THE_INTERNET").CustomType<ZeroOneType>();
			// The access methods form a collection of plain values held in a separate table and
			// joined back through the key column. NHibernate reads and writes them through the
			// camelCase backing field, and Fetch.Select loads them with their own query rather
			// than a join.
			mapping.HasMany(x => x.InternetAccessMethod).Table("INTERNET_ACCESS_METHOD_9000001_81C9000001_811").KeyColumn("INTERNET_ACCESS_QUESTION_DATE_9000001C9000001_81").Element("INTERNET_ACCESS_METHOD").Access.CamelCaseField().Fetch.Select();
			mapping.Table("AG_INTERNET_ACCESS_QUESTION_VIEW");
			mapping.Schema("BMW_BSF_VW");

        }
    	public string Name
		{
			get { return "AG_INTERNET_ACCESS_QUESTION_VIEW"; }
		}

		public Brinotec.Infrastructure.Version Version
		{
			// Each read builds a new Version object for 3.0.0.
			get { return new Brinotec.Infrastructure.Version( 3, 0, 0); }
		}
    }
}
