-- Stand-in for the Caché files of the Scheduling module (Caché can't be had; PostgreSQL 15 stands in): the tables
-- that the Scheduling domain maps (Brinotec.Modules.Scheduling.Mappings Mappers) and the Brinotec.Modules.Scheduling.Models automapping with the Brinotec.Modules.Scheduling.Mappings
-- overrides write and read, taken from their SchemaExport and fixed by hand for the Caché layout of
-- 10-common-schema.sql: a top-level file has IEN and ROWID, the same number, drawn from the file's sequence
-- (bmw_bsf_sp.core_setien); a sub-file row's ROWID is "parent||child" and its IEN the child number (generated from
-- the ROWID where CompositeIncrementGenerator reads max(IEN)); pointers to a file are bigint IENs; set-of-codes
-- tables (<FILE>_SOC_<FIELD>) are keyed by CODE. Dates kept as internal numbers (YYYMMDD.HHMM) are numeric, which
-- keeps each as it was written, in Caché's canonical form without trailing zeros (3240115.143 for 14:30).

-- HOSPITAL LOCATION (44): a clinic's definition and scheduling rules (Clinic, ClinicConfiguration,
-- ClinicConfigurationParameters, ClinicParameters, SchedulingClinic). Letters point to LETTER.
alter table bmw.hospital_location
    add column if not exists abbreviation varchar(255),
    add column if not exists type varchar(255),
    add column if not exists telephone varchar(255),
    add column if not exists type_extension bigint,
    add column if not exists clinic_meets_at_this_facility char(1),
    add column if not exists noncount_clinic_y_or_n char(1),
    add column if not exists include_on_file_room_lists char(1),
    add column if not exists ask_for_check_inout_time char(1),
    add column if not exists schedule_on_holidays char(1),
    add column if not exists require_xray_films char(1),
    add column if not exists collateral_visits_y_or_n char(1),
    add column if not exists variable_appntment_length char(1),
    add column if not exists hour_clinic_display_begins int,
    add column if not exists length_of_appt int,
    add column if not exists overbooksday_maximum int,
    add column if not exists max__days_for_future_booking int,
    add column if not exists allowable_consecutive_noshows int,
    add column if not exists physical_location varchar(255),
    add column if not exists prohibit_access_to_clinic char(1),
    add column if not exists credit_stop_code bigint,
    add column if not exists treating_specialty bigint,
    add column if not exists service varchar(255),
    add column if not exists display_increments_per_hour varchar(255),
    add column if not exists principal_clinic bigint,
    add column if not exists stop_code_number bigint,
    add column if not exists preappointment_letter bigint,
    add column if not exists clinic_cancellation_letter bigint,
    add column if not exists appt__cancellation_letter bigint,
    add column if not exists no_show_letter bigint;

-- HOSPITAL LOCATION's PRIVILEGED USER and PROVIDER multiples.
create table bmw.privileged_user_44c44_04 (
    rowid varchar(255) primary key,
    hospital_location bigint,
    privileged_user bigint);

create table bmw.provider_44c44_1 (
    rowid varchar(255) primary key,
    ien bigint generated always as (split_part(rowid, '||', 2)::bigint) stored,
    hospital_location bigint,
    provider bigint,
    default_provider char(1));

-- CLINIC SETUP PARAMETERS (409.1): one entry a clinic, its IEN the clinic's (ClinicParameter), with its OWNER and
-- OVERBOOK USER multiples.
create table bmw.clinic_setup_parameters (
    ien bigint primary key,
    rowid bigint generated always as (ien) stored,
    clinic_name bigint,
    print_health_summary char(1),
    print_addressinsurance_update char(1),
    create_visit_at_checkin char(1),
    multiple_clinic_codes_used char(1),
    visit_provider_required char(1),
    other_info_on_checkin char(1),
    waiting_period_for_noshows int,
    pyxis_location varchar(255),
    hospital_servicesection bigint,
    print_rx_profiles varchar(255),
    visit_service_category varchar(255));

create table bmw.owner_9009017_2c9009017_22 (
    rowid varchar(255) primary key,
    ien bigint generated always as (split_part(rowid, '||', 2)::bigint) stored,
    clinic_setup_parameters bigint,
    owner bigint);

