/*
 * Maps the registration parameters entity to the REGISTRATION_PARAMETERS table for NHibernate, one
 * row per site. The constructor declares the identifier, a reference to the site and one column
 * per setting. Most settings are flags stored through one of the custom yes/no or zero/one types,
 * and a few keep the default type of their property.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using NHibernate.Type;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public class RegistrationParametersEntityMap : ClassMap<RegistrationParametersEntity>
    {
        public RegistrationParametersEntityMap()
        {
            // The foreign generator copies the key from the entity held in SiteName. The row
            // therefore shares its IEN with its site, and SiteName must be set before the entity
            // is saved; if it is null, NHibernate fails instead of making up an id.
            Id(x => x.Id).Column("IEN").GeneratedBy.Foreign("SiteName");
            // SITE_NAME holds the site's key, and References turns it into the site entity rather
            // than a raw value.
            References(x => x.SiteName).Column("SITE_NAME");
            // The flags below go through YesNoType, so the stored form of each value is decided by
            // that type and not by the entity.
            Map(x => x.TribalBloodQuantum).Column("Ask_for_TRIBAL_BLOOD_QUANTUM").CustomType<YesNoType>();
            Map(x => x.TribalEnrollmentNumber).Column("Ask_TRIBAL_ENROLLMENT_NUMBER").CustomType<YesNoType>();
            Map(x => x.OtherNames).Column("Ask_for_OTHER_NAMES").CustomType<YesNoType>();
            Map(x => x.MedicaidData).Column("Ask_for_MEDICAID_DATA ").CustomType<YesNoType>();
            Map(x => x.PrivateInsuranceData).Column("Ask_for_PRIVATE_INSURANCE_DATA").CustomType<YesNoType>();
            Map(x => x.DisplayMigrantWorker).Column("Disp_MIGRANT_WORKER").CustomType<YesNoType>();
            Map(x => x.DisplayHomless).Column("Disp_HOMELESS").CustomType<YesNoType>();
            Map(x => x.DisplayHouseholdNumberAndIncome).Column("Disp__HSHLDHSHLD_INC").CustomType<YesNoType>();
            Map(x => x.AskDirectionsToPatientsHome).Column("Ask_DIRECTIONS_TO_PAT_S_HOME").CustomType<YesNoType>();
            Map(x => x.AskForNextOfKin).Column("Ask_for_NEXT_OF_KIN").CustomType<YesNoType>();
            Map(x => x.AskForOtherTribes).Column("Ask_for_OTHER_TRIBES").CustomType<YesNoType>();
            Map(x => x.AskForAdditionalRegInfo).Column("Ask_for_ADDITIONAL_REG__INFO_").CustomType<YesNoType>();
            // These settings use ZeroOneType instead of YesNoType, so their columns hold a
            // different encoding. Switching the type on one of them changes how existing rows are
            // read.
            Map(x => x.DisplayEthnicity).Column("Show_ethnicity_on_Page_2").CustomType<ZeroOneType>();
            Map(x => x.InsurerSequencingRequired).Column("INSURER_SEQUENCING_REQD").CustomType<ZeroOneType>();
            Map(x => x.LinkAobToRoiField).Column("LINK_AOB_TO_ROI_FIELD").CustomType<YesNoType>();
            // No custom type is given here, so NHibernate derives the column type from the
            // property's own type, as it does for the other unconverted settings further down.
            Map(x => x.ExtraIdentifiersToScan).Column("Add_extra_IDENTIFIERS_to_SCAN");
            Map(x => x.DeceasedPatientsInLookUps).Column("DECEASED_PATIENTS_in_lookups").CustomType<YesNoType>();
            Map(x => x.LimitedDateOfBirthEditing).Column("Limited_DOB_editing").CustomType<YesNoType>();
            Map(x => x.OfficialRegisteringFacility).Column("OFFICIAL_REGISTERING_FACILITY").CustomType<YesNoType>();
            Map(x => x.UseEmbossedCardFormat).Column("USE_EMBOSSED_CARD_FORMAT").CustomType<YesNoType>();
            Map(x => x.AskForTapeNumberOnExport).Column("Ask_for_Tape_Number_on_EXPORT").CustomType<YesNoType>();
            // EligibilityUploadDirectory is the only setting that goes through YesNullType.
            Map(x => x.EligibilityUploadDirectory).Column("ELIGIBILITY_UPLOAD_DIRECTORY").CustomType<YesNullType>();
            Map(x => x.PrintEthnicityOnFaceSheet).Column("Print_Ethnicity_on_Face_Sheet").CustomType<ZeroOneType>();
            Map(x => x.DisplayRaceOnFaceSheet).Column("Display_RACE_on_face_sheet").CustomType<ZeroOneType>();
            Map(x => x.PrintAdditionalInfo).Column("Print_ADDITIONAL_INFO").CustomType<YesNoType>();
            Map(x => x.HowManyAdditionalInfoLines).Column("Prnt_how_many_ADDIT_INFO_lines");
            Map(x => x.PrintHistoricalAddressInfo).Column("Print_HX_ADDRESS_INFO").CustomType<ZeroOneType>();
            Map(x => x.HistoricalAddressFaceSheetDisplayLimit).Column("HX_ADDRS_FACE_SHEET_DIS_LIMIT");
            Map(x => x.PrintHouseholdNumberAndIncome).Column("Prnt__HSHLDHSHLD_INC").CustomType<YesNoType>();
            Map(x => x.PrintValidationSatementOnFaceSheet).Column("PRINT_VALID_STMT_ON_FACESHEET").CustomType<YesNoType>();
            Map(x => x.MedicaidNineMonthsOnFaceSheet).Column("Medicaid_9_mos__on_Face_Sheet").CustomType<YesNoType>();
            Map(x => x.PrintLocationOfHome).Column("Print_LOCATION_OF_HOME").CustomType<YesNoType>();
            Map(x => x.SsnLetterAddressPosition).Column("SSN_LETTER_ADDRESS_POSITION");
            Map(x => x.NewEligBicRulesImplemented).Column("New_EligBIC_Rules_implemented");
            Map(x => x.BicsPrintedAsRequested).Column("BICS_PRINTED_AS_REQUESTED");

            // Table can come after the column calls because FluentNHibernate collects the whole
            // map before it builds the mapping.
            Table("REGISTRATION_PARAMETERS");
        }
    }
}
