-- Stand-in data for the PatientInsurance module (Caché can't be had; PostgreSQL 15 stands in): three patients
-- and the coverages and records the insurance screens show.
--   301 INSURED,ALICE: Medicare (parts A and B), a private insurance she holds herself, AOB/ROI dates, an MSP
--       survey, an employer guarantor, third-party liability, workers' compensation, a benefit coordinator case
--       with an application, a prior authorization, and a medical sequence.
--   302 UNINSURED,BOB: no coverage yet.
--   303 RAILWAY,CAROL: active railroad retirement coverage.
-- Also the railroad retirement (insurer 1, where the insurer navigation looks for it) and Medicaid insurers, an
-- employer group insurance plan and a coverage type. IENs stay below 1000.

insert into bmw.va_patient (ien, name, date_of_birth, social_security_number, sex, street_address_line_1, city, state, zip4) values
    (301, 'INSURED,ALICE', date '1950-03-04', '666000301', 'F', '12 ELM ST', 'PHOENIX', 4, '85003'),
    (302, 'UNINSURED,BOB', date '1980-06-07', '666000302', 'M', '34 OAK ST', 'TUCSON', 4, '85702'),
    (303, 'RAILWAY,CAROL', date '1948-09-10', '666000303', 'F', '56 PINE ST', 'MESA', 4, '85201');
-- Registered as the registration screen leaves a patient (established and updated by user 1, eligibility
-- status D, a health record at division 500), so their record opens and its checks run.
insert into bmw.patient (ien, name, datetime_of_last_update, date_of_last_update, date_of_last_reg__update, outpt_medrr_release_date,
                         date_established, userlast_update, establishing_user, eligibility_status, classificationbeneficiary) values
    (301, 301, current_date, current_date, current_date, date '2024-01-02', date '2024-01-02', 1, 1, 'D', 1),
    (302, 302, current_date, current_date, current_date, date '2024-01-02', date '2024-01-02', 1, 1, 'D', 1),
    (303, 303, current_date, current_date, current_date, date '2024-01-02', date '2024-01-02', 1, 1, 'D', 1);
insert into bmw.health_record_no__9000001c9000001_41 (rowid, ien, patient, health_record_fac, health_record_no_) values
    ('301||1', '1', 301, 500, '000301'), ('302||1', '1', 302, 500, '000302'), ('303||1', '1', 303, 500, '000303');

-- The railroad retirement board and a state Medicaid program, and the plans.
insert into bmw.insurer (ien, name, long_name, insurer_type, street, city, state, zip, status, screen_display, type_of_insurer) values
    (1, 'RAILROAD RETIREMENT', 'RAILROAD RETIREMENT BOARD', 3, '844 N RUSH ST', 'CHICAGO', null, '60611', 'A', 'Y', 'R'),
    (302, 'AZ MEDICAID', 'ARIZONA HEALTH CARE COST CONTAINMENT SYSTEM', 4, '801 E JEFFERSON ST', 'PHOENIX', 4, '85034', 'A', 'Y', 'D');
insert into bmw.employer_group_insurance (ien, group_name, group_number) values (301, 'ACME GROUP PLAN', 'G-12345');
insert into bmw.visit_type_9999999_77c9999999_7711 (rowid, ien, employer_group_insurance, visit_type, group_number_visit_specific) values
    ('301||2', '2', 301, 2, 'G-12345-OP');
insert into bmw.coverage_type (ien, name, insurer, supplemental_to_medicare_yn, plan_type) values
    (301, 'GOLD PLAN', 3, '0', 'P');

-- Alice's Medicare and private insurance.
insert into bmw.medicare_eligible (ien, patient_name, insurer_pointer, medicare_number, suffix, qmbslmb, medicare_card_copy_on_file,
                                   date_medicare_cc_was_obtained, medicare_name, medicare_date_of_birth, date_of_last_update) values
    (301, 301, 2, '1EG4TE5MK73', 1, 'N', 'Y', date '2015-03-01', 'INSURED,ALICE', date '1950-03-04', date '2024-01-02');
insert into bmw.eligibility_9000003c9000003_11 (rowid, medicare_eligible, elig__date, elig__end_date, coverage_type, gender) values
    ('301||1', 301, date '2015-03-01', null, 'A', 'F'),
    ('301||2', 301, date '2015-03-01', null, 'B', 'F');
insert into bmw.imp_msg_form_mcr_sig_obtained_9000003c9000003_01201 (rowid, medicare_eligible, imp_msg_form_mcr_sig_obtained) values
    ('301||1', 301, date '2024-01-02');
insert into bmw.policy_holder (ien, name_of_policy_holder, patient_pointer, insurance_company, policy_number, coverage_type,
                               policy_holders_sex, holders_address__street, holders_address__city, holders_address__state,
                               holders_address__zip, holders_telephone_number, holders_employment_status, employer,
                               effective_date, date_of_birth, card_name) values
    (301, 'INSURED,ALICE', 301, 3, 'BS123456', 301, 'F', '12 ELM ST', 'PHOENIX', 4, '85003', '602-555-0301', '5', 1,
     date '2020-01-01', date '1950-03-04', 'ALICE INSURED');
insert into bmw.private_insurance_eligible (ien, patient_name) values (301, 301);
insert into bmw.insurer_9000006c9000006_11 (rowid, private_insurance_eligible, insurer, coverage, relationship, elig__date,
                                            name_of_insured, policy_holder, policy_number, pi_card_copy_on_file, member_number) values
    ('301||1', 301, 3, 301, 1, date '2020-01-01', 'INSURED,ALICE', 301, 'BS123456', 'Y', 'M-01');

-- Alice's benefits, survey and guarantor.
insert into bmw.assign_benefits_obtained_date_9000001c9000001_71 (rowid, patient, assign_benefits_obtained_date) values
    ('301||1', 301, current_date - 30);
insert into bmw.release_of_information_9000001c9000001_03601 (rowid, patient, release_of_information) values
    ('301||1', 301, current_date - 30);
insert into bmw.msp_patient (ien, patient, date_survey_given, msp_patient, medicare_secondary_reason, who_completed_the_form) values
    (301, 301, current_date - 30, 'N', 'N', 1);
insert into bmw.guarantor (ien, patient_name) values (301, 301);
insert into bmw.guarantor_9000043c9000043_0101 (rowid, guarantor, reference_number, relationship_to_guarantor,
                                                guarantor0_checking_employer_file, date_of_birth, gender) values
    ('301||1', 301, 'REF-1', 4, 1, date '1950-03-04', 'F');
insert into bmw.effective_date_9000043_0101c9000043_0111 (rowid, guarantor_9000043c9000043_0101, effective_date) values
    ('301||1||1', '301||1', date '2023-01-01');

-- Alice's injuries.
insert into bmw.third_party_liability (ien, patient_name) values (301, 301);
insert into bmw.date_of_injury_9000041c9000041_0101 (rowid, third_party_liability, date_of_injury, insurer, policy_number,
                                                     effective_date, responsible_party_name, cause_of_injury) values
    ('301||1', 301, date '2023-05-06', 3, 'TPL-77', date '2023-05-06', 'DRIVER,OTHER', 'CAR ACCIDENT');
insert into bmw.workmans_compensation (ien, name) values (301, 301);
insert into bmw.date_of_wc_injury_9000042c9000042_11 (rowid, workmans_compensation, date_of_wc_injury, entity, effective_date,
                                                      patients_employer, claim_filed, claim_number, claim_status) values
    ('301||1', 301, date '2022-02-03', 3, date '2022-02-03', 1, 'Y', 'WC-55', 'O');

-- Alice's benefit coordinator case, application and prior authorization.
insert into bmw.benefit_coordinator_cases (ien, patient_name) values (301, 301);
insert into bmw.assigned_to_benefit_coord_9000044c9000044_11 (rowid, benefit_coordinator_cases, date_assigned, assigned_to,
                                                              user_initial, assigned_by, case_number, case_type, status, case_worker) values
    ('301||1', 301, date '2024-01-02', 1, 'BC', 1, 'CASE-1', 'M', 'O', 'CLERK,BRINOTEC');
insert into bmw.patient_applications (ien, patient_name) values (301, 301);
insert into bmw.date_application_obtained_9000045c9000045_11 (rowid, patient_applications, date_application_obtained,
                                                              application_type, person_receiving_application,
                                                              overall_status_of_application, benefit_coordinator_case) values
    ('301||1', 301, date '2024-01-02', 1, 1, 'P', 1);
insert into bmw.date_application_submitted_9000045_11c9000045_1101 (rowid, date_application_obtained_9000045c9000045_11,
                                                                    date_application_submitted, application_submitted_via,
                                                                    reason_for_submission, submitted_by) values
    ('301||1||1', '301||1', date '2024-01-03', 'M', 'FIRST SUBMISSION', 1);
insert into bmw.status_date_9000045_1101c9000045_110101 (rowid, date_application_submitted_9000045_11c9000045_1101, status_date, status) values
    ('301||1||1||1', '301||1||1', date '2024-01-03', 'P');
insert into bmw.prior_authorizations (ien, patient_name) values (301, 301);
insert into bmw.encounter_date_9000046c9000046_11 (rowid, prior_authorizations, encounter_date, authorization_type, insurance_company,
                                                   preauth_date, preauth_number, authorized_days, authorization_status) values
    ('301||1', 301, date '2024-02-01', 'IP', 3, date '2024-01-25', 'PA-1', '3', 'P');
insert into bmw.authorization_contacts_9000046_11c9000046_1101 (rowid, encounter_date_9000046c9000046_11, contact_date, contact_person,
                                                                contact_phone) values
    ('301||1||1', '301||1', date '2024-01-25', 'REVIEWER,ANN', '800-555-0101');
insert into bmw.additional_days_authorized_9000046_11c9000046_1201 (rowid, encounter_date_9000046c9000046_11, date_auth_obtained,
                                                                    reference_number, contact_person, number_of_days_authorized) values
    ('301||1||1', '301||1', date '2024-02-03', 'ADD-1', 'REVIEWER,ANN', 2);

-- Alice's medical sequence: Medicare first, then her private insurance.
insert into bmw.category_prioritizing (ien, patient, insurer, category, effective_date_of_priority, elig_begin_date, user_14, priority,
                                       coverage_type, policy_number, record_ptr, datetime_of_entry) values
    (301, 301, '2', 'M', date '2024-01-01', date '2015-03-01', 1, 1, 'A', '1EG4TE5MK73', '301||1', timestamp '2024-01-01 09:00:00'),
    (302, 301, '3', 'M', date '2024-01-01', date '2020-01-01', 1, 2, 'GOLD PLAN', 'BS123456', '301||1', timestamp '2024-01-01 09:00:00');

-- Carol's railroad retirement.
insert into bmw.railroad_eligible (ien, patient_name, insurer_pointer, railroad_number, prefix, qmbslmb, rr_card_copy_on_file,
                                   railroad_name, railroad_date_of_birth, date_of_last_update) values
    (303, 303, 1, '700123456', 2, 'N', 'N', 'RAILWAY,CAROL', date '1948-09-10', date '2024-01-02');
insert into bmw.eligibility_9000005c9000005_11 (rowid, railroad_eligible, elig__date, elig__end_date, coverage_type, gender) values
    ('303||1', 303, date '2013-09-01', null, 'A', 'F');
