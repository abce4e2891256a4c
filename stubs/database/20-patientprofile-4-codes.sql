-- Stand-in data for the PatientProfile code tables and reference files (Caché can't be had; PostgreSQL 15 stands
-- in): the codes the module's code assumes (eligibility D/I, no-SSN reason 1, beneficiary 1/6, record status D,
-- tribe 1, collection method 1, history actions 1/3/4, RHI stages A/N/P/R/E, language 654, UNK/ASKU/OTH, YES) and
-- a few more of each kind for the lists. IENs stay below 1000, where the files' sequences start.

insert into bmw.patient_soc_eligibility_status (code, meaning) values
    ('C', 'CHS & DIRECT'), ('D', 'DIRECT ONLY'), ('I', 'INELIGIBLE'), ('P', 'PENDING VERIFICATION');
insert into bmw.patient_soc_reason_for_no_ssn (code, meaning) values
    ('1', 'REFUSED TO PROVIDE'), ('2', 'NOT IN FILE'), ('3', 'NO SSN ASSIGNED'), ('4', 'PATIENT UNKNOWN');
insert into bmw.patient_soc_household_income_period (code, meaning) values
    ('A', 'ANNUALLY'), ('M', 'MONTHLY'), ('W', 'WEEKLY');
insert into bmw.patient_soc_preferred_reminder_method (code, meaning) values
    ('E', 'EMAIL'), ('L', 'LETTER'), ('P', 'PHONE'), ('T', 'TEXT MESSAGE');
insert into bmw.va_patient_soc_vietnam_service_indicated (code, meaning) values ('Y', 'YES'), ('N', 'NO'), ('U', 'UNKNOWN');
insert into bmw.health_record_no__9000001c9000001_41_soc_record_status (code, meaning) values
    ('D', 'DELETED'), ('I', 'INACTIVE'), ('M', 'MERGED');
insert into bmw.internet_access_method_9000001_81c9000001_811_soc_internet_access_method (code, meaning) values
    ('H', 'HOME'), ('W', 'WORK'), ('L', 'LIBRARY'), ('P', 'PHONE'), ('O', 'OTHER');
insert into bmw.migrant_worker_question_date_9000001c9000001_84_soc_migrant_wor (code, meaning) values
    ('Y', 'YES'), ('N', 'NO'), ('U', 'UNKNOWN');
insert into bmw.migrant_worker_question_date_9000001c9000001_84_soc_worker_type (code, meaning) values
    ('M', 'MIGRANT'), ('S', 'SEASONAL');
insert into bmw.homeless_status_question_date_9000001c9000001_85_soc_homeless_s (code, meaning) values
    ('Y', 'YES'), ('N', 'NO'), ('U', 'UNKNOWN');
insert into bmw.homeless_status_question_date_9000001c9000001_85_soc_homeless_t (code, meaning) values
    ('1', 'HOMELESS SHELTER'), ('2', 'TRANSITIONAL'), ('3', 'DOUBLING UP'), ('4', 'STREET'), ('5', 'OTHER');
insert into bmw.languages_entry_date_9000001c9000001_86_soc_english_proficiency (code, meaning) values
    ('V', 'VERY WELL'), ('W', 'WELL'), ('N', 'NOT WELL'), ('A', 'NOT AT ALL');
insert into bmw.languages_entry_date_9000001c9000001_86_soc_intrepreter_require (code, meaning) values ('Y', 'YES'), ('N', 'NO');
insert into bmw.legal_sex_9000001c9000001_9201_soc_legal_sex (code, meaning) values ('M', 'MALE'), ('F', 'FEMALE'), ('X', 'X');
insert into bmw.restricted_health_information_soc_status_code (code, meaning) values
    ('P', 'PENDING'), ('A', 'APPROVED'), ('N', 'NOT APPROVED'), ('R', 'REVOKED'), ('E', 'ENTERED IN ERROR');
insert into bmw.prf_assignment_history_soc_action (code, meaning) values
    ('1', 'NEW ASSIGNMENT'), ('2', 'CONTINUE'), ('3', 'INACTIVATE'), ('4', 'REACTIVATE'), ('5', 'ENTERED IN ERROR');
insert into bmw.prf_parameters_soc_prf_hl7_query_status (code, meaning) values ('1', 'ON'), ('0', 'OFF');
insert into bmw.prf_hl7_transmission_log_soc_status (code, meaning) values ('A', 'ACCEPTED'), ('R', 'REJECTED'), ('P', 'PENDING');