create table bmw.overbook_user_9009017_2c9009017_21 (
    rowid varchar(255) primary key,
    clinic_setup_parameters bigint,
    overbook_user bigint,
    overbook_level varchar(255));

-- BSDX RESOURCE (9002018.1): the scheduling resource of a clinic, its users (BSDX RESOURCE USER), access types,
-- access blocks and resource groups (BSDX RESOURCE GROUP, with its RESOURCE multiple).
create table bmw.bsdx_resource (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    inactive char(1),
    time_scale int,
    hospital_location bigint);

create table bmw.bsdx_resource_user (
    ien bigint primary key,
    rowid bigint not null,
    resourcename bigint,
    username bigint,
    overbook char(1),
    masteroverbook char(1),
    modify_schedule char(1),
    modify_appointments char(1));

create table bmw.bsdx_access_type (
    ien bigint primary key,
    rowid bigint not null,
    access_type_name varchar(255),
    inactive char(1),
    red int,
    green int,
    blue int,
    prevent_access char(1));

create table bmw.bsdx_access_block (
    ien bigint primary key,
    rowid bigint not null,
    resource bigint,
    starttime timestamp,
    endtime timestamp,
    slots int,
    access_type bigint);

create table bmw.bsdx_resource_group (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    inactivation_date date);

create table bmw.resource_9002018_2c9002018_21 (
    bsdx_resource_group bigint not null,
    resource bigint not null);

-- BSDX USER PREFERRED CLINIC's multiple (ClinicUser).
create table bmw.preferred_clinic_9002019_1c9002019_11 (
    rowid varchar(255) primary key,
    bsdx_user_preferred_clinic bigint,
    preferred_clinic bigint);

-- HOSPITAL LOCATION's APPOINTMENT multiple (the clinic's time slots, "clinic||YYYMMDD.HHMM") and its PATIENT multiple
-- (the bookings in a slot, "slot||n").
create table bmw.appointment_44c44_001 (
    rowid varchar(255) primary key,
    hospital_location bigint,
    ien numeric,
    appointment_datetime timestamp);

create table bmw.patient_44_001c44_003 (
    rowid varchar(255) primary key,
    ien bigint generated always as (split_part(rowid, '||', 3)::bigint) stored,
    appointment_44c44_001 varchar(255),
    patient bigint,
    length_of_appt int,
    other varchar(255),
    data_entry_clerk bigint,
    date_appointment_made timestamp,
    checkedin timestamp,
    checked_out timestamp,
    check_in_user bigint,
    check_out_user bigint,
    check_in_entered timestamp,
    check_out_entered timestamp,
    overbook char(1),
    appointment_cancelled char(1));

-- VA PATIENT's APPOINTMENT multiple: the patient's appointments ("patient||YYYMMDD.HHMM").
alter table bmw.va_patient add column if not exists date_of_death timestamp;

create table bmw.appointment_2c2_98 (
    rowid varchar(255) primary key,
    va_patient bigint,
    ien numeric,
    appointment_datetime numeric,
    clinic bigint,
    status varchar(255),
    real_appointment int,
    purpose_of_visit varchar(255),
    noshowcancelled_by bigint,
    noshowcancel_datetime timestamp,
    cancellation_reason bigint,
    cancellation_remarks varchar(255),
    appt__cancelled bigint,
    data_entry_clerk bigint,
    date_appt__made date,
    outpatient_encounter bigint,
    next_ava__appt__indicator varchar(255),
    desired_date_of_appointment date,
    followup_visit char(1));

-- OUTPATIENT ENCOUNTER (409.68): the visit a check-in opens and a check-out completes; APPOINTMENT STATUS (409.63).
create table bmw.outpatient_encounter (
    ien bigint primary key,
    rowid bigint not null,
    patient bigint,
    status varchar(255),
    check_out_process_completion timestamp,
    datetime_last_edited timestamp);

create table bmw.appointment_status (
    rowid varchar(255) primary key,
    name varchar(255),
    abbreviation varchar(255),
    noshow_allowed char(1));

-- CANCELLATION REASONS (409.2).
create table bmw.cancellation_reasons (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    type varchar(255),
    inactive varchar(255));

