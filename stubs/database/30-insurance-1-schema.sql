-- Stand-in for the Caché files of the PatientInsurance module (Caché can't be had; PostgreSQL 15 stands in): the
-- tables that the PatientInsurance domain maps (Brinotec.Modules.PatientInsurance.Mappings Mappers) and the Brinotec.Modules.PatientInsurance.Models
-- automapping with the Brinotec.Modules.PatientInsurance.Mappings overrides write and read, taken from their SchemaExport and fixed by hand for the Caché
-- layout of 10-common-schema.sql: a top-level file has IEN and ROWID, the same number, drawn from the file's
-- sequence (bmw_bsf_sp.core_setien); a sub-file row's ROWID is "parent||child" and its IEN the child number (a
-- generated column where the mapping does not write IEN, as CompositeIncrementGenerator reads max(IEN));
-- pointers to a file are bigint IENs; set-of-codes tables (<FILE>_SOC_<FIELD>) are keyed by CODE.

-- PATIENT (9000001): the fields the insured patient writes and the patient's benefits read. NAME_NAME is the name
-- of the VA PATIENT entry NAME points to; the triggers below keep it.
alter table bmw.patient
    add column if not exists name_name varchar(255),
    add column if not exists outpt_medrr_release_date date,
    add column if not exists medrr_release_revoked_date date,
    add column if not exists date_of_last_update date,
    add column if not exists date_of_last_reg__update date,
    add column if not exists userlast_update bigint;

create function bmw_bsf_sp.pi_setpatientnamename() returns trigger
    language plpgsql as $$
begin
    new.name_name := (select v.name from bmw.va_patient v where v.ien = new.name);
    return new;
end $$;

create trigger pi_setnamename before insert or update of name on bmw.patient
    for each row execute function bmw_bsf_sp.pi_setpatientnamename();

create function bmw_bsf_sp.pi_setvapatientnamename() returns trigger
    language plpgsql as $$
begin
    update bmw.patient set name_name = new.name where name = new.ien;
    return new;
end $$;

create trigger pi_setnamename after update of name on bmw.va_patient
    for each row execute function bmw_bsf_sp.pi_setvapatientnamename();

-- ASSIGN BENEFITS OBTAINED DATE and RELEASE OF INFORMATION multiples of PATIENT.
create table bmw.assign_benefits_obtained_date_9000001c9000001_71 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    patient bigint,
    assign_benefits_obtained_date date,
    assign_benefits_expired_date date);

create table bmw.release_of_information_9000001c9000001_03601 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    patient bigint,
    release_of_information date);

-- MSP PATIENT: the Medicare secondary payer surveys (short form) and questionnaires (parts 1 to 6).
create table bmw.msp_patient (
    ien bigint primary key,
    rowid bigint not null,
    patient bigint,
    date_survey_given date,
    msp_patient char(1),
    medicare_secondary_reason varchar(255),
    who_completed_the_form bigint,
    signature_date date,
    receiving_bl_benefits char(1),
    date_black_lung_benefits_began date,
    services_paid_by_govt_program char(1),
    has_the_dva_agreed_to_pay char(1),
    was_this_work_related char(1),
    date_of_injuryillness date,
    name_of_workmans_comp_plan bigint,
    patients_policy_or_id_number varchar(255),
    name_of_patients_employer bigint,
    was_this_non_work_related char(1),
    date_of_accident date,
    name_of_tpl_insurer bigint,
    insurance_claim_number varchar(255),
    was_another_party_responsible char(1),
    responsible_party_insurer bigint,
    insurance_claim_number0 varchar(255),
    entitled_to_medicare_based_on varchar(255),
    are_you_currently_employed char(1),
    patients_employer bigint,
    p4_date_of_retirement date,
    is_spouse_currently_employed char(1),
    spouses_employer bigint,
    spouses_date_of_retirement date,
    ghp_based_on_spouse_emp char(1),
    does_ghp_employ_20_or_more char(1),
    name_of_ghp bigint,
    p4_policy_id_number varchar(255),
    p4_group_id_number varchar(255),
    p4_policy_holder varchar(255),
    p4_relationship_to_patient bigint,
    are_you_currently_employed0 char(1),
    p5_employer bigint,
    p5_date_of_retirement date,
    family_mbr_employed char(1),
    family_mbrs_employer bigint,
    ghp_based_on_mbr_employ char(1),
    ghp_employ_100_or_more char(1),
    ghp_name bigint,
    p5_policy_id_number varchar(255),
    p5_group_id_number varchar(255),
    p5_policy_holder varchar(255),
    p5_relationship_to_patient bigint,
    do_you_have_ghp char(1),
    name_of_ghp0 bigint,
    p6_policy_id_number varchar(255),
    p6_group_id_number varchar(255),
    p6_policy_holder varchar(255),
    p6_relationship_to_patient bigint,
    p6_employer bigint,
    recd_kidney_transplant char(1),
    date_of_transplant date,
    recd_maint_dialysis_treat_ char(1),
    date_dialysis_began date,
    date_training_started date,
    within_30_month_period char(1),
    mcr_based_on_ageesrddisabil char(1),
    init_entitlement_to_mcr char(1),
    work_aged_or_disab_apply char(1));