insert into bmw.beneficiary (ien, name, code, inactive) values
    (1, 'INDIAN/ALASKA NATIVE', '01', 'N'), (2, 'NON-INDIAN/NON-NATIVE', '02', 'N'), (6, 'EMERGENCY', '06', 'N');
insert into bmw.branch_of_service (ien, name, abbreviation, inactive) values
    (1, 'ARMY', 'A', 'N'), (2, 'NAVY', 'N', 'N'), (3, 'AIR FORCE', 'AF', 'N'), (4, 'MARINES', 'M', 'N');
insert into bmw.race (ien, name, hl7_value, inactive) values
    (1, 'AMERICAN INDIAN OR ALASKA NATIVE', '1002-5', 'N'), (2, 'ASIAN', '2028-9', 'N'),
    (3, 'BLACK OR AFRICAN AMERICAN', '2054-5', 'N'), (4, 'WHITE', '2106-3', 'N');
insert into bmw.ethnicity (ien, name, hl7_value, inactive) values
    (1, 'HISPANIC OR LATINO', '2135-2', 'N'), (2, 'NOT HISPANIC OR LATINO', '2186-5', 'N');
insert into bmw.race_and_ethnicity_collection_method (ien, name, abbreviation, inactive) values
    (1, 'SELF IDENTIFICATION', 'S', 'N'), (2, 'PROXY', 'P', 'N'), (3, 'OBSERVER', 'O', 'N');
insert into bmw.marital_status (ien, name, hl7_code, inactive) values
    (1, 'MARRIED', 'M', 'N'), (2, 'DIVORCED', 'D', 'N'), (3, 'WIDOWED', 'W', 'N'), (8, 'SINGLE', 'S', 'N');
insert into bmw.religion (ien, name, abbreviation, inactive) values
    (1, 'CATHOLIC', 'CAT', 'N'), (2, 'PROTESTANT', 'PRO', 'N'), (3, 'NATIVE AMERICAN', 'NAT', 'N'), (4, 'NONE', 'NON', 'N');
insert into bmw.ssn_status (ien, description, code, inactive) values
    (1, 'VERIFIED', 'V', 'N'), (2, 'INVALID', 'I', 'N'), (3, 'PENDING', 'P', 'N');
insert into bmw.prf_type (ien, name, inactive) values (1, 'BEHAVIORAL', 'N'), (2, 'CLINICAL', 'N'), (3, 'OTHER', 'N');
insert into bmw.gender_identity (ien, gender_identity, code, inactive) values
    (1, 'MALE', 'M', 'N'), (2, 'FEMALE', 'F', 'N'), (3, 'TRANSGENDER MALE', 'TM', 'N'), (4, 'TRANSGENDER FEMALE', 'TF', 'N'),
    (5, 'NON-BINARY', 'NB', 'N'), (6, 'OTHER', 'OTH', 'N'), (7, 'UNKNOWN', 'UNK', 'N'), (8, 'ASKED BUT UNKNOWN', 'ASKU', 'N');
insert into bmw.sexual_orientation (ien, sexual_orientation, code, inactive) values
    (1, 'STRAIGHT', 'S', 'N'), (2, 'GAY OR LESBIAN', 'G', 'N'), (3, 'BISEXUAL', 'B', 'N'), (4, 'OTHER', 'OTH', 'N'),
    (5, 'UNKNOWN', 'UNK', 'N'), (6, 'ASKED BUT UNKNOWN', 'ASKU', 'N');
insert into bmw.pronouns (ien, name, code, inactive) values
    (1, 'HE/HIM/HIS', 'HE', 'N'), (2, 'SHE/HER/HERS', 'SHE', 'N'), (3, 'THEY/THEM/THEIRS', 'THEY', 'N'), (4, 'OTHER', 'OTH', 'N');
insert into bmw.patient_residence (ien, name, code, inactive_flag, na_to_pharmacy_benefits) values
    (1, 'HOME', 'H', null, null), (2, 'NURSING HOME', 'N', null, 'Y'), (3, 'OLD RESIDENCE', 'O', 'I', null);
