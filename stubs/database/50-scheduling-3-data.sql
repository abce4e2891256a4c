-- Stand-in data for the Scheduling module (Caché can't be had; PostgreSQL 15 stands in): the code tables the
-- scheduling code names by literal code (overbook levels M/R, appointment statuses N/C/PC..., cancellation reason
-- types P/C/B and reason 8, waiting list reason 5, appointment status 2, letter types N/C/P/A, display increments
-- "<n>-MIN"), and two clinics of division 1 (institution 500, 90-seed-common.sql) with their resources, weekly
-- access blocks, users, a provider, a waiting list and a letter, two patients, and a scheduling clerk who holds only
-- the SchedulingClerk key and works in no clinic:
--   access code SCHED1234, verify code SCHEDULE#1, division 500.
-- IENs stay below 1000, where the files' sequences start. Location type 1 is the clinic type (request to
-- 90-seed-common.sql).

insert into bmw.hospital_location_soc_display_increments_per_hour (code, meaning, inactive) values
    ('1', '60-MIN', 'N'), ('2', '30-MIN', 'N'), ('3', '20-MIN', 'N'), ('4', '15-MIN', 'N'), ('6', '10-MIN', 'N');
insert into bmw.clinic_setup_parameters_soc_visit_service_category (code, meaning, inactive) values
    ('A', 'AMBULATORY', 'N'), ('H', 'HOSPITALIZATION', 'N'), ('T', 'TELECOMMUNICATIONS', 'N');
insert into bmw.clinic_setup_parameters_soc_print_rx_profiles (code, meaning) values ('0', 'NO'), ('1', 'YES');
insert into bmw.overbook_user_9009017_2c9009017_21_soc_overbook_level (code, meaning, inactive) values
    ('M', 'MASTER', 'N'), ('R', 'REGULAR', 'N');
insert into bmw.appointment_2c2_98_soc_status (code, meaning) values
    ('N', 'NO-SHOW'), ('C', 'CANCELLED BY CLINIC'), ('NA', 'NO-SHOW & AUTO RE-BOOK'),
    ('CA', 'CANCELLED BY CLINIC & AUTO RE-BOOK'), ('PC', 'CANCELLED BY PATIENT'),
    ('PCA', 'CANCELLED BY PATIENT & AUTO-REBOOK');
insert into bmw.appointment_2c2_98_soc_purpose_of_visit (code, meaning) values
    ('1', 'C&P'), ('2', '10-10'), ('3', 'SCHEDULED VISIT'), ('4', 'UNSCHEDULED VISIT');
insert into bmw.appointment_2c2_98_soc_next_ava__appt__indicator (code, meaning) values
    ('0', 'NOT INDICATED'), ('1', 'NEXT AVAILABLE, INDICATED BY USER'), ('2', 'NEXT AVAILABLE, CALCULATED');
insert into bmw.appointment_2c2_98_soc_encounter_conversion_status (code, meaning) values
    ('0', 'NOT CONVERTED'), ('1', 'CONVERTED');
insert into bmw.outpatient_encounter_soc_originating_process_type (code, meaning) values
    ('1', 'APPOINTMENT'), ('2', 'STOP CODE ADDITION');
insert into bmw.cancellation_reasons_soc_type (code, meaning, inactive) values
    ('P', 'PATIENT', 'N'), ('C', 'CLINIC', 'N'), ('B', 'BOTH', 'N');
insert into bmw.patient_9009017_1c9009017_11_soc_priority (code, meaning, inactive) values
    ('1', 'HIGH', 'N'), ('2', 'MEDIUM', 'N'), ('3', 'LOW', 'N');
insert into bmw.medical_center_division_soc_address_location_on_letters (code, meaning) values
    ('U', 'UPPER LEFT'), ('L', 'LOWER LEFT');
insert into bmw.medical_center_division_soc_outpatient_only (code, meaning) values ('0', 'NO'), ('1', 'YES');
insert into bmw.garralin_scheduling_parameters_soc_patient_registration_edit (code, meaning) values
    ('0', 'NONE'), ('1', 'SHORT'), ('2', 'FULL');
insert into bmw.garralin_scheduling_parameters_soc_default_file_room_list_sort (code, meaning) values
    ('T', 'TERMINAL DIGIT'), ('N', 'NAME');