-- WAITING LIST (9009017.1) of a clinic and its PATIENT multiple ("list||n"); WAITING LIST REASON.
create table bmw.waiting_list (
    ien bigint primary key,
    rowid bigint not null,
    clinic_or_ward bigint,
    inactive char(1));

create table bmw.patient_9009017_1c9009017_11 (
    rowid varchar(255) primary key,
    ien bigint generated always as (split_part(rowid, '||', 2)::bigint) stored,
    waiting_list bigint,
    patient bigint,
    priority varchar(255),
    date_added_to_list date,
    user_who_added bigint,
    recall_date date,
    provider bigint,
    date_removed_from_list date,
    resolution varchar(255),
    reason_added_to_list varchar(255),
    user_who_removed bigint,
    comments varchar(255),
    dob date,
    hrcn varchar(255));

create table bmw.waiting_list_reason (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    type varchar(255),
    inactive char(1));

-- LETTER (407.5), its sections (word-processing lines "letter||n", written by core_setwordprocessingfieldq), and
-- LETTER TYPE.
create table bmw.letter (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    type varchar(255),
    greetings_to_parents char(1),
    final_section_of_letter varchar(255));

create table bmw_bsf_vw.initial_section_of_letter_407_5c407_52 (
    rowid varchar(255) primary key,
    letter bigint,
    initial_section_of_letter varchar(255));

create table bmw_bsf_vw.final_section_of_letter_407_5c407_53 (
    rowid varchar(255) primary key,
    letter bigint,
    final_section_of_letter varchar(255));

create table bmw.letter_type (
    code varchar(255) primary key,
    code_name varchar(255),
    inactive_date date);

-- HOLIDAY (40.5).
create table bmw.holiday (
    ien bigint primary key,
    rowid bigint not null,
    date_01 date,
    name varchar(255));

-- GARRALIN SCHEDULING PARAMETERS (9009020.2): a division's site settings, and the DEVICE / TERMINAL TYPE they name.
create table bmw.garralin_scheduling_parameters (
    ien bigint primary key,
    rowid bigint not null,
    division bigint,
    remove_salutation_from_letters char(1),
    ask_letter_during_make_appt char(1),
    restrict_view_of_who_made_appt char(1),
    waiting_period_for_noshows int,
    patient_registration_edit varchar(255),
    file_room_uses_terminal_digit char(1),
    default_file_room_list_sort varchar(255),
    short_or_long_form_rs varchar(255),
    print_extra_rs_for_chart char(1),
    print_hs_with_rs char(1),
    default_health_summary_printer bigint,
    default_walkin_printer bigint,
    default_chart_request_printer bigint,
    apro_terminal_type bigint,
    waiting_period_for_aiu int,
    default_for_routing_slip_print varchar(255));

create table bmw.device (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255));

create table bmw.terminal_type (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255));

