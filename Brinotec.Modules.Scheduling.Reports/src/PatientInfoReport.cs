/*
 * Builds the address block of a letter in code: a detail section of five stacked lines fed by
 * GetPatientInfo. That method's patient and facility arguments come from the rpPatientId and
 * rpFacilityId parameters.
 */
using System.Collections.Generic;
using System.Data;
using Brinotec.Common.Reports;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;

namespace Brinotec.Modules.Scheduling.Reports
{
    /// <summary>
    /// The address block of an appointment letter: the patient's name and address, with the phone number and the
    /// health record number of the facility when rpShowPhone and rpShowHrn ask for them.
    /// </summary>
    public class PatientInfoReport : Report
    {
        public PatientInfoReport()
        {
            InitializeComponent();
        }

        public static IDataAdapter GetPatientInfo(string patientId, string facilityId)
        {
            // The order follows the ? markers: the facility marker sits in the join, before the
            // patient marker in the where clause.
            var values = new List<object> { facilityId, patientId };
            // The outer joins keep the patient row when there is no state match or no health
            // record at that facility; those fields are then null.
            return ListReport.Select(ReportsContainerProvider.Instance.GetUnitOfWork(), "select pdv.NAME as Name, pdv.ADDRESS_STREET_LINE1 as Street, pdv.ADDRESS_CITY as City, st.ABBREVIATION as State, " +
                                     "pdv.ADDRESS_ZIP_CODE as Zip, pdv.ADDRESS_RESIDENCE_PHONE as Phone, hrn.HEALTH_RECORD_NO_ as Hrn " +
                                     "from BMW_BSF_VW.AG_PATIENT_DEMOGRAPHICS_VIEW pdv left outer join BMW.State st on pdv.ADDRESS_STATE_ID = st.IEN " +
                                     "left outer join BMW.health_record_no__9000001c9000001_41 hrn on hrn.PATIENT = pdv.ROWID and hrn.HEALTH_RECORD_FAC = ? " +
                                     "where pdv.ROWID = ?", values);
        }

        /// <summary>
        /// Each line is a 4 by 0.2 inch text box placed 0.2 inch below the one before. Items 3 and
        /// 4 are the phone and HRN lines, shown only when their parameters are true; both default
        /// to false.
        /// </summary>
        private void InitializeComponent()
        {
            var detail = new DetailSection { Name = "detail", Height = Unit.Inch(1) };
            var lines = new[] { "= Fields.Name", "= Fields.Street", "= Fields.City + ', ' + Fields.State + ' ' + Fields.Zip", "= Fields.Phone", "= 'HRN: ' + Fields.Hrn" };
            for (var i = 0; i < lines.Length; i++)
            {
                var textBox = new TextBox
                {
                    Name = "textBox" + (i + 1),
                    Value = lines[i],
                    Location = new PointU(Unit.Inch(0), Unit.Inch(0.2 * i)),
                    Size = new SizeU(Unit.Inch(4), Unit.Inch(0.2))
                };
                detail.Items.Add(textBox);
            }
            detail.Items[3].Bindings.Add(new Binding("Visible", "= Parameters.rpShowPhone.Value"));
            detail.Items[4].Bindings.Add(new Binding("Visible", "= Parameters.rpShowHrn.Value"));
            Items.Add(detail);

            var patientInfoDS = new ObjectDataSource { Name = "PatientInfoDS", DataSource = typeof(PatientInfoReport), DataMember = "GetPatientInfo" };
            patientInfoDS.Parameters.Add(new ObjectDataSourceParameter("patientId", typeof(string), "= Parameters.rpPatientId.Value"));
            patientInfoDS.Parameters.Add(new ObjectDataSourceParameter("facilityId", typeof(string), "= Parameters.rpFacilityId.Value"));
            DataSource = patientInfoDS;
            Name = "PatientInfoReport";

            ReportParameters.Add(new ReportParameter { Name = "rpPatientId" });
            ReportParameters.Add(new ReportParameter { Name = "rpShowPhone", Type = ReportParameterType.Boolean, Value = false });
            ReportParameters.Add(new ReportParameter { Name = "rpFacilityId" });
            ReportParameters.Add(new ReportParameter { Name = "rpShowHrn", Type = ReportParameterType.Boolean, Value = false });
            ReportParameters.Add(new ReportParameter { Name = "rpFontSize", Type = ReportParameterType.Float, Value = "1" });
        }
    }
}
