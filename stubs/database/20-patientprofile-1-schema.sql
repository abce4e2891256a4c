-- Stand-in for the Caché files of the PatientProfile module (Caché can't be had; PostgreSQL 15 stands in): the
-- tables that the PatientProfile domain maps (Brinotec.Modules.PatientProfile.Mappings Mappers) and the Brinotec.Modules.PatientProfile.Models
-- automapping with the Brinotec.Modules.PatientProfile.Mappings overrides write and read, taken from their SchemaExport and fixed by hand for the Caché
-- layout of 10-common-schema.sql: a top-level file has IEN and ROWID, the same number, drawn from the file's
-- sequence (bmw_bsf_sp.core_setien); a sub-file row's ROWID is "parent||child" and its IEN the child number (a
-- generated column where the mapping does not write IEN, as CompositeIncrementGenerator reads max(IEN));
-- pointers to a file are bigint IENs; set-of-codes tables (<FILE>_SOC_<FIELD>) are keyed by CODE.

-- VA PATIENT (2) and PATIENT (9000001): the fields the patient and its GARRALIN record write.
alter table bmw.va_patient
    add column if not exists date_of_death timestamp,
    add column if not exists fathers_name varchar(255),
    add column if not exists mothers_maiden_name varchar(255),
    add column if not exists who_entered_patient bigint,
    add column if not exists place_of_birth_city varchar(255),
    add column if not exists place_of_birth_state bigint,
    add column if not exists sex varchar(255),
    add column if not exists marital_status bigint,
    add column if not exists religious_preference bigint,
    add column if not exists city varchar(255),
    add column if not exists state bigint,
    add column if not exists zip4 varchar(255),
    add column if not exists phone_number_residence varchar(255),
    add column if not exists phone_number_work varchar(255),
    add column if not exists ename varchar(255),
    add column if not exists estreet_address_line_1 varchar(255),
    add column if not exists estreet_address_line_2 varchar(255),
    add column if not exists estreet_address_line_3 varchar(255),
    add column if not exists ecity varchar(255),
    add column if not exists estate bigint,
    add column if not exists ezip_code varchar(255),
    add column if not exists ework_phone_number varchar(255),
    add column if not exists ephone_number varchar(255),
    add column if not exists kname_of_primary_nok varchar(255),
    add column if not exists kstreet_address_line_1 varchar(255),
    add column if not exists kstreet_address_line_2 varchar(255),
    add column if not exists kstreet_address_line_3 varchar(255),
    add column if not exists kcity varchar(255),
    add column if not exists kstate bigint,
    add column if not exists kzip_code varchar(255),
    add column if not exists kwork_phone_number varchar(255),
    add column if not exists kphone_number varchar(255),
    add column if not exists veteran_yn char(1),
    add column if not exists claim_number varchar(255),
    add column if not exists service_connected char(1),
    add column if not exists service_entry_date_last date,
    add column if not exists service_separation_date_last date,
    add column if not exists vietnam_service_indicated varchar(255),
    add column if not exists service_branch_last bigint,
    -- kept by ADT (40-adt-*.sql), read by the banner
    add column if not exists current_admission bigint,
    add column if not exists provider bigint,
    add column if not exists condition varchar(255),
    add column if not exists ward_location varchar(255);

