-- Stand-in data for the Caché namespace (Caché can't be had; PostgreSQL 15 stands in): one institution with its
-- division, ward and locations, the code tables the common jobs read, the site parameters, and the users:
--   access code BRINO1234, verify code BRINOTEC#1, electronic signature code ESIG1234, division 500
--   (Facilities.xml server 500), holding every security key of bmw.role_mapping (15-infrastructure.sql),
--   and a registration clerk with one key.
-- IENs stay below 1000, where the files' sequences start.

-- The institution the server's facility id (500) names, as institution, location and medical center division.
insert into bmw.institution (ien, name, short_name, station_number) values
    (500, 'BRINOTEC MEDICAL CENTER', 'BRINOTEC', '500');
insert into bmw.location (ien, name, name_name, short_name, code) values
    (500, 500, 'BRINOTEC MEDICAL CENTER', 'BRINOTEC', '500');
insert into bmw.medical_center_division (ien, name, institution_file_pointer) values
    (1, 'BRINOTEC MEDICAL CENTER', 500);

-- Site parameters: MAS PARAMETERS entry 1 and the kernel's lock-out time (seconds).
insert into bmw.mas_parameters (ien, restrict_patient_record_access) values (1, '0');
insert into bmw.kernel_system_parameters (ien, default_timedread_seconds) values (1, 900);

-- The sign-on user.
insert into bmw.title (ien, name) values (1, 'CLERK');
insert into bmw.servicesection (ien, name, abbreviation, description) values
    (1, 'MEDICAL ADMINISTRATION', 'MAS', 'MEDICAL ADMINISTRATION SERVICE');
insert into bmw.new_person (ien, name, initial, title, servicesection, provider_key, ssn, primary_menu_option_name,
                            access_code, verify_code, date_verify_code_last_changed, electronic_signature_code) values
    (1, 'CLERK,BRINOTEC', 'BC', 1, 1, '0', '666000001', 'BPRM MAIN MENU',
     bmw_bsf_sp.core_codehash('BRINO1234'), bmw_bsf_sp.core_codehash('BRINOTEC#1'), current_date,
     bmw_bsf_sp.core_codehash('ESIG1234'));
insert into bmw.division_200c200_02 (rowid, ien, new_person, division, default1) values ('1||1', 1, 1, 500, '1');
insert into bmw.keys_200c200_051 (new_person, key_01_name)
    select distinct 1, name from bmw.role_mapping;
insert into bmw.option_19 (ien, name, lock) values (1, 'BPRM MAIN MENU', null);

-- A registration clerk holding one key: access code REGIS1234, verify code REGISTER#1, division 500.
insert into bmw.new_person (ien, name, initial, provider_key, ssn, primary_menu_option_name,
                            access_code, verify_code, date_verify_code_last_changed) values
    (4, 'CLERK,REGISTRATION', 'RC', '0', '666000004', 'BPRM MAIN MENU',
     bmw_bsf_sp.core_codehash('REGIS1234'), bmw_bsf_sp.core_codehash('REGISTER#1'), current_date);
insert into bmw.division_200c200_02 (rowid, ien, new_person, division, default1) values ('4||1', 1, 4, 500, '1');
insert into bmw.keys_200c200_051 (new_person, key_01_name) values (4, 'BPRM REGISTRATION CLERK');

-- Providers and staff the person searches find.
insert into bmw.new_person (ien, name, initial, title, servicesection, provider_key, code, ssn, npi, dea, va) values
    (2, 'SMITH,JOHN A', 'JAS', null, 1, '1', 'JS1', '666000002', '1234567893', 'AS1234563', '002'),
    (3, 'JONES,MARY', 'MJ', null, 1, '1', 'MJ2', '666000003', '1987654329', null, '003');

-- Wards, clinics and specialties of the division.
insert into bmw.hospital_location (ien, name, division, institution) values
    (1, '3 WEST', 1, 500),
    (2, 'GENERAL MEDICINE CLINIC', 1, 500);
insert into bmw.ward_location (ien, name, hospital_location_file_pointer, division) values
    (1, '3 WEST', 1, 1),
    (2, '4 EAST', null, 1);
insert into bmw.garralin_ward_definition (ien, ward_name, abbreviation, inactive) values
    (1, 1, '3W', 'A'),
    (2, 2, '4E', 'I');
insert into bmw.facility_treating_specialty (ien, name, abbreviation, specialty, garralin_code, admitting_service) values
    (1, 'GENERAL MEDICINE', 'GM', 7, '01', 'Y'),
    (2, 'OBSTETRICS', 'OB', 18, '03', 'Y'),
    (3, 'AMBULATORY CARE', 'AMB', 4, '06', 'N');
insert into bmw.effective_date_45_7c45_702 (rowid, ien, facility_treating_specialty, effective_date, active) values
    ('1||1', 1, 1, date '2000-01-01', '1'),
    ('2||1', 1, 2, date '2000-01-01', '1'),
    ('3||1', 1, 3, date '2000-01-01', '1');

-- Mandatory registration fields of the institution.
insert into bmw.mandatory_fields_site_9009061c9009061_11 (rowid, ien, registration_parameters, site_required_file_name) values
    ('500||1', 1, '500', 'PATIENT');
insert into bmw.required_field_name_9009061_11c9009061_1101 (rowid, ien, mandatory_fields_site_9009061c9009061_11, required_field, required) values
    ('500||1||1', 1, '500||1', 'DATE OF BIRTH', '1'),
    ('500||1||2', 2, '500||1', 'SOCIAL SECURITY NUMBER', '1');

-- Code tables.
insert into bmw.va_patient_soc_sex (code, meaning, inactive) values
    ('M', 'MALE', 'N'), ('F', 'FEMALE', 'N'), ('U', 'UNKNOWN', 'N');
insert into bmw.va_patient_soc_condition (code, meaning) values
    ('1', 'UNDER OBSERVATION'), ('2', 'SERIOUSLY ILL'), ('3', 'CRITICAL');
insert into bmw.patient_soc_employment_status (code, meaning, inactive) values
    ('1', 'EMPLOYED FULL TIME', 'N'), ('2', 'EMPLOYED PART TIME', 'N'), ('3', 'NOT EMPLOYED', 'N'),
    ('4', 'SELF EMPLOYED', 'N'), ('5', 'RETIRED', 'N'), ('6', 'ACTIVE MILITARY DUTY', 'N'), ('9', 'UNKNOWN', 'N');
insert into bmw.class_9999999_06c9999999_0611_soc_facility_type (code, meaning, inactive) values
    ('I', 'INPATIENT', 'N'), ('O', 'OUTPATIENT', 'N');
insert into bmw.hospital_location_soc_service (code, meaning, inactive) values
    ('M', 'MEDICINE', 'N'), ('S', 'SURGERY', 'N'), ('P', 'PSYCHIATRY', 'N'), ('R', 'REHAB MEDICINE', 'N'), ('0', 'NONE', 'N');
insert into bmw.insurer_soc_status (code, meaning, inactive) values
    ('A', 'ACTIVE', 'N'), ('I', 'INACTIVE', 'N');
insert into bmw.insurer_soc_screen_display (code, meaning, inactive) values
    ('Y', 'YES', 'N'), ('N', 'NO', 'N');
insert into bmw.insurer_soc_rx_billing_status (code, meaning, inactive) values
    ('E', 'ELECTRONIC', 'N'), ('P', 'PAPER', 'N'), ('N', 'NOT BILLED', 'N');
insert into bmw.insurer_soc_type_of_insurer (code, meaning, inactive) values
    ('P', 'PRIVATE INSURANCE', 'N'), ('D', 'MEDICAID', 'N'), ('R', 'MEDICARE', 'N'), ('W', 'WORKMENS COMP', 'N');
insert into bmw.state (ien, name, abbreviation, inactive) values
    (4, 'ARIZONA', 'AZ', 'N'), (6, 'CALIFORNIA', 'CA', 'N'), (35, 'NEW MEXICO', 'NM', 'N'), (40, 'OKLAHOMA', 'OK', 'N');
insert into bmw.insurer_type (ien, name, code, patient_insurer_type, inactive) values
    (1, 'PRIVATE', 'P', 'Private', 'N'), (2, 'COMPLEMENTARY', 'C', 'ComplementaryInsurer', 'N');
insert into bmw.relationship_9999999_36 (ien, relationship, x12_code, inactive) values
    (1, 'SELF', '18', 'N'), (2, 'SPOUSE', '01', 'N'), (3, 'CHILD', '19', 'N'), (4, 'OTHER', 'G8', 'N');
insert into bmw.location_type (ien, name, designation, inactive) values (1, 'CLINIC', 'C', 'N'), (2, 'HOSPITAL', 'H', 'N');
insert into bmw.icd_diagnosis (ien, code_number) values (1, 'I10'), (2, 'E11.9');
insert into bmw.clinic_stop (ien, name, code, inactive) values (1, 'GENERAL INTERNAL MEDICINE', '301', 'N');
insert into bmw.health_summary_pwh_type (ien, name) values (1, 'ADULT REGULAR'), (2, 'PEDIATRIC'), (3, 'WOMENS HEALTH');

-- Employers and insurers the searches find (insurer 1 is the railroad retirement board, 90-seed-insurance.sql).
insert into bmw.employer (ien, employer, abbreviation, street_address, city, state, zip, phone) values
    (1, 'ACME CONSTRUCTION', 'ACME', '100 MAIN ST', 'PHOENIX', 4, '85001', '602-555-0100'),
    (2, 'DESERT FOODS', 'DF', '2 CACTUS RD', 'TUCSON', 4, '85701', '520-555-0101');
insert into bmw.insurer (ien, name, long_name, insurer_type, street, city, state, zip, status, screen_display,
                         network_provider, medicaid_coverage_required, medicaid_rate_code_required, plan_name_required,
                         rx_billing_status, type_of_insurer, federal_tax_id_, control_number) values
    (3, 'BLUE SHIELD', 'BLUE SHIELD OF ARIZONA', 1, '1 HEALTH WAY', 'PHOENIX', 4, '85002', 'A', 'Y', 'Y', 'N', 'N', 'Y',
     'E', 'P', '860000001', 'BS001'),
    (2, 'MEDICARE', 'MEDICARE PART A', 3, '7500 SECURITY BLVD', 'BALTIMORE', null, '21244', 'A', 'Y', 'N', 'N', 'N', 'N',
     'P', 'R', '520000002', 'MC002');

-- One patient, with an active record flag, for the patient flag and update checks; registered by user 1 as registration
-- writes a patient (the record checks load it and save it back: 0001-01-01 stands for an unknown date).
insert into bmw.va_patient (ien, name, date_of_birth, social_security_number) values
    (1, 'PATIENT,TEST', date '1970-01-01', '666000101');
insert into bmw.patient (ien, name, datetime_of_last_update, userlast_update, date_established, date_of_last_reg__update,
                         date_of_last_update, current_residence_date) values
    (1, 1, timestamp '2024-01-02 03:04:05', 1, date '2024-01-02', date '2024-01-02', date '2024-01-02', date '0001-01-01');
insert into bmw.prf_assignment (ien, patient_name, flag_name_local_flag_name, status, review_date) values
    (1, 1, 'BEHAVIORAL', '1', timestamp '2030-01-01 00:00:00');