-- MEDICARE ELIGIBLE (IEN = the patient's), its ELIGIBILITY and IMP MSG FORM MCR SIG OBTAINED multiples.
create table bmw.medicare_eligible (
    ien bigint primary key,
    rowid bigint not null,
    patient_name bigint,
    insurer_pointer bigint,
    medicare_number varchar(255),
    suffix bigint,
    qmbslmb varchar(255),
    primary_care_provider varchar(255),
    medicare_card_copy_on_file char(1),
    date_medicare_cc_was_obtained date,
    medicare_name varchar(255),
    medicare_date_of_birth date,
    date_of_last_update date);

create table bmw.eligibility_9000003c9000003_11 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    medicare_eligible bigint,
    elig__date date,
    elig__end_date date,
    coverage_type varchar(255),
    plan_name bigint,
    medicare_name varchar(255),
    id_number varchar(255),
    person_code varchar(255),
    gender varchar(255),
    date_of_birth date,
    group_name bigint);

create table bmw.imp_msg_form_mcr_sig_obtained_9000003c9000003_01201 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    medicare_eligible bigint,
    imp_msg_form_mcr_sig_obtained date);

-- RAILROAD ELIGIBLE (IEN = the patient's) and its ELIGIBILITY multiple.
create table bmw.railroad_eligible (
    ien bigint primary key,
    rowid bigint not null,
    patient_name bigint,
    insurer_pointer bigint,
    railroad_number varchar(255),
    prefix bigint,
    qmbslmb varchar(255),
    primary_care_provider varchar(255),
    rr_card_copy_on_file char(1),
    date_rr_cc_was_obtained date,
    railroad_name varchar(255),
    railroad_date_of_birth date,
    date_of_last_update date);

create table bmw.eligibility_9000005c9000005_11 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    railroad_eligible bigint,
    elig__date date,
    elig__end_date date,
    coverage_type varchar(255),
    plan_name bigint,
    medicare_name varchar(255),
    id_number varchar(255),
    person_code varchar(255),
    gender varchar(255),
    date_of_birth date,
    group_name bigint);

-- MEDICAID ELIGIBLE and its ELIGIBILITY DATES multiple, whose IEN the mapping writes: the start date as an
-- internal date.
create table bmw.medicaid_eligible (
    ien bigint primary key,
    rowid bigint not null,
    patient_name bigint,
    insurer_pointer bigint,
    medicaid_number varchar(255),
    state bigint,
    medicaid_name varchar(255),
    name_of_insured varchar(255),
    relationship_to_insured bigint,
    sex_of_insured varchar(255),
    date_of_last_update date,
    rate_code varchar(255),
    plan_name bigint,
    primary_care_provider varchar(255),
    medicaid_card_copy_on_file char(1),
    date_mcd_cc_was_obtained date,
    group_name bigint,
    medicaid_date_of_birth date);