alter table bmw.patient
    add column if not exists date_established date,
    add column if not exists date_of_last_reg__update date,
    add column if not exists date_of_last_update date,
    add column if not exists total_household_income numeric,
    add column if not exists number_in_household integer,
    add column if not exists current_email_address varchar(255),
    add column if not exists send_generic_information char(1),
    add column if not exists privacy_act date,
    add column if not exists rx_patient_residence bigint,
    add column if not exists userlast_update bigint,
    add column if not exists establishing_user bigint,
    add column if not exists preferred_reminder_method varchar(255),
    add column if not exists household_income_period varchar(255),
    add column if not exists spouses_employer_name bigint,
    add column if not exists eligibility_status varchar(255),
    add column if not exists reason_for_no_ssn varchar(255),
    add column if not exists ssn_verification_status bigint,
    add column if not exists preferred_name varchar(255),
    add column if not exists pronouns bigint,
    add column if not exists pronouns_other varchar(255),
    add column if not exists fathers_city_of_birth varchar(255),
    add column if not exists fathers_phone varchar(255),
    add column if not exists fathers_cell_phone varchar(255),
    add column if not exists fathers_email_address varchar(255),
    add column if not exists fathers_state_of_birth bigint,
    add column if not exists fathers_employer_name bigint,
    add column if not exists mothers_city_of_birth varchar(255),
    add column if not exists mothers_phone varchar(255),
    add column if not exists mothers_cell_phone varchar(255),
    add column if not exists mothers_email_address varchar(255),
    add column if not exists mothers_state_of_birth bigint,
    add column if not exists mothers_employer_name bigint,
    add column if not exists tribe_of_membership bigint,
    add column if not exists tribal_enrollment_no_ varchar(255),
    add column if not exists tribe_quantum varchar(255),
    add column if not exists indian_blood_quantum varchar(255),
    add column if not exists description_of_va_disability varchar(255),
    add column if not exists valid_va_card char(1),
    add column if not exists date_va_card_copy_obtained date,
    add column if not exists veteran_info_edited_date date,
    add column if not exists ec_relationship bigint,
    add column if not exists nok_relationship bigint,
    add column if not exists other_phone varchar(255),
    add column if not exists postal_code_nonus varchar(255),
    add column if not exists classificationbeneficiary bigint,
    add column if not exists employer_name bigint,
    add column if not exists employment_status varchar(255),
    add column if not exists current_residence_ptr bigint,
    add column if not exists current_community varchar(255),
    add column if not exists current_residence_date date,
    add column if not exists death_certificate_no_ varchar(255),
    add column if not exists underlying_cause_of_death bigint,
    add column if not exists state_of_death bigint,
    add column if not exists location_of_home varchar(255),
    add column if not exists additional_registration_info varchar(255);

-- PRF ASSIGNMENT (26.13): the fields the flag assignment writes.
alter table bmw.prf_assignment
    add column if not exists number bigint,
    add column if not exists flag_name_local_flag bigint,
    add column if not exists flag_name_national_flag bigint,
    add column if not exists owner_site bigint,
    add column if not exists originating_site bigint,
    add column if not exists assignment_narrative varchar(255);

-- Sub-files of VA PATIENT and PATIENT ("patient||n").
create table bmw.alias_2c2_01 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    va_patient bigint,
    alias varchar(255));

create table bmw.race_information_2c2_02 (
    rowid varchar(255) primary key,
    ien varchar(255),
    va_patient bigint,
    race_information bigint,
    method_of_collection bigint);

create table bmw.ethnicity_information_2c2_06 (
    rowid varchar(255) primary key,
    ien varchar(255),
    va_patient bigint,
    ethnicity_information bigint,
    method_of_collection bigint);

create table bmw.health_record_no__9000001c9000001_41 (
    rowid varchar(255) primary key,
    ien varchar(255),
    patient bigint,
    health_record_fac bigint,
    health_record_no_ varchar(255),
    record_status varchar(255),
    record_disposition bigint,
    date_inactivateddeleted date);

create table bmw.eligibility_modifiers_9000001c9000001_03401 (
    rowid varchar(255) primary key,
    ien varchar(255),
    patient bigint,
    eligibility_modifiers bigint);

create table bmw.other_tribe_9000001c9000001_43 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    patient bigint,
    other_tribe bigint,
    quantum varchar(255));

create table bmw.previous_community_9000001c9000001_51 (
    rowid varchar(255) primary key,
    ien numeric,
    patient bigint,
    community_of_residence bigint,
    date_moved date,
    date_added_to_file date);

create table bmw.internet_access_question_date_9000001c9000001_81 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    patient bigint,
    can_you_access_the_internet char(1),
    internet_access_question_date date);

create table bmw.internet_access_method_9000001_81c9000001_811 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    internet_access_question_date_9000001c9000001_81 varchar(255),
    internet_access_method varchar(255));

create table bmw.previous_mail_addresses_9000001c9000001_83 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    patient bigint,
    date_changed date,
    street_address_line_1__111 varchar(255),
    street_address_line_2__112 varchar(255),
    street_address_line_3__113 varchar(255),
    city__114 varchar(255),
    state__115 bigint,
    zip_code__116 varchar(255),
    phone_number_residence__131 varchar(255));

create table bmw.migrant_worker_question_date_9000001c9000001_84 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    patient bigint,
    migrant_worker_question_date date,
    migrant_worker_status varchar(255),
    migrant_worker_type varchar(255));

create table bmw.homeless_status_question_date_9000001c9000001_85 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    patient bigint,
    homeless_status_question_date date,
    homeless_status varchar(255),
    homeless_type varchar(255));

