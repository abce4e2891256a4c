-- Stand-in for the Caché files of the ADT module (Caché can't be had; PostgreSQL 15 stands in): the tables that the
-- ADT domain maps (Brinotec.Modules.Adt.Mappings Mappers) and the Brinotec.Modules.Adt.Shared.Models automapping with the Brinotec.Modules.Adt.Mappings overrides write
-- and read, taken from their SchemaExport and fixed by hand for the Caché layout of 10-common-schema.sql: a
-- top-level file has IEN and ROWID, the same number, drawn from the file's sequence (bmw_bsf_sp.core_setien); a
-- sub-file row's ROWID is "parent||child" and its IEN the child number; pointers to a file are bigint IENs;
-- set-of-codes tables (<FILE>_SOC_<FIELD>) are keyed by CODE.

-- Fields of the common files that ADT writes and reads.
alter table bmw.va_patient
    add column if not exists current_admission bigint,
    add column if not exists current_movement bigint,
    add column if not exists current_room bigint,
    add column if not exists condition varchar(255),
    add column if not exists treating_specialty bigint,
    add column if not exists provider bigint,
    add column if not exists attending_physician bigint,
    add column if not exists ward_location varchar(255);

alter table bmw.new_person
    add column if not exists garralin_adc varchar(255);

alter table bmw.hospital_location
    add column if not exists abbreviation varchar(255),
    add column if not exists type varchar(255),
    add column if not exists type_extension bigint,
    add column if not exists ward_location_file_pointer bigint;

-- WARD LOCATION (42): the bed counts and out-of-service flag are kept by bmw_bsf_sp.bdg_setwardcountsq
-- (40-adt-3-routines.sql); the mappings only read them.
alter table bmw.ward_location
    add column if not exists specialty bigint,
    add column if not exists service varchar(255),
    add column if not exists seriously_ill varchar(255),
    add column if not exists nserv varchar(255),
    add column if not exists bedsection varchar(255),
    add column if not exists raimds_ward char(1),
    add column if not exists print_ward_on_wristband char(1),
    add column if not exists fy_target integer,
    add column if not exists terminal integer,
    add column if not exists primary_location varchar(255),
    add column if not exists intermediate_medicine__ltc char(1),
    add column if not exists gl_order double precision,
    add column if not exists gl_header varchar(255),
    add column if not exists node_header varchar(255),
    add column if not exists currently_outofservice char(1) default '0',
    add column if not exists beds_outofservice integer default 0,
    add column if not exists authorized_beds integer default 0,
    add column if not exists operating_beds integer default 0,
    add column if not exists acuity_class varchar(255);

-- GARRALIN WARD DEFINITION (9009016.5): shares its IEN with the ward (WARD_NAME).
alter table bmw.garralin_ward_definition
    add column if not exists icuscu_ward char(1),
    add column if not exists icuscu_beds integer,
    add column if not exists pcu_beds integer,
    add column if not exists progressive_care_unit char(1),
    add column if not exists adult_medical_beds integer,
    add column if not exists adult_surgical_beds integer,
    add column if not exists pediatric_medical_beds integer,
    add column if not exists pediatric_surgical_beds integer,
    add column if not exists obstetric_beds integer,
    add column if not exists newborn_beds integer,
    add column if not exists tuberculosis_beds integer,
    add column if not exists alcoholsubstance_abuse_beds integer,
    add column if not exists mental_health_beds integer;

-- AUTHORIZATION DATE multiple of the ward definition (BED_TYPE a code of its SOC table).
create table bmw.authorization_date_9009016_5c9009016_52 (
    rowid varchar(255) primary key,
    ien bigint generated always as (split_part(rowid, '||', 2)::bigint) stored,
    garralin_ward_definition bigint,
    authorization_date date,
    number_of_beds integer,
    bed_type varchar(255));

-- WARD LOCATION's AUTHORIZED BEDS DATE and OUT-OF-SERVICE DATE multiples (read only here).
create table bmw.authorized_beds_date_42c42_09 (
    ien varchar(255) primary key,
    ward_location bigint,
    authorized_beds_date date,
    number_of_authorized_beds integer);

create table bmw.outofservice_date_42c42_08 (
    ien varchar(255) primary key,
    ward_location bigint,
    outofservice_dates date,
    comment varchar(255),
    return_to_service_date date,
    oos_display_end_date date,
    is_entire_ward_out_of_service char(1),
    display_oos_on_gl char(1),
    show_on_bed_status_report char(1),
    include_stats_on_bed_status char(1),
    bed_status_display_end_date date,
    number_beds_oos integer,
    reason bigint);

-- ROOM-BED (405.4) with its OUT-OF-SERVICE DATE and WARDS WHICH CAN ASSIGN multiples. CURRENTLY_OUTOFSERVICE is
-- kept from the out-of-service dates by bmw_bsf_sp.bdg_setbedoutofserviceq.
create table bmw.roombed (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    description bigint,
    bed_phone varchar(255),
    currently_outofservice char(1) default '0');

create table bmw.outofservice_date_405_4c405_42 (
    rowid varchar(255) primary key,
    ien bigint generated always as (split_part(rowid, '||', 2)::bigint) stored,
    roombed bigint,
    outofservice_date date,
    reason bigint,
    comment varchar(255),
    return_to_service_date date);

-- The ward links of a bed; the ward's many-to-many Beds collection inserts them without ROWID, so a trigger
-- (40-adt-3-routines.sql) numbers them under their bed.
create table bmw.wards_which_can_assign_405_4c405_41 (
    rowid varchar(255) primary key,
    ien bigint generated always as (split_part(rowid, '||', 2)::bigint) stored,
    roombed bigint,
    wards_which_can_assign bigint);

-- PATIENT MOVEMENT (405): admissions, transfers, specialty changes and discharges of every stay. An admission's
-- ADMISSIONCHECKIN_MOVEMENT is its own IEN, the other movements of the stay point to it; a specialty/provider change
-- points to the physical movement (admission or transfer) it goes with in RELATED_PHYSICAL_MOVEMENT. The derived
-- fields (the admission's DISCHARGECHECKOUT_MOVEMENT and its time, LENGTH_OF_STAY, the discharge's WARD_AT_DISCHARGE
-- and TRANSFER_FACILITY_NAME, ROOMBED_NAME) are kept by bmw_bsf_sp.bdg_setadmissionq.
create table bmw.patient_movement (
    ien bigint primary key,
    rowid bigint not null,
    datetime timestamp,
    transaction_02 bigint,
    patient bigint,
    type_of_movement bigint,
    mas_movement_type bigint,
    ward_location bigint,
    roombed bigint,
    admissioncheckin_movement bigint,
    dischargecheckout_movement bigint,
    dischargecheckout_movement_datetime timestamp,
    related_physical_movement bigint,
    facility_treating_specialty bigint,
    primary_physician bigint,
    attending_physician bigint,
    admitting_provider bigint,
    referring_provider varchar(255),
    diagnosis varchar(255),
    diagnosis_short varchar(255),
    admission_sourceub04 bigint,
    admission_typeub04 varchar(255),
    transfer_facility bigint,
    discharge_statusub04 bigint,
    disposition varchar(255),
    scheduled_admission char(1),
    facility_directory_exclusion char(1),
    facility_directory_time_stamp timestamp,
    facility_directory_user bigint,
    asih_sequence integer,
    asih_admission bigint,
    asih_transfer bigint,
    asih_days integer,
    pass_days integer,
    days_absent integer,
    length_of_stay integer,
    estimated_length_of_stay integer,
    absence_return_date date,
    original_admission_date date,
    irt_background_job_run date,
    visit_file_entry bigint,
    admitting_regulation bigint,
    reason_for_lodging bigint,
    lodging_comments varchar(255),
    ptf_purge_status varchar(255),
    ptf_movement_number integer,
    next_ptf_movement integer,
    dmms_episode_number integer,
    exclude_from_facility_dir varchar(255),
    admitted_for_sc_condition char(1),
    ods_at_admission char(1),
    nonva_facility char(1),
    at_va_expense char(1),
    displaced_for_ods_patient char(1),
    va_cost_to_travel double precision,
    ward_at_discharge varchar(255),
    roombed_name varchar(255),
    transfer_facility_name varchar(255),
    entered_by bigint,
    entered_on timestamp,
    last_edited_by bigint,
    last_edited_on timestamp);
create index patient_movement_admission on bmw.patient_movement (admissioncheckin_movement);
create index patient_movement_patient on bmw.patient_movement (patient);

-- MAS MOVEMENT TRANSACTION TYPE (405.3), MAS MOVEMENT TYPE (405.2) and FACILITY MOVEMENT TYPE (405.1) with their
-- CAN ONLY FOLLOW MOVEMENTS multiples.
create table bmw.mas_movement_transaction_type (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    inactive char(1));

create table bmw.mas_movement_type (
    ien bigint primary key,
    rowid bigint not null,
    entry_number integer,
    name varchar(255),
    transaction_type bigint,
    ask_specialty_at_movement char(1),
    ask_facility_on_movement char(1),
    module_generatedselectable varchar(255),
    ptf_discharge_code varchar(255),
    description varchar(255),
    absence_movement char(1),
    can_movement_follow_admission char(1),
    asih_movement char(1));

create table bmw.facility_movement_type (
    ien bigint primary key,
    rowid bigint not null,
    number integer,
    name varchar(255),
    transaction_type bigint,
    movement_type bigint,
    active char(1),
    ask_specialty_at_movement char(1),
    print_name varchar(255),
    garralin_code varchar(255),
    mfi_code varchar(255));

create table bmw.can_only_follow_movements_405_1c405_11 (
    rowid varchar(255) primary key,
    facility_movement_type bigint,
    can_only_follow_movements bigint);

create table bmw.can_only_follow_movements_405_2c405_21 (
    rowid varchar(255) primary key,
    mas_movement_type bigint,
    can_only_follow_movements bigint);

-- Reference files (IReferenceData: Id = ROWID, INACTIVE 'Y'/'N').
create table bmw.admission_source (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    ub92_code varchar(255),
    inactive char(1));

create table bmw.roombed_description (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    inactive char(1));

create table bmw.mas_outofservice (
    ien bigint primary key,
    rowid bigint not null,
    number varchar(255),
    reason varchar(255),
    inactive char(1));

-- PATIENT STATUS CODE NUBC: the discharge statuses are the rows with RESERVED null.
create table bmw.patient_status_code_nubc (
    ien bigint primary key,
    rowid bigint not null,
    code varchar(255),
    short_description varchar(255),
    description varchar(255),
    reserved char(1));

create table bmw.transfer_facility (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    inactivation_date date,
    facility_link bigint);

-- SPECIALTY (42.4, a ward's specialty) and MAS SERVICE (its service, keyed by code).
create table bmw.specialty (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    print_name varchar(255),
    service varchar(255));

create table bmw.mas_service (code varchar(255) primary key, name varchar(255), inactive char(1));

create table bmw.adt_forms (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    report_title varchar(255),
    type varchar(255),
    locked char(1));

create table bmw.lodging_reason (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    type varchar(255));

create table bmw.va_admitting_regulation (
    ien bigint primary key,
    rowid bigint not null,
    number integer,
    name varchar(255),
    regulation_ varchar(255),
    cfr_ varchar(255),
    edr_code varchar(255),
    active char(1),
    nursing_home varchar(255));

-- GARRALIN ADT PARAMETERS (9009016.9): one entry per division, with the division's IEN (NAME points to MEDICAL
-- CENTER DIVISION, AdtMedicalCenterDivision reads its Parameters by the division IEN).
create table bmw.garralin_adt_parameters (
    ien bigint primary key,
    rowid bigint not null,
    name bigint,
    admission_request_clinic bigint,
    clinical_record_brief_format bigint,
    final_a_sheet_default varchar(255),
    day_surgery_hosp_location bigint,
    request_chart_at_admission char(1),
    use_locator_cards char(1),
    create_ic_at_discharge char(1),
    days_to_delinquency integer,
    bill_prep_tracked char(1),
    census_lockout_days integer,
    minimum_age_for_adult_patients integer,
    transfer_in_bulletin char(1),
    admit_after_ds_bulletin char(1),
    readmission_bulletin char(1),
    readmit_within_24hrs_bulletin char(1),
    admission_24_hrs_bulletin char(1),
    admission_deleted_bulletin char(1),
    icu_transfer_bulletin char(1),
    return_to_icu_bulletin char(1),
    transfer_out_bulletin char(1),
    ama_discharge_bulletin char(1),
    inpatient_death_bulletin char(1),
    day_surgery_patients_in_ice char(1),
    date_chart_received_in_ice char(1),
    date_chart_tagged_used_in_ice char(1),
    date_insurance_identified char(1),
    ready_to_code_date_in_ice char(1),
    date_chart_coded_used_in_ice char(1),
    date_bill_prep_used_in_ice char(1),
    date_billed_used_in_ice char(1),
    time_length_of_readmission integer,
    time_length_for_admit_ds integer,
    time_length_for_return_to_icu integer);

-- INPATIENT WARD PARAMETERS (59.6): one entry per ward, flags 'Y'/'N'.
create table bmw.inpatient_ward_parameters (
    ien bigint primary key,
    rowid bigint not null,
    ward bigint,
    days_until_stop_datetime integer,
    same_stop_date_on_all_orders char(1),
    time_of_day_that_orders_stop integer,
    start_time_for_24_hour_mar integer,
    stop_time_for_mar integer,
    days_new_labels_last integer,
    ward_label_printer varchar(255),
    pharmacy_label_printer varchar(255),
    label_on_autodiscontinue char(1),
    mar_header_labels char(1),
    self_med_in_order_entry char(1),
    preexchange_envelopes char(1),
    mar_order_selection_default varchar(255),
    print_pending_orders_on_mar char(1),
    days_until_stop_for_onetime integer,
    default_start_date_calculation varchar(255),
    label_for_pharmacy varchar(255),
    label_for_ward_staff varchar(255));

-- CHART DEFICIENCY, INCOMPLETE CHART (9009016.1, one per discharge) and its PROVIDER multiple (the deficiencies); a
-- deficiency's RESOLUTION STATUS follows its dates: Deleted, Resolved, else Pending.
create table bmw.chart_deficiency (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    synonym varchar(255),
    "grouping" varchar(255),
    activeinactive char(1));

create table bmw.incomplete_chart (
    ien bigint primary key,
    rowid bigint not null,
    patient bigint,
    hrcn varchar(255),
    discharge_date timestamp,
    begin_date date,
    visit bigint,
    location bigint,
    insurance_coverage varchar(255),
    type_of_visit varchar(255),
    link_to_original_event varchar(255),
    discharge_ward varchar(255),
    service bigint,
    surgery_date date,
    date_chart_received date,
    ready_to_code_date date,
    date_chart_coded date,
    date_chart_completed date,
    date_bill_prep_completed date,
    date_billed date,
    delete_date date,
    comments varchar(255),
    date_chart_tagged date,
    date_insurance_identified date,
    chart_coded_by bigint,
    bill_prep_done_by bigint);

create table bmw.provider_9009016_1c9009016_11 (
    rowid varchar(255) primary key,
    ien bigint generated always as (split_part(rowid, '||', 2)::bigint) stored,
    incomplete_chart bigint,
    provider bigint,
    provider_name varchar(255),
    chart_deficiency bigint,
    date_resolved date,
    date_delinquent date,
    completion_time varchar(255),
    resolution_status varchar(255) generated always as (case when date_deleted is not null then 'Deleted'
                                                             when date_resolved is not null then 'Resolved'
                                                             else 'Pending' end) stored,
    date_deleted date,
    delete_reason varchar(255),
    comments varchar(255));

-- V HOSPITALIZATION (9000010.02, 20-patientprofile-1-schema.sql): one entry per discharged stay, written at
-- discharge.
alter table bmw.v_hospitalization
    add column if not exists length_of_stay integer,
    add column if not exists number_of_consults integer,
    add column if not exists medicare_release char(1),
    add column if not exists assignment_of_benefits char(1),
    add column if not exists coding_complete char(1),
    add column if not exists discharge_plan_initiation_date date,
    add column if not exists billing_release_flag char(1),
    add column if not exists pro_authorization_number varchar(255),
    add column if not exists admitting_service bigint,
    add column if not exists discharge_service bigint,
    add column if not exists admission_type bigint,
    add column if not exists discharge_type bigint,
    add column if not exists transferred_to bigint,
    add column if not exists admitting_dx bigint,
    add column if not exists overrideaccept_garralin_inpt_edit bigint,
    add column if not exists admission_typeub92 varchar(255),
    add column if not exists admission_sourceub92 bigint,
    add column if not exists discharge_statusub92 varchar(255),
    add column if not exists pro_approval_code varchar(255),
    add column if not exists admission_movement bigint;

-- VISIT (9000010): the dependent entry count CanDischargePatient reads.
create table if not exists bmw.visit (
    ien bigint primary key,
    rowid bigint not null,
    patient_name bigint);
alter table bmw.visit add column if not exists dependent_entry_count integer;

-- DAY SURGERY (9009012) and its DAY SURGERY DATE/TIME multiple.
create table bmw.day_surgery (
    ien bigint primary key,
    rowid bigint not null,
    patient bigint,
    hrcn varchar(255),
    community_of_residence date);

create table bmw.day_surgery_datetime_9009012c9009012_01 (
    rowid varchar(255) primary key,
    ien bigint generated always as (split_part(rowid, '||', 2)::bigint) stored,
    day_surgery bigint,
    day_surgery_datetime timestamp,
    procedure1 varchar(255),
    diagnosis varchar(255),
    interview_comments varchar(255),
    release_datetime timestamp,
    los integer,
    datetime_to_observation timestamp,
    extended_stay_los integer,
    patient_admitted char(1),
    surgery_cancelled char(1),
    noshow char(1),
    medicaid_number varchar(255),
    unescorted char(1),
    postop_comments varchar(255),
    ward_location bigint,
    roombed bigint,
    specialty bigint,
    provider bigint);

-- Set-of-codes tables: CODE is the stored value, MEANING its text.
create table bmw.patient_movement_soc_admission_typeub04 (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.patient_movement_soc_disposition (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.patient_movement_soc_ptf_purge_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.mas_movement_type_soc_module_generatedselectable (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.mas_movement_type_soc_ptf_discharge_code (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.ward_location_soc_nserv (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.ward_location_soc_seriously_ill (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.authorization_date_9009016_5c9009016_52_soc_bed_type (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.garralin_adt_parameters_soc_final_a_sheet_default (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.chart_deficiency_soc_grouping (code varchar(255) primary key, meaning varchar(255));
create table bmw.adt_forms_soc_type (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.inpatient_ward_parameters_soc_default_start_date_calculation (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.inpatient_ward_parameters_soc_label_for_pharmacy (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.inpatient_ward_parameters_soc_label_for_ward_staff (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.lodging_reason_soc_type (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.va_admitting_regulation_soc_nursing_home (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.v_hospitalization_soc_admission_typeub92 (code varchar(255) primary key, meaning varchar(255));
create table bmw.v_hospitalization_soc_pro_approval_code (code varchar(255) primary key, meaning varchar(255));

-- One sequence and IEN/ROWID trigger for each top-level file above.
do $$
declare
    file text;
begin
    foreach file in array array['roombed', 'patient_movement', 'mas_movement_transaction_type', 'mas_movement_type',
                                'facility_movement_type', 'admission_source', 'roombed_description', 'mas_outofservice',
                                'patient_status_code_nubc', 'transfer_facility', 'specialty', 'adt_forms', 'lodging_reason',
                                'va_admitting_regulation', 'inpatient_ward_parameters',
                                'chart_deficiency', 'incomplete_chart', 'day_surgery'] loop
        execute format('create sequence bmw.%I start with 1000', file || '_ien');
        execute format('create trigger setien before insert on bmw.%I for each row execute function bmw_bsf_sp.core_setien(%L)',
                       file, 'bmw.' || file || '_ien');
    end loop;
    if not exists (select from pg_trigger where tgname = 'setien' and tgrelid = 'bmw.visit'::regclass) then
        create sequence bmw.visit_ien start with 1000;
        create trigger setien before insert on bmw.visit for each row execute function bmw_bsf_sp.core_setien('bmw.visit_ien');
    end if;
end $$;

create function bmw_bsf_sp.bdg_setparametersienq() returns trigger
    language plpgsql as $$
begin
    new.ien := coalesce(new.ien, new.rowid, new.name);
    new.rowid := new.ien;
    return new;
end $$;
create trigger setien before insert on bmw.garralin_adt_parameters
    for each row execute function bmw_bsf_sp.bdg_setparametersienq();

-- Code tables whose values the code names: movement transactions 1-6, MAS movement types 4 (interward transfer),
-- 9 (transfer in), 10 (transfer out), 12 (death) and 20 (provider/specialty change) as Brinotec.Modules.Adt.Shared MasMovementType names them,
-- the facility movement types the clerks pick (one per MAS type; a discharge type is sent by its GARRALIN CODE),
-- conditions D/S/B, LOCATION TYPE 3 (ward), ROOM-BED DESCRIPTION 1 (none), final A-sheet default 1.
insert into bmw.mas_movement_transaction_type (ien, name, inactive) values
    (1, 'ADMISSION', 'N'), (2, 'TRANSFER', 'N'), (3, 'DISCHARGE', 'N'), (4, 'CHECK-IN LODGER', 'N'),
    (5, 'CHECK-OUT LODGER', 'N'), (6, 'SPECIALTY TRANSFER', 'N');
insert into bmw.mas_movement_type_soc_module_generatedselectable (code, meaning, inactive) values
    ('0', 'SELECTABLE', 'N'), ('1', 'MODULE GENERATED', 'N');
insert into bmw.mas_movement_type (ien, entry_number, name, transaction_type, ask_specialty_at_movement, ask_facility_on_movement,
                                   module_generatedselectable, absence_movement, can_movement_follow_admission, asih_movement) values
    (1, 1, 'DIRECT', 1, '1', '0', '0', '0', '0', '0'),
    (4, 4, 'INTERWARD TRANSFER', 2, '0', '0', '0', '0', '1', '0'),
    (9, 9, 'TRANSFER IN', 1, '1', '1', '0', '0', '0', '0'),
    (10, 10, 'TRANSFER OUT', 3, '0', '1', '0', '0', '1', '0'),
    (12, 12, 'DEATH', 3, '0', '0', '0', '0', '1', '0'),
    (16, 16, 'REGULAR', 3, '0', '0', '0', '0', '1', '0'),
    (17, 17, 'IRREGULAR', 3, '0', '0', '0', '0', '1', '0'),
    (20, 20, 'CHANGE TREATING SPECIALTY', 6, '1', '0', '1', '0', '1', '0');
insert into bmw.facility_movement_type (ien, number, name, transaction_type, movement_type, active, ask_specialty_at_movement,
                                        print_name, garralin_code, mfi_code) values
    (1, 1, 'DIRECT', 1, 1, '1', '1', 'DIRECT ADMISSION', '1', '1'),
    (2, 2, 'TRANSFER IN', 1, 9, '1', '1', 'TRANSFER IN', '2', '2'),
    (4, 4, 'INTERWARD TRANSFER', 2, 4, '1', '0', 'INTERWARD TRANSFER', null, '4'),
    (12, 12, 'DEATH', 3, 12, '1', '0', 'DEATH', '4', '12'),
    (16, 16, 'REGULAR', 3, 16, '1', '0', 'REGULAR DISCHARGE', '1', '16'),
    (17, 17, 'AGAINST MEDICAL ADVICE', 3, 17, '1', '0', 'AMA', '2', '17'),
    (18, 18, 'TRANSFER OUT', 3, 10, '1', '0', 'TRANSFER OUT', '3', '18'),
    (20, 20, 'PROVIDER/SPECIALTY CHANGE', 6, 20, '1', '1', 'PROVIDER/SPECIALTY CHANGE', null, '20');

insert into bmw.va_patient_soc_condition (code, meaning) values
    ('D', 'DO NOT RESUSCITATE'), ('S', 'SERIOUSLY ILL'), ('B', 'DO NOT RESUSCITATE AND SERIOUSLY ILL')
    on conflict (code) do nothing;
insert into bmw.location_type (ien, name, designation, inactive) values (3, 'WARD', 'W', 'N') on conflict do nothing;

insert into bmw.roombed_description (ien, name, inactive) values
    (1, 'NO DESCRIPTION', 'N'), (2, 'PRIVATE', 'N'), (3, 'SEMI-PRIVATE', 'N'), (4, 'ISOLATION', 'N');
insert into bmw.mas_outofservice (ien, number, reason, inactive) values
    (1, '1', 'MAINTENANCE', 'N'), (2, '2', 'ISOLATION', 'N'), (3, '3', 'STAFFING', 'N');
insert into bmw.admission_source (ien, name, ub92_code, inactive) values
    (1, 'PHYSICIAN REFERRAL', '1', 'N'), (2, 'CLINIC REFERRAL', '2', 'N'), (4, 'TRANSFER FROM A HOSPITAL', '4', 'N'),
    (7, 'EMERGENCY ROOM', '7', 'N');
insert into bmw.patient_movement_soc_admission_typeub04 (code, meaning, inactive) values
    ('1', 'EMERGENCY', 'N'), ('2', 'URGENT', 'N'), ('3', 'ELECTIVE', 'N'), ('4', 'NEWBORN', 'N');
insert into bmw.patient_status_code_nubc (ien, code, short_description, description, reserved) values
    (1, '01', 'HOME OR SELF CARE', 'DISCHARGED TO HOME OR SELF CARE', null),
    (2, '02', 'SHORT TERM HOSPITAL', 'DISCHARGED/TRANSFERRED TO A SHORT TERM GENERAL HOSPITAL', null),
    (3, '07', 'LEFT AGAINST ADVICE', 'LEFT AGAINST MEDICAL ADVICE', null),
    (4, '20', 'EXPIRED', 'EXPIRED', null),
    (5, '10', 'RESERVED', 'RESERVED FOR NATIONAL ASSIGNMENT', 'Y');
insert into bmw.patient_movement_soc_disposition (code, meaning, inactive) values
    ('1', 'REGULAR', 'N'), ('2', 'NBC OR WHILE ASIH', 'N'), ('3', 'EXPIRED', 'N');
insert into bmw.patient_movement_soc_ptf_purge_status (code, meaning, inactive) values ('0', 'NOT PURGED', 'N');
insert into bmw.mas_movement_type_soc_ptf_discharge_code (code, meaning, inactive) values
    ('1', 'REGULAR', 'N'), ('4', 'IRREGULAR', 'N'), ('6', 'DEATH', 'N');
insert into bmw.mas_service (code, name, inactive) values
    ('M', 'MEDICINE', 'N'), ('S', 'SURGERY', 'N'), ('P', 'PSYCHIATRY', 'N'), ('NH', 'NURSING HOME', 'N');
insert into bmw.ward_location_soc_nserv (code, meaning, inactive) values
    ('M', 'MEDICINE', 'N'), ('S', 'SURGERY', 'N'), ('P', 'PSYCHIATRY', 'N'), ('I', 'INTERMEDIATE', 'N');
insert into bmw.ward_location_soc_seriously_ill (code, meaning, inactive) values
    ('1', 'YES', 'N'), ('0', 'NO', 'N');
insert into bmw.authorization_date_9009016_5c9009016_52_soc_bed_type (code, meaning, inactive) values
    ('A', 'ADULT', 'N'), ('P', 'PEDIATRIC', 'N'), ('O', 'OBSTETRIC', 'N'), ('N', 'NEWBORN', 'N'), ('I', 'ICU/SCU', 'N');
insert into bmw.garralin_adt_parameters_soc_final_a_sheet_default (code, meaning, inactive) values
    ('1', 'A SHEET ONLY', 'N'), ('2', 'A SHEET AND FACE SHEET', 'N');
insert into bmw.chart_deficiency_soc_grouping (code, meaning) values
    ('D', 'DICTATION'), ('S', 'SIGNATURE'), ('O', 'OTHER');
insert into bmw.adt_forms_soc_type (code, meaning, inactive) values ('A', 'ADMISSION', 'N'), ('D', 'DISCHARGE', 'N');
insert into bmw.inpatient_ward_parameters_soc_default_start_date_calculation (code, meaning, inactive) values
    ('N', 'NOW', 'N'), ('C', 'CLOSEST', 'N'), ('D', 'NEXT', 'N');
insert into bmw.inpatient_ward_parameters_soc_label_for_pharmacy (code, meaning, inactive) values
    ('0', 'NO', 'N'), ('1', 'YES', 'N');
insert into bmw.inpatient_ward_parameters_soc_label_for_ward_staff (code, meaning, inactive) values
    ('0', 'NO', 'N'), ('1', 'YES', 'N');
insert into bmw.lodging_reason_soc_type (code, meaning, inactive) values ('1', 'PATIENT', 'N'), ('2', 'ESCORT', 'N');
insert into bmw.va_admitting_regulation_soc_nursing_home (code, meaning, inactive) values ('0', 'NO', 'N'), ('1', 'YES', 'N');
insert into bmw.v_hospitalization_soc_admission_typeub92 (code, meaning) values
    ('1', 'EMERGENCY'), ('2', 'URGENT'), ('3', 'ELECTIVE'), ('4', 'NEWBORN');
insert into bmw.v_hospitalization_soc_pro_approval_code (code, meaning) values ('1', 'APPROVED'), ('2', 'DENIED');
insert into bmw.adt_forms (ien, name, report_title, type, locked) values
    (1, 'ASHEET', 'CLINICAL RECORD BRIEF (A SHEET)', 'A', '0'),
    (2, 'FACE SHEET', 'INPATIENT FACE SHEET', 'A', '0');