create table bmw.eligibility_dates_9000004c9000004_11 (
    rowid varchar(255) primary key,
    ien varchar(255),
    medicaid_eligible bigint,
    elig__date date,
    elig__end_date date,
    coverage_type varchar(255));

-- PRIVATE INSURANCE ELIGIBLE (IEN = the patient's), its INSURER multiple, and POLICY HOLDER.
create table bmw.private_insurance_eligible (
    ien bigint primary key,
    rowid bigint not null,
    patient_name bigint);

create table bmw.insurer_9000006c9000006_11 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    private_insurance_eligible bigint,
    insurer bigint,
    coverage bigint,
    relationship bigint,
    elig__date date,
    elig__end_date date,
    name_of_insured varchar(255),
    policy_holder bigint,
    primary_care_provider varchar(255),
    policy_number varchar(255),
    pi_card_copy_on_file char(1),
    date_pi_cc_was_obtained date,
    member_number varchar(255),
    person_code varchar(255));

create table bmw.policy_holder (
    ien bigint primary key,
    rowid bigint not null,
    name_of_policy_holder varchar(255),
    patient_pointer bigint,
    insurance_company bigint,
    policy_number varchar(255),
    coverage_type bigint,
    group_name bigint,
    policy_holders_sex varchar(255),
    holders_address__street varchar(255),
    holders_address__city varchar(255),
    holders_address__state bigint,
    holders_address__zip varchar(255),
    holders_telephone_number varchar(255),
    holders_employment_status varchar(255),
    employer bigint,
    effective_date date,
    expiration_date date,
    date_of_birth date,
    card_name varchar(255));

-- COVERAGE TYPE: the plans an insurer offers.
create table bmw.coverage_type (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    insurer bigint,
    supplemental_to_medicare_yn char(1),
    inactive_date date,
    plan_type varchar(255));

-- EMPLOYER GROUP INSURANCE, its VISIT TYPE multiple (ROWID "group||visit type", IEN the visit type) and the
-- VISIT TYPE file.
create table bmw.employer_group_insurance (
    ien bigint primary key,
    rowid bigint not null,
    group_name varchar(255),
    group_number varchar(255));

create table bmw.visit_type_9999999_77c9999999_7711 (
    rowid varchar(255) primary key,
    ien varchar(255) not null,
    employer_group_insurance bigint,
    visit_type bigint,
    group_number_visit_specific varchar(255));

create table bmw.f3p_visit_type (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    number varchar(255),
    ub92_bill_type varchar(255));

-- THIRD PARTY LIABILITY and WORKMANS COMPENSATION (IEN = the patient's) with their injury multiples.
create table bmw.third_party_liability (
    ien bigint primary key,
    rowid bigint not null,
    patient_name bigint);

create table bmw.date_of_injury_9000041c9000041_0101 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    third_party_liability bigint,
    date_of_injury date,
    insurer bigint,
    policy_number varchar(255),
    effective_date date,
    ending_date date,
    group_name bigint,
    responsible_party_name varchar(255),
    responsible_party_ssn varchar(255),
    patients_attorney varchar(255),
    cause_of_injury varchar(255),
    description_of_injury varchar(255),
    notes varchar(255),
    claim_number varchar(255),
    date_last_worked date,
    disability_start_date date,
    disability_end_date date,
    work_return_auth_date date,
    contact_info varchar(255));

create table bmw.workmans_compensation (
    ien bigint primary key,
    rowid bigint not null,
    name bigint);

create table bmw.date_of_wc_injury_9000042c9000042_11 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    workmans_compensation bigint,
    date_of_wc_injury date,
    entity bigint,
    effective_date date,
    expiration_date date,
    patients_employer bigint,
    group_name bigint,
    name_of_patients_attorney varchar(255),
    type_of_accident varchar(255),
    desc_of_injury varchar(255),
    notes varchar(255),
    claim_filed char(1),
    claim_number varchar(255),
    claim_status varchar(255),
    date_last_worked date,
    disability_start_date date,
    disability_end_date date,
    work_return_auth_date date,
    date_case_closed date,
    contact_info varchar(255));