create table bmw.languages_entry_date_9000001c9000001_86 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    patient bigint,
    languages_entry_date date,
    primary_language bigint,
    preferred_language bigint,
    english_proficiency varchar(255),
    intrepreter_required varchar(255));

create table bmw.other_language_spoken_9000001_86c9000001_8605 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    languages_entry_date_9000001c9000001_86 varchar(255),
    other_language_spoken bigint);

create table bmw.phr_access_date_9000001c9000001_8801 (
    rowid varchar(255) primary key,
    ien numeric,
    patient bigint,
    phr_access_date date,
    access char(1));

create table bmw.phr_handout_date_9000001c9000001_8901 (
    rowid varchar(255) primary key,
    ien numeric,
    patient bigint,
    phr_handout_date date,
    handout char(1));

create table bmw.legal_sex_9000001c9000001_9201 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    patient bigint,
    legal_sex varchar(255),
    source bigint,
    effective_date date,
    date_entered date);

-- Gender identity and sexual orientation entries, read through their AG_ views.
create table bmw.gender_identity_9000001c9000001_9202 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    patient bigint,
    gender_identity bigint,
    other varchar(255),
    date_entered date);

create table bmw.sexual_orientation_9000001c9000001_9203 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    patient bigint,
    sexual_orientation bigint,
    other varchar(255),
    date_entered date);

-- Top-level files the module writes.
create table bmw.patient_name_changes (
    ien bigint primary key,
    rowid bigint not null,
    patient bigint,
    patients_name_changed_to varchar(255),
    document_number varchar(255),
    proof_provided bigint,
    date_changed date,
    entered_by bigint);

create table bmw.patients_legal_docs (
    ien bigint primary key,
    rowid bigint not null,
    patient bigint,
    legal_document bigint,
    document varchar(255),
    effective_date date,
    end_date date,
    date_added_to_file date,
    datetime_of_entry timestamp,
    entered_by bigint);

create table bmw.notice_of_privacy_practices (
    ien bigint primary key,
    rowid bigint not null,
    patient bigint,
    was_npp_recd_by_patient_ char(1),
    acknowledgement_signed_ char(1),
    date_03 date,
    reason varchar(255),
    datetime_of_entry date,
    entered_by bigint);

create table bmw.restricted_health_information (
    ien bigint primary key,
    rowid bigint not null,
    patient bigint,
    restricted_health_information varchar(255),
    status_code varchar(255),
    pending_date date,
    pending_enteredupdated_date date,
    pending_enteredupdated_by bigint,
    approved_date date,
    approving_official varchar(255),
    approval_enteredupdated_date date,
    approval_enteredupdated_by bigint,
    not_approved_date date,
    not_approved_official varchar(255),
    not_approved_enteredupdd_dt date,
    not_approved_enteredupdd_by bigint,
    revoked_date date,
    revoked_official varchar(255),
    revoke_enteredupdated_date date,
    revoke_enteredupdated_by bigint,
    eie_enteredupdated_date date,
    eie_enteredupdated_by bigint);

create table bmw.v_hospitalization (
    ien bigint primary key,
    rowid bigint not null,
    patient_name bigint,
    date_of_discharge date,
    discharge_type bigint,
    preliminary_cause_of_death varchar(255));

-- ADVANCE DIRECTIVE (9000040, IEN = the patient) and its DATE OF ENTRY multiple.
create table bmw.advance_directive (
    ien bigint primary key,
    rowid bigint not null,
    patient_name bigint);

create table bmw.date_of_entry_9000040c9000040_11 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    advance_directive bigint not null,
    date_of_entry date,
    type bigint,
    reason varchar(255),
    advance_directive0 char(1));

create table bmw.eligibility_modifiers (
    ien bigint primary key,
    rowid bigint not null,
    modifier_description varchar(255),
    type varchar(255));

-- Patient record flags (26.11, 26.14, 26.15, 26.18, 26.19, 26.17).
create table bmw.prf_local_flag (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    status char(1),
    type bigint,
    review_frequency_days integer,
    notification_days integer,
    description varchar(255));

create table bmw.prf_national_flag (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    status char(1),
    type bigint,
    review_frequency_days integer,
    notification_days integer,
    description varchar(255));

create table bmw.prf_local_flag_history (
    ien bigint primary key,
    rowid bigint not null,
    number varchar(255),
    flag_name bigint,
    flag_edit_datetime timestamp,
    enterededited_by bigint,
    edit_reason varchar(255));