insert into bmw.patient_record_disposition (ien, description_short, description_long) values
    (1, 'REG IN ERROR', 'REGISTERED IN ERROR'), (2, 'ARCHIVED', 'SENT TO ARCHIVES'), (3, 'INACTIVE', 'INACTIVE RECORD'),
    (4, 'NEW CHART', 'NEW CHART'), (5, 'REACTIVATED', 'REACTIVATED'), (6, 'NO ACTIVE CHART', 'NO ACTIVE CHART');
insert into bmw.tribe (ien, name, code, old_tribe_name_unused) values
    (1, 'NON-INDIAN BENEFICIARY', '000', null), (2, 'CHEROKEE NATION', '011', null), (3, 'NAVAJO NATION', '022', null),
    (4, 'EASTERN BAND OF CHEROKEE', '033', null), (5, 'OLD TRIBE NAME', '999', 'Y');
insert into bmw.keywords_9999999_03c9999999_31201 (rowid, tribe, keywords) values
    ('2||1', 2, 'TSALAGI'), ('4||1', 4, 'EBCI');
insert into bmw.community (ien, name, stcocomm_code, state, inactive_date) values
    (1, 'BIG COVE', '3702101', null, null), (2, 'BIRDTOWN', '3702102', null, null), (3, 'WOLFETOWN', '3702103', null, null),
    (4, 'OLD TOWN', '3702199', null, date '2001-01-01');
insert into bmw.languages (ien, language_01, census_code, iso_6391_code, iso_6392_code) values
    (144, 'ENGLISH', 'ENG', 'EN', 'ENG'), (145, 'SPANISH', 'SPA', 'ES', 'SPA'), (146, 'CHEROKEE', 'CHR', null, 'CHR'),
    (147, 'NAVAJO', 'NAV', 'NV', 'NAV'), (654, 'DECLINED TO ANSWER', null, null, null);
insert into bmw.eligibility_modifiers (ien, modifier_description, type) values
    (1, 'BIRTH CERTIFICATE', 'L'), (2, 'TRIBAL ENROLLMENT CARD', 'L'), (3, 'MARRIAGE CERTIFICATE', 'L'),
    (4, 'LIVING WILL', 'A'), (5, 'DURABLE POWER OF ATTORNEY', 'A'), (6, 'COURT ORDER', 'N');
insert into bmw.prf_national_flag (ien, name, status, type, review_frequency_days, notification_days, description) values
    (1, 'BEHAVIORAL', '1', 1, 730, 30, 'PATIENT BEHAVIOR PLACES STAFF AT RISK');
insert into bmw.prf_local_flag (ien, name, status, type, review_frequency_days, notification_days, description) values
    (1, 'HIGH RISK FOR SUICIDE', '1', 2, 90, 7, 'CLINICAL REVIEW REQUIRED');
insert into bmw.prf_parameters (ien, prf_hl7_update_status, prf_software_activation_date) values (1, '1', date '2020-01-01');

-- The registration parameters of the seeded institution 500 (the built-in defaults, homeless and migrant worker shown).
insert into bmw.registration_parameters (ien, site_name, ask_for_tribal_blood_quantum, ask_tribal_enrollment_number,
        ask_for_other_names, ask_for_medicaid_data, ask_for_private_insurance_data, disp_migrant_worker, disp_homeless,
        disp__hshldhshld_inc, ask_directions_to_pat_s_home, ask_for_next_of_kin, ask_for_other_tribes,
        ask_for_additional_reg__info_, show_ethnicity_on_page_2, insurer_sequencing_reqd, add_extra_identifiers_to_scan,
        deceased_patients_in_lookups, limited_dob_editing, prnt_how_many_addit_info_lines, print_hx_address_info,
        hx_addrs_face_sheet_dis_limit, prnt__hshldhshld_inc, print_valid_stmt_on_facesheet, medicaid_9_mos__on_face_sheet,
        ssn_letter_address_position)
    values (500, 500, 'Y', 'Y', 'N', 'Y', 'Y', 'Y', 'Y', 'Y', 'N', 'Y', 'Y', 'Y', '1', '0', 'N', 'N', 'Y', 'L5', '1', '1', 'N', 'N', 'N',
            '10:66');

-- A second site with no registration parameters yet (SetDefaultRegistrationParameters gives it the defaults).
insert into bmw.location (ien, name, name_name, short_name, code) values (501, 501, 'BRINOTEC EAST CLINIC', 'EAST', '501');