-- GUARANTOR (IEN = the patient's), its GUARANTOR multiple (an employer, an insurer or a patient) and their
-- EFFECTIVE DATE multiple.
create table bmw.guarantor (
    ien bigint primary key,
    rowid bigint not null,
    patient_name bigint);

create table bmw.guarantor_9000043c9000043_0101 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    guarantor bigint,
    reference_number varchar(255),
    po_number varchar(255),
    date_of_birth date,
    gender varchar(255),
    relationship_to_guarantor bigint,
    guarantor0_checking_employer_file bigint,
    guarantor0_checking_in_insurer_file bigint,
    guarantor0_checking_patient_file bigint);

create table bmw.effective_date_9000043_0101c9000043_0111 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    guarantor_9000043c9000043_0101 varchar(255),
    effective_date date,
    ending_date date);

-- BENEFIT COORDINATOR CASES and its ASSIGNED TO BENEFIT COORD multiple.
create table bmw.benefit_coordinator_cases (
    ien bigint primary key,
    rowid bigint not null,
    patient_name bigint);

create table bmw.assigned_to_benefit_coord_9000044c9000044_11 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    benefit_coordinator_cases bigint,
    date_assigned date,
    assigned_to bigint,
    user_initial varchar(255),
    assigned_by bigint,
    case_number varchar(255),
    case_type varchar(255),
    status varchar(255),
    case_worker varchar(255),
    completed_by bigint,
    date_completed date,
    case_reason varchar(255));

-- PATIENT APPLICATIONS with the applications obtained, their submissions and the submissions' status dates, and
-- the PATIENT APPLICATION TYPES file.
create table bmw.patient_applications (
    ien bigint primary key,
    rowid bigint not null,
    patient_name bigint);

create table bmw.date_application_obtained_9000045c9000045_11 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    patient_applications bigint,
    date_application_obtained date,
    application_type bigint,
    person_receiving_application bigint,
    overall_status_of_application varchar(255),
    benefit_coordinator_case integer);

create table bmw.date_application_submitted_9000045_11c9000045_1101 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    date_application_obtained_9000045c9000045_11 varchar(255),
    date_application_submitted date,
    application_submitted_via varchar(255),
    reason_for_submission varchar(255),
    submitted_by bigint);

create table bmw.status_date_9000045_1101c9000045_110101 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    date_application_submitted_9000045_11c9000045_1101 varchar(255),
    status_date date,
    status varchar(255));

create table bmw.patient_application_types (
    ien bigint primary key,
    rowid bigint not null,
    application_type varchar(255),
    inactive char(1));

-- PRIOR AUTHORIZATIONS with its ENCOUNTER DATE multiple and the encounters' contacts and added days.
create table bmw.prior_authorizations (
    ien bigint primary key,
    rowid bigint not null,
    patient_name bigint);

create table bmw.encounter_date_9000046c9000046_11 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    prior_authorizations bigint,
    encounter_date date,
    actual_admissionvisit_date date,
    authorization_type varchar(255),
    insurance_company bigint,
    preauth_date date,
    preauth_number varchar(255),
    authorized_days varchar(255),
    max_dollar_amount varchar(255),
    authorized_visits varchar(255),
    authorization_status varchar(255),
    encounter_notes varchar(255),
    service_category varchar(255));

create table bmw.authorization_contacts_9000046_11c9000046_1101 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    encounter_date_9000046c9000046_11 varchar(255),
    contact_date date,
    contact_person varchar(255),
    contact_phone varchar(255),
    contact_email varchar(255),
    contact_fax varchar(255),
    contact_notes varchar(255));

create table bmw.additional_days_authorized_9000046_11c9000046_1201 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    encounter_date_9000046c9000046_11 varchar(255),
    date_auth_obtained date,
    reference_number varchar(255),
    contact_person varchar(255),
    contact_phone varchar(255),
    contact_email varchar(255),
    contact_fax varchar(255),
    number_of_days_authorized integer,
    number_of_visits_authorized integer,
    additional_days_notes varchar(255));