create table bmw.prf_assignment_history (
    ien bigint primary key,
    rowid bigint not null,
    number bigint,
    prf_assignment bigint,
    datetime timestamp,
    action varchar(255),
    entered_by bigint,
    approved_by bigint,
    history_comments varchar(255));

create table bmw.prf_hl7_transmission_log (
    ien bigint primary key,
    rowid bigint not null,
    prf_assignment_history bigint,
    transmission_datetime timestamp,
    ack_received_datetime timestamp);

create table bmw.prf_parameters (
    ien bigint primary key,
    rowid bigint not null,
    prf_hl7_update_status char(1),
    prf_hl7_retransmit_datetime timestamp,
    prf_software_activation_date date);

-- REGISTRATION PARAMETERS (9009061, IEN = the site's LOCATION).
create table bmw.registration_parameters (
    ien bigint primary key,
    rowid bigint not null,
    site_name bigint,
    ask_for_tribal_blood_quantum char(1),
    ask_tribal_enrollment_number char(1),
    ask_for_other_names char(1),
    ask_for_medicaid_data char(1),
    ask_for_private_insurance_data char(1),
    disp_migrant_worker char(1),
    disp_homeless char(1),
    disp__hshldhshld_inc char(1),
    ask_directions_to_pat_s_home char(1),
    ask_for_next_of_kin char(1),
    ask_for_other_tribes char(1),
    ask_for_additional_reg__info_ char(1),
    show_ethnicity_on_page_2 char(1),
    insurer_sequencing_reqd char(1),
    link_aob_to_roi_field char(1),
    add_extra_identifiers_to_scan varchar(255),
    deceased_patients_in_lookups char(1),
    limited_dob_editing char(1),
    official_registering_facility char(1),
    use_embossed_card_format char(1),
    ask_for_tape_number_on_export char(1),
    eligibility_upload_directory char(1),
    print_ethnicity_on_face_sheet char(1),
    display_race_on_face_sheet char(1),
    print_additional_info char(1),
    prnt_how_many_addit_info_lines varchar(255),
    print_hx_address_info char(1),
    hx_addrs_face_sheet_dis_limit varchar(255),
    prnt__hshldhshld_inc char(1),
    print_valid_stmt_on_facesheet char(1),
    medicaid_9_mos__on_face_sheet char(1),
    print_location_of_home char(1),
    ssn_letter_address_position varchar(255),
    new_eligbic_rules_implemented varchar(255),
    bics_printed_as_requested varchar(255));

-- Reference files.
create table bmw.community (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    stcocomm_code varchar(255),
    state bigint,
    inactive_date date);

create table bmw.tribe (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    code varchar(255),
    old_tribe_name_unused char(1));

create table bmw.keywords_9999999_03c9999999_31201 (
    rowid varchar(255) primary key,
    ien bigint generated always as (regexp_replace(rowid, '^.*\|\|', '')::bigint) stored,
    tribe bigint not null,
    keywords varchar(255));

create table bmw.languages (
    ien bigint primary key,
    rowid bigint not null,
    language_01 varchar(255),
    census_code varchar(255),
    iso_6391_code varchar(255),
    iso_6392_code varchar(255));

create table bmw.patient_residence (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    code varchar(255),
    inactive_flag char(1),
    na_to_pharmacy_benefits char(1));

create table bmw.patient_record_disposition (
    ien bigint primary key,
    rowid bigint not null,
    description_short varchar(255),
    description_long varchar(255),
    inactive char(1));

-- Reference files read as IReferenceData (Id = ROWID, CODE or the file's own code column, INACTIVE 'Y'/'N').
create table bmw.beneficiary (ien bigint primary key, rowid bigint not null, name varchar(255), code varchar(255), inactive char(1));
create table bmw.branch_of_service (ien bigint primary key, rowid bigint not null, name varchar(255), abbreviation varchar(255), inactive char(1));
create table bmw.ethnicity (ien bigint primary key, rowid bigint not null, name varchar(255), hl7_value varchar(255), inactive char(1));
create table bmw.race (ien bigint primary key, rowid bigint not null, name varchar(255), hl7_value varchar(255), inactive char(1));
create table bmw.race_and_ethnicity_collection_method (ien bigint primary key, rowid bigint not null, name varchar(255), abbreviation varchar(255), inactive char(1));
create table bmw.marital_status (ien bigint primary key, rowid bigint not null, name varchar(255), hl7_code varchar(255), inactive char(1));
create table bmw.religion (ien bigint primary key, rowid bigint not null, name varchar(255), abbreviation varchar(255), inactive char(1));
create table bmw.ssn_status (ien bigint primary key, rowid bigint not null, description varchar(255), code varchar(255), inactive char(1));
create table bmw.prf_type (ien bigint primary key, rowid bigint not null, name varchar(255), inactive char(1));
create table bmw.gender_identity (ien bigint primary key, rowid bigint not null, gender_identity varchar(255), code varchar(255), inactive char(1));
create table bmw.sexual_orientation (ien bigint primary key, rowid bigint not null, sexual_orientation varchar(255), code varchar(255), inactive char(1));
create table bmw.pronouns (ien bigint primary key, rowid bigint not null, name varchar(255), code varchar(255), inactive char(1));

-- Set-of-codes tables: CODE is the stored value, MEANING its text.
create table bmw.patient_soc_eligibility_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.patient_soc_reason_for_no_ssn (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.patient_soc_household_income_period (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.patient_soc_preferred_reminder_method (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.va_patient_soc_vietnam_service_indicated (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.health_record_no__9000001c9000001_41_soc_record_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.internet_access_method_9000001_81c9000001_811_soc_internet_access_method (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.migrant_worker_question_date_9000001c9000001_84_soc_migrant_worker_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.migrant_worker_question_date_9000001c9000001_84_soc_worker_type (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.homeless_status_question_date_9000001c9000001_85_soc_homeless_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.homeless_status_question_date_9000001c9000001_85_soc_homeless_type (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.languages_entry_date_9000001c9000001_86_soc_english_proficiency (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.languages_entry_date_9000001c9000001_86_soc_intrepreter_required (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.legal_sex_9000001c9000001_9201_soc_legal_sex (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.restricted_health_information_soc_status_code (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.prf_assignment_history_soc_action (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.prf_parameters_soc_prf_hl7_query_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.prf_hl7_transmission_log_soc_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));

-- Word-processing fields (core_setwordprocessingfieldq writes them line by line, "patient||n"): LOCATION OF HOME
-- (9000001, 1201) and the patient notes (1301).
create table bmw_bsf_vw.location_of_home_9000001c9000001_12 (
    rowid varchar(255) primary key,
    patient bigint,
    location_of_home varchar(255));

-- PATIENT's LOCATION OF HOME column (LocationOfHomeMap, written at registration) is the same field: writing it
-- replaces the lines, one a line of its text.
create function bmw_bsf_sp.ag_setlocationofhomelinesq() returns trigger
    language plpgsql as $$
begin
    delete from bmw_bsf_vw.location_of_home_9000001c9000001_12 where patient = new.ien;
    insert into bmw_bsf_vw.location_of_home_9000001c9000001_12 (rowid, patient, location_of_home)
        select new.ien || '||' || n, new.ien, line
        from regexp_split_to_table(new.location_of_home, E'\r\n|\r|\n') with ordinality as t(line, n)
        where coalesce(new.location_of_home, '') <> '';
    return new;
end $$;
create trigger setlocationofhomelines after insert or update of location_of_home on bmw.patient
    for each row execute function bmw_bsf_sp.ag_setlocationofhomelinesq();

create table bmw_bsf_vw.ag_patient_notes (
    rowid varchar(255) primary key,
    patient bigint,
    note varchar(255));

-- One sequence and IEN/ROWID trigger for each top-level file above.
do $$
declare
    file text;
begin
    foreach file in array array['patient_name_changes', 'patients_legal_docs', 'notice_of_privacy_practices',
                                'restricted_health_information', 'v_hospitalization', 'advance_directive',
                                'eligibility_modifiers', 'prf_local_flag', 'prf_national_flag', 'prf_local_flag_history',
                                'prf_assignment_history', 'prf_hl7_transmission_log', 'prf_parameters',
                                'registration_parameters', 'community', 'tribe', 'languages', 'patient_residence',
                                'patient_record_disposition', 'beneficiary', 'branch_of_service', 'ethnicity', 'race',
                                'race_and_ethnicity_collection_method', 'marital_status', 'religion', 'ssn_status',
                                'prf_type', 'gender_identity', 'sexual_orientation', 'pronouns'] loop
        execute format('create sequence bmw.%I start with 1000', file || '_ien');
        execute format('create trigger setien before insert on bmw.%I for each row execute function bmw_bsf_sp.core_setien(%L)',
                       file, 'bmw.' || file || '_ien');
    end loop;
end $$;
