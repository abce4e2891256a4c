/*
 * Adds to OperatorsInpatientList a multi-value ward parameter, filled from the facility's wards,
 * and groups the rows by Ward.
 */
using Telerik.Reporting;

namespace Brinotec.Modules.Adt.Reports
{
    /// <summary>
    /// The patients currently admitted on the chosen wards of the facility, ward by ward.
    /// </summary>
    public class InPatientByWard : OperatorsInpatientList
    {
        public InPatientByWard()
            : base("Current Inpatients by Ward/Room Report")
        {
            // The default selects every ward the data source offers.
            var wards = AddParameter("rpWards", ReportParameterType.String, "= AllValues(Fields.ien)", true);
            wards.MultiValue = true;
            var wardsDataSource = new ObjectDataSource { Name = "WardsDS", DataSource = typeof(UserFunctions), DataMember = "GetWardsByDivision" };
            wardsDataSource.Parameters.Add(new ObjectDataSourceParameter("facilityId", typeof(string), "= Parameters.rpFacilityId.Value"));
            wards.AvailableValues.DataSource = wardsDataSource;
            wards.AvailableValues.DisplayMember = "= Fields.name";
            wards.AvailableValues.ValueMember = "= Fields.ien";
            // Typed as object because a multi-value parameter passes several ward IENs rather than
            // one string.
            Bind("wards", typeof(object), "= Parameters.rpWards.Value");

            var wardGroup = new Group { Name = "wardGroup" };
            wardGroup.Groupings.Add(new Grouping("= Fields.Ward"));
            Groups.Add(wardGroup);
        }
    }
}
