-- Stand-in data of the ADT module (Caché can't be had; PostgreSQL 15 stands in): two wards of division 1
-- (institution 500, 90-seed-common.sql) with their hospital locations, ward definitions and beds, the division's ADT site
-- parameters, an observation specialty, a transfer facility, chart deficiencies, a second division and four patients;
-- one patient has a finished stay and one is in bed 103, both made through the admission and discharge routines. IENs
-- stay between 100 and 999, apart from those of the 90-seed files and below the files' sequences.

-- The ADT site parameters of division 1 (the values GarralinAdtParametersService gives as defaults), which the site
-- parameter screen loads and changes, and a second division (institution 510) whose parameters are not set yet.
insert into bmw.garralin_adt_parameters (ien, name, final_a_sheet_default, request_chart_at_admission, use_locator_cards,
                                         create_ic_at_discharge, days_to_delinquency, bill_prep_tracked, census_lockout_days,
                                         minimum_age_for_adult_patients, transfer_in_bulletin, admit_after_ds_bulletin,
                                         readmission_bulletin, readmit_within_24hrs_bulletin, admission_24_hrs_bulletin,
                                         admission_deleted_bulletin, icu_transfer_bulletin, return_to_icu_bulletin,
                                         transfer_out_bulletin, ama_discharge_bulletin, inpatient_death_bulletin,
                                         day_surgery_patients_in_ice, date_chart_received_in_ice, date_chart_tagged_used_in_ice,
                                         date_insurance_identified, ready_to_code_date_in_ice, date_chart_coded_used_in_ice,
                                         date_bill_prep_used_in_ice, date_billed_used_in_ice) values
    (1, 1, '1', '0', '0', '1', 20, '0', 0, 18, '0', '0', '0', '0', '0', '0', '0', '0', '0', '0', '0', '1', '1', '1', '1', '1', '1', '0', '0');
insert into bmw.institution (ien, name, short_name, station_number) values (510, 'BRINOTEC SATELLITE HOSPITAL', 'SATELLITE', '510');
insert into bmw.medical_center_division (ien, name, institution_file_pointer) values (110, 'BRINOTEC SATELLITE HOSPITAL', 510);
insert into bmw.specialty (ien, name, print_name, service) values (101, 'GENERAL MEDICINE', 'GEN MED', 'M');
insert into bmw.hospital_location (ien, name, abbreviation, type, type_extension, division, institution, ward_location_file_pointer) values
    (101, '5 NORTH', '5N', 'W', 3, 1, 500, 101),
    (102, '6 SOUTH', '6S', 'W', 3, 1, 500, 102);
insert into bmw.ward_location (ien, name, hospital_location_file_pointer, division, specialty, service, nserv, seriously_ill,
                               print_ward_on_wristband, gl_order) values
    (101, '5 NORTH', 101, 1, 101, 'M', 'M', '0', 'Y', 1),
    (102, '6 SOUTH', 102, 1, 101, 'S', 'S', '0', 'Y', 2);
insert into bmw.garralin_ward_definition (ien, ward_name, abbreviation, inactive, icuscu_ward, progressive_care_unit,
                                          adult_medical_beds, adult_surgical_beds) values
    (101, 101, '5N', 'A', '0', '0', 4, 0),
    (102, 102, '6S', 'A', '0', '0', 0, 2);
insert into bmw.roombed (ien, name, description, bed_phone) values
    (101, '501-A', 1, '555-0501'), (102, '501-B', 1, '555-0501'), (103, '502-A', 2, '555-0502'), (104, '502-B', 3, '555-0502'),
    (111, '601-A', 1, '555-0601'), (112, '601-B', 4, '555-0601');
insert into bmw.wards_which_can_assign_405_4c405_41 (rowid, roombed, wards_which_can_assign) values
    ('101||1', 101, 101), ('102||1', 102, 101), ('103||1', 103, 101), ('104||1', 104, 101), ('111||1', 111, 102), ('112||1', 112, 102);
insert into bmw.authorization_date_9009016_5c9009016_52 (rowid, garralin_ward_definition, authorization_date, number_of_beds, bed_type) values
    ('101||1', 101, date '2020-01-01', 4, 'A'), ('102||1', 102, date '2020-01-01', 2, 'A');

insert into bmw.facility_treating_specialty (ien, name, abbreviation, specialty, garralin_code, admitting_service) values
    (101, 'MEDICAL OBSERVATION', 'OBS', 24, '24', 'Y');
insert into bmw.effective_date_45_7c45_702 (rowid, ien, facility_treating_specialty, effective_date, active) values
    ('101||1', 1, 101, date '2000-01-01', '1');
insert into bmw.transfer_facility (ien, name, facility_link) values (101, 'COUNTY GENERAL HOSPITAL', null);
insert into bmw.chart_deficiency (ien, name, synonym, "grouping", activeinactive) values
    (101, 'DISCHARGE SUMMARY', 'DS', 'D', '1'), (102, 'PHYSICIAN SIGNATURE', 'SIG', 'S', '1');

insert into bmw.va_patient (ien, name, date_of_birth, social_security_number, sex) values
    (101, 'ADTPATIENT,ALPHA', date '1960-02-01', '666000201', 'M'),
    (102, 'ADTPATIENT,BRAVO', date '1975-06-15', '666000202', 'F'),
    (103, 'ADTPATIENT,CHARLIE', date '1982-11-30', '666000203', 'M'),
    (104, 'ADTPATIENT,DELTA', date '1990-03-03', '666000204', 'F');
insert into bmw.patient (ien, name, userlast_update, date_established, date_of_last_reg__update, date_of_last_update,
                         current_residence_date)
    select p, p, 1, date '2024-01-02', date '2024-01-02', date '2024-01-02', date '0001-01-01' from unnest(array[101, 102, 103, 104]) p;
insert into bmw.health_record_no__9000001c9000001_41 (rowid, ien, patient, health_record_fac, health_record_no_) values
    ('101||1', '1', 101, 500, '000101'), ('102||1', '1', 102, 500, '000102'), ('103||1', '1', 103, 500, '000103'),
    ('104||1', '1', 104, 500, '000104');

-- Patient 104 stayed on 5 NORTH 1-5 March 2024 (an incomplete chart with one open deficiency); patient 103 is in
-- bed 103 since 1 March 2024 under provider 2.
select bmw_bsf_sp.bdg_setpatientadmissionq('1', '500', '104', '3240301.09', 'CHEST PAIN', '101', '101', '1', '1', '1', '2', '2',
                                           '3', null, '0', null, null, 'CHEST PAIN');
select bmw_bsf_sp.bdg_setpatientmovementdischargeq('104', '3240305.1', 1, '1', 0, '1', '500',
                                                   (select ien::text from bmw.patient_movement where patient = 104 and transaction_02 = 1),
                                                   false);
insert into bmw.provider_9009016_1c9009016_11 (rowid, incomplete_chart, provider, provider_name, chart_deficiency, date_delinquent)
    select c.ien || '||1', c.ien, 2, 'SMITH,JOHN A', 101, date '2024-03-25' from bmw.incomplete_chart c where c.patient = 104;
select bmw_bsf_sp.bdg_setpatientadmissionq('1', '500', '103', '3240301.1', 'PNEUMONIA', '101', '103', '1', '1', '1', '2', '2',
                                           '1', null, '0', null, null, 'PNEUMONIA');