-- CATEGORY PRIORITIZING: a patient's coverages in the order each category bills them from an effective date on.
-- INSURER holds an insurer's IEN, or for a guarantor patient the reference "AUPNPAT(n,0)".
create table bmw.category_prioritizing (
    ien bigint primary key,
    rowid bigint not null,
    patient bigint,
    insurer varchar(255),
    category varchar(255),
    effective_date_of_priority date not null,
    elig_begin_date date,
    elig_end_date date,
    user_14 bigint,
    priority integer,
    coverage_type varchar(255),
    policy_number varchar(255),
    policy_holder varchar(255),
    plan_pointer bigint,
    record_ptr varchar(255),
    datetime_of_entry timestamp not null);

-- Reference files keyed by ROWID.
create table bmw.medicare_suffix (
    ien bigint primary key,
    rowid bigint not null,
    code varchar(255),
    inactive char(1));

create table bmw.railroad_prefix (
    ien bigint primary key,
    rowid bigint not null,
    code varchar(255),
    inactive char(1));

create table bmw.service_category (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    abbreviation varchar(255),
    inactive char(1));

create table bmw.eligibility_service_type (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    code varchar(255),
    inactive char(1));

-- Set-of-codes tables.
create table bmw.msp_patient_soc_medicare_secondary_reason (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.msp_patient_soc_entitled_to_medicare_based_on (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.medicare_eligible_soc_qmbslmb (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.railroad_eligible_soc_qmbslmb (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.policy_holder_soc_holders_employment_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.coverage_type_soc_plan_type (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.f3p_visit_type_soc_ub92_bill_type (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.date_of_wc_injury_9000042c9000042_11_soc_claim_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.assigned_to_benefit_coord_9000044c9000044_11_soc_case_type (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.assigned_to_benefit_coord_9000044c9000044_11_soc_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.date_application_obtained_9000045c9000045_11_soc_overall_status_of_application (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.date_application_submitted_9000045_11c9000045_1101_soc_application_submitted_via (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.status_date_9000045_1101c9000045_110101_soc_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.encounter_date_9000046c9000046_11_soc_authorization_type (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.encounter_date_9000046c9000046_11_soc_authorization_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.category_prioritizing_soc_category (code varchar(255) primary key, meaning varchar(255), inactive char(1));

-- One sequence and IEN/ROWID trigger for each top-level file above.
do $$
declare
    file text;
begin
    foreach file in array array['msp_patient', 'medicare_eligible', 'railroad_eligible', 'medicaid_eligible',
                                'private_insurance_eligible', 'policy_holder', 'coverage_type', 'employer_group_insurance',
                                'f3p_visit_type', 'third_party_liability', 'workmans_compensation', 'guarantor',
                                'patient_application_types', 'category_prioritizing', 'medicare_suffix', 'railroad_prefix',
                                'service_category', 'eligibility_service_type'] loop
        execute format('create sequence bmw.%I start with 1000', file || '_ien');
        execute format('create trigger setien before insert on bmw.%I for each row execute function bmw_bsf_sp.core_setien(%L)',
                       file, 'bmw.' || file || '_ien');
    end loop;
end $$;

-- BENEFIT COORDINATOR CASES, PATIENT APPLICATIONS and PRIOR AUTHORIZATIONS are DINUM files: an entry's IEN is the
-- IEN of its patient (PATIENT_NAME), so that "patient||n" names the entry's sub-records.
create function bmw_bsf_sp.pi_setdinum() returns trigger
    language plpgsql as $$
begin
    new.ien := coalesce(new.ien, new.rowid, new.patient_name);
    new.rowid := new.ien;
    return new;
end $$;

create trigger setien before insert on bmw.benefit_coordinator_cases for each row execute function bmw_bsf_sp.pi_setdinum();
create trigger setien before insert on bmw.patient_applications for each row execute function bmw_bsf_sp.pi_setdinum();
create trigger setien before insert on bmw.prior_authorizations for each row execute function bmw_bsf_sp.pi_setdinum();