insert into bmw.garralin_scheduling_parameters_soc_short_or_long_form_rs (code, meaning) values
    ('S', 'SHORT FORM'), ('L', 'LONG FORM');
insert into bmw.garralin_scheduling_parameters_soc_default_for_routing_slip_print (code, meaning) values
    ('0', 'NO'), ('1', 'YES');
insert into bmw.terminal_type_soc_selectable_at_signon (code, meaning) values ('0', 'NO'), ('1', 'YES');

insert into bmw.appointment_status (rowid, name, abbreviation, noshow_allowed) values
    ('1', 'CHECKED IN', 'CI', 'N'), ('2', 'CHECKED OUT', 'CO', 'N'), ('3', 'NO ACTION TAKEN', 'NT', 'Y');
insert into bmw.cancellation_reasons (ien, name, type, inactive) values
    (1, 'WEATHER', 'B', null), (2, 'PATIENT REQUEST', 'P', null), (3, 'PROVIDER UNAVAILABLE', 'C', null),
    (4, 'PATIENT ILL', 'P', null), (5, 'TRANSPORTATION', 'P', null), (6, 'CLINIC CLOSED', 'C', null),
    (7, 'OTHER', 'B', null), (8, 'CLINIC CHANGED', 'C', null), (9, 'RETIRED REASON', 'B', '1');
insert into bmw.waiting_list_reason (ien, name, type, inactive) values
    (1, 'NO OPEN SLOTS', 'A', '0'), (2, 'PATIENT PREFERENCE', 'A', '0'), (3, 'PROVIDER REQUEST', 'A', '0'),
    (4, 'PATIENT DECLINED', 'R', '0'), (5, 'SCHEDULED', 'R', '0');
insert into bmw.letter_type (code, code_name) values
    ('N', 'NO SHOW'), ('C', 'CLINIC CANCELLATION'), ('P', 'PRE-APPOINTMENT'), ('A', 'APPOINTMENT CANCELLATION');
insert into bmw.bsdx_access_type (ien, access_type_name, inactive, red, green, blue, prevent_access) values
    (1, 'SCHEDULED', '0', 0, 128, 0, '0'), (2, 'WALK-IN', '0', 0, 0, 255, '0'), (3, 'BLOCKED', '0', 128, 128, 128, '1');
insert into bmw.garralin_scheduling_parameters (ien, division, remove_salutation_from_letters, ask_letter_during_make_appt,
                                                restrict_view_of_who_made_appt, waiting_period_for_noshows,
                                                patient_registration_edit, default_file_room_list_sort,
                                                short_or_long_form_rs, print_extra_rs_for_chart, print_hs_with_rs,
                                                waiting_period_for_aiu, default_for_routing_slip_print) values
    (1, 1, '0', '1', '0', 30, '1', 'T', 'S', '0', '0', 0, '1');

-- The clinics, their setup parameters and scheduling resources.
insert into bmw.hospital_location (ien, name, division, institution, abbreviation, type, telephone, type_extension,
                                   clinic_meets_at_this_facility, noncount_clinic_y_or_n, include_on_file_room_lists,
                                   ask_for_check_inout_time, schedule_on_holidays, require_xray_films,
                                   collateral_visits_y_or_n, variable_appntment_length, hour_clinic_display_begins,
                                   length_of_appt, overbooksday_maximum, max__days_for_future_booking,
                                   allowable_consecutive_noshows, stop_code_number, service, display_increments_per_hour,
                                   preappointment_letter) values
    (10, 'PRIMARY CARE CLINIC', 1, 500, 'PCC', 'C', '602-555-0110', 1, 'Y', 'N', '1', '0', 'N', 'N', 'N', 'V', 8,
     30, 2, 365, 3, 1, 'M', '2', 1),
    (11, 'DENTAL CLINIC', 1, 500, 'DEN', 'C', '602-555-0111', 1, 'Y', 'N', '1', '0', 'N', 'N', 'N', null, 9,
     20, 1, 180, 3, 1, 'M', '3', null);
insert into bmw.clinic_setup_parameters (ien, clinic_name, print_health_summary, print_addressinsurance_update,
                                         create_visit_at_checkin, multiple_clinic_codes_used, visit_provider_required,
                                         other_info_on_checkin, waiting_period_for_noshows, visit_service_category) values
    (10, 10, '0', '0', '1', '0', '0', '0', 30, 'A'),
    (11, 11, '0', '0', '0', '0', '0', '0', 30, 'A');