-- Set-of-codes tables of the fields above.
create table bmw.hospital_location_soc_display_increments_per_hour (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.clinic_setup_parameters_soc_visit_service_category (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.clinic_setup_parameters_soc_print_rx_profiles (code varchar(255) primary key, meaning varchar(255));
create table bmw.overbook_user_9009017_2c9009017_21_soc_overbook_level (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.appointment_2c2_98_soc_status (code varchar(255) primary key, meaning varchar(255));
create table bmw.appointment_2c2_98_soc_purpose_of_visit (code varchar(255) primary key, meaning varchar(255));
create table bmw.appointment_2c2_98_soc_next_ava__appt__indicator (code varchar(255) primary key, meaning varchar(255));
create table bmw.appointment_2c2_98_soc_encounter_conversion_status (code varchar(255) primary key, meaning varchar(255));
create table bmw.outpatient_encounter_soc_originating_process_type (code varchar(255) primary key, meaning varchar(255));
create table bmw.cancellation_reasons_soc_type (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.patient_9009017_1c9009017_11_soc_priority (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.medical_center_division_soc_address_location_on_letters (code varchar(255) primary key, meaning varchar(255));
create table bmw.medical_center_division_soc_outpatient_only (code varchar(255) primary key, meaning varchar(255));
create table bmw.garralin_scheduling_parameters_soc_patient_registration_edit (code varchar(255) primary key, meaning varchar(255));
create table bmw.garralin_scheduling_parameters_soc_default_file_room_list_sort (code varchar(255) primary key, meaning varchar(255));
create table bmw.garralin_scheduling_parameters_soc_short_or_long_form_rs (code varchar(255) primary key, meaning varchar(255));
create table bmw.garralin_scheduling_parameters_soc_default_for_routing_slip_print (code varchar(255) primary key, meaning varchar(255));
create table bmw.terminal_type_soc_selectable_at_signon (code varchar(255) primary key, meaning varchar(255));

-- One sequence and IEN/ROWID trigger for each top-level file above.
do $$
declare
    file text;
begin
    foreach file in array array['bsdx_resource', 'bsdx_resource_user', 'bsdx_access_type', 'bsdx_access_block',
                                'bsdx_resource_group', 'outpatient_encounter', 'cancellation_reasons', 'waiting_list',
                                'waiting_list_reason', 'letter', 'holiday', 'garralin_scheduling_parameters', 'device',
                                'terminal_type'] loop
        execute format('create sequence bmw.%I start with 1000', file || '_ien');
        execute format('create trigger setien before insert on bmw.%I for each row execute function bmw_bsf_sp.core_setien(%L)',
                       file, 'bmw.' || file || '_ien');
    end loop;
end $$;

-- BSDX_APPOINTMENT_VIEW (Appointment): one row a patient appointment ("patient||YYYMMDD.HHMM"), with the booking of
-- the patient in the clinic's slot at that time (check-in and check-out, length, other info, overbook). CURRENT_STATUS
-- names the status the appointment stands in: its no-show/cancellation status, else checked out or in, else NON-COUNT
-- in a non-count clinic, else FUTURE or, once its time has passed, NO ACTION TAKEN.
create view bmw_bsf_vw.bsdx_appointment_view as
    select a.rowid,
           a.appointment_datetime as appointment_date_time,
           b.checkedin as checked_in,
           b.checked_out,
           b.check_in_entered,
           b.check_out_entered,
           a.noshowcancel_datetime as no_show_cancel_date_time,
           b.date_appointment_made,
           b.overbook as over_book,
           a.va_patient as patient,
           a.clinic,
           b.data_entry_clerk as patient_entry_clerk,
           a.data_entry_clerk as app_entry_clerk,
           b.check_in_user,
           a.status,
           coalesce(b.length_of_appt, h.length_of_appt) as length_of_appt,
           a.purpose_of_visit,
           b.other,
           a.cancellation_reason,
           case when a.status is not null then coalesce(st.meaning, a.status)
                when b.checked_out is not null then 'CHECKED OUT'
                when b.checkedin is not null then 'CHECKED IN'
                when h.noncount_clinic_y_or_n = 'Y' then 'NON-COUNT'
                when a.appointment_datetime >= to_char(localtimestamp, 'YYYYMMDD')::numeric - 17000000
                                               + to_char(localtimestamp, 'HH24MI')::numeric / 10000 then 'FUTURE'
                else 'NO ACTION TAKEN' end as current_status
    from bmw.appointment_2c2_98 a
    left join bmw.hospital_location h on h.ien = a.clinic
    left join bmw.appointment_2c2_98_soc_status st on st.code = a.status
    left join lateral (
        select p.*
        from bmw.appointment_44c44_001 s
        join bmw.patient_44_001c44_003 p on p.appointment_44c44_001 = s.rowid
        where s.hospital_location = a.clinic and s.ien = a.appointment_datetime and p.patient = a.va_patient
        order by p.ien desc
        limit 1) b on true
    where a.clinic is not null;

-- BSDX_WAITING_LIST_VIEW (ClinicWaitingList): the entries of every clinic's waiting list; an entry without a recall
-- date is due from the day it was added.
create view bmw_bsf_vw.bsdx_waiting_list_view as
    select p.rowid,
           w.clinic_or_ward as clinic,
           p.patient,
           p.priority,
           p.date_added_to_list,
           coalesce(p.recall_date, p.date_added_to_list) as recall_date,
           p.provider,
           p.date_removed_from_list,
           p.reason_added_to_list,
           p.comments
    from bmw.patient_9009017_1c9009017_11 p
    join bmw.waiting_list w on w.ien = p.waiting_list;