insert into bmw.bsdx_resource (ien, name, inactive, time_scale, hospital_location) values
    (10, 'PRIMARY CARE CLINIC', '0', 30, 10),
    (11, 'DENTAL CLINIC', '0', 20, 11);
insert into bmw.bsdx_resource_user (ien, resourcename, username, overbook, masteroverbook, modify_schedule, modify_appointments) values
    (10, 10, 1, '1', '1', '1', '1'),
    (11, 11, 1, '1', '0', '1', '1');
insert into bmw.bsdx_resource_group (ien, name) values (1, 'OUTPATIENT CLINICS');
insert into bmw.resource_9002018_2c9002018_21 (bsdx_resource_group, resource) values (1, 10), (1, 11);
insert into bmw.provider_44c44_1 (rowid, hospital_location, provider, default_provider) values ('10||1', 10, 2, '1');
insert into bmw.privileged_user_44c44_04 (rowid, hospital_location, privileged_user) values ('10||1', 10, 1);
insert into bmw.owner_9009017_2c9009017_22 (rowid, clinic_setup_parameters, owner) values ('10||1', 10, 1);

-- The weekly pattern, set on the week of Sunday 7 January 2024 and repeated by every later week: the primary care
-- clinic Monday to Friday 08:00-12:00 (two places a slot) and 13:00-16:00 (one place); the dental clinic Monday and
-- Wednesday 09:00-12:00 (one place).
insert into bmw.bsdx_access_block (ien, resource, starttime, endtime, slots, access_type)
    select 100 + row_number() over (), resource, day + start, day + finish, slots, 1
    from (values (10, interval '8 hours', interval '12 hours', 2), (10, interval '13 hours', interval '16 hours', 1)) b(resource, start, finish, slots)
    cross join generate_series(timestamp '2024-01-08', timestamp '2024-01-12', interval '1 day') d(day)
    union all
    select 120 + row_number() over (), 11, day + interval '9 hours', day + interval '12 hours', 1, 1
    from (values (timestamp '2024-01-08'), (timestamp '2024-01-10')) d(day);

insert into bmw.waiting_list (ien, clinic_or_ward, inactive) values (10, 10, '0');

insert into bmw.letter (ien, name, type, greetings_to_parents) values (1, 'APPOINTMENT REMINDER', 'P', '0');
insert into bmw_bsf_vw.initial_section_of_letter_407_5c407_52 (rowid, letter, initial_section_of_letter) values
    ('1||1', 1, 'This is a reminder of your appointment:');
insert into bmw_bsf_vw.final_section_of_letter_407_5c407_53 (rowid, letter, final_section_of_letter) values
    ('1||1', 1, 'Please call the clinic if you cannot keep it.');

-- Patients to schedule, registered by user 1 as registration writes a patient (0001-01-01: no residence date).
insert into bmw.va_patient (ien, name, date_of_birth, social_security_number) values
    (20, 'DOE,JOHN', date '1980-05-17', '666000120'),
    (21, 'ROE,JANE', date '1992-11-03', '666000121');
insert into bmw.patient (ien, name, userlast_update, date_established, date_of_last_reg__update, date_of_last_update,
                         current_residence_date) values
    (20, 20, 1, date '2024-01-02', date '2024-01-02', date '2024-01-02', date '0001-01-01'),
    (21, 21, 1, date '2024-01-02', date '2024-01-02', date '2024-01-02', date '0001-01-01');

-- The scheduling clerk.
insert into bmw.new_person (ien, name, initial, provider_key, ssn, access_code, verify_code,
                            date_verify_code_last_changed, electronic_signature_code) values
    (10, 'CLERK,SCHEDULING', 'SC', '0', '666000010', bmw_bsf_sp.core_codehash('SCHED1234'),
     bmw_bsf_sp.core_codehash('SCHEDULE#1'), current_date, bmw_bsf_sp.core_codehash('SCHESIG1'));
insert into bmw.division_200c200_02 (rowid, ien, new_person, division, default1) values ('10||1', 1, 10, 500, '1');
insert into bmw.keys_200c200_051 (new_person, key_01_name) values (10, 'BPRM SCHEDULING CLERK');
