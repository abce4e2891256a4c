-- Stand-in data for the code tables and reference files of the PatientInsurance module (Caché can't be had;
-- PostgreSQL 15 stands in): the values its reference-data lists offer and its code names ("P" pending and "R"
-- resubmitted applications, "D" denied, "C" closed cases, "OP" outpatient authorizations, "M" medical sequences,
-- employment status "9"), and the insurer types its insurer file and guarantors use (IEN 12, "G"). IENs stay
-- below 1000, where the files' sequences start.

insert into bmw.msp_patient_soc_medicare_secondary_reason (code, meaning, inactive) values
    ('A', 'WORKING AGED', 'N'), ('B', 'END STAGE RENAL DISEASE', 'N'), ('D', 'AUTOMOBILE NO-FAULT', 'N'),
    ('E', 'WORKERS COMPENSATION', 'N'), ('F', 'PUBLIC HEALTH SERVICE', 'N'), ('G', 'DISABLED', 'N'),
    ('H', 'BLACK LUNG', 'N'), ('L', 'LIABILITY', 'N'), ('N', 'NOT MSP', 'N');
insert into bmw.msp_patient_soc_entitled_to_medicare_based_on (code, meaning, inactive) values
    ('1', 'AGE', 'N'), ('2', 'DISABILITY', 'N'), ('3', 'END STAGE RENAL DISEASE', 'N');
insert into bmw.medicare_eligible_soc_qmbslmb (code, meaning, inactive) values
    ('Q', 'QUALIFIED MEDICARE BENEFICIARY', 'N'), ('S', 'SPECIFIED LOW INCOME MEDICARE BENEFICIARY', 'N'),
    ('N', 'NEITHER', 'N');
insert into bmw.railroad_eligible_soc_qmbslmb (code, meaning, inactive) values
    ('Q', 'QUALIFIED MEDICARE BENEFICIARY', 'N'), ('S', 'SPECIFIED LOW INCOME MEDICARE BENEFICIARY', 'N'),
    ('N', 'NEITHER', 'N');
insert into bmw.policy_holder_soc_holders_employment_status (code, meaning, inactive) values
    ('1', 'EMPLOYED FULL TIME', 'N'), ('2', 'EMPLOYED PART TIME', 'N'), ('3', 'NOT EMPLOYED', 'N'),
    ('4', 'SELF EMPLOYED', 'N'), ('5', 'RETIRED', 'N'), ('6', 'ACTIVE MILITARY DUTY', 'N'), ('9', 'UNKNOWN', 'N');
insert into bmw.coverage_type_soc_plan_type (code, meaning, inactive) values
    ('H', 'HMO', 'N'), ('P', 'PPO', 'N'), ('I', 'INDEMNITY', 'N');
insert into bmw.f3p_visit_type_soc_ub92_bill_type (code, meaning, inactive) values
    ('111', 'HOSPITAL INPATIENT', 'N'), ('131', 'HOSPITAL OUTPATIENT', 'N');
insert into bmw.date_of_wc_injury_9000042c9000042_11_soc_claim_status (code, meaning, inactive) values
    ('O', 'OPEN', 'N'), ('P', 'PENDING', 'N'), ('C', 'CLOSED', 'N'), ('D', 'DENIED', 'N');
insert into bmw.assigned_to_benefit_coord_9000044c9000044_11_soc_case_type (code, meaning, inactive) values
    ('M', 'MEDICAID', 'N'), ('S', 'SOCIAL SECURITY DISABILITY', 'N'), ('V', 'VETERANS BENEFITS', 'N');
insert into bmw.assigned_to_benefit_coord_9000044c9000044_11_soc_status (code, meaning, inactive) values
    ('O', 'OPEN', 'N'), ('P', 'PENDING', 'N'), ('C', 'CLOSED', 'N');
insert into bmw.date_application_obtained_9000045c9000045_11_soc_overall_status_of_application (code, meaning, inactive) values
    ('P', 'PENDING', 'N'), ('A', 'APPROVED', 'N'), ('D', 'DENIED', 'N'), ('R', 'RESUBMITTED', 'N');
insert into bmw.date_application_submitted_9000045_11c9000045_1101_soc_application_submitted_via (code, meaning, inactive) values
    ('M', 'MAIL', 'N'), ('F', 'FAX', 'N'), ('E', 'ELECTRONIC', 'N'), ('H', 'HAND DELIVERED', 'N');
insert into bmw.status_date_9000045_1101c9000045_110101_soc_status (code, meaning, inactive) values
    ('A', 'APPROVED', 'N'), ('D', 'DENIED', 'N'), ('P', 'PENDING', 'N'), ('R', 'RESUBMITTED', 'N');
insert into bmw.encounter_date_9000046c9000046_11_soc_authorization_type (code, meaning, inactive) values
    ('IP', 'INPATIENT', 'N'), ('OP', 'OUTPATIENT', 'N');
insert into bmw.encounter_date_9000046c9000046_11_soc_authorization_status (code, meaning, inactive) values
    ('P', 'PENDING', 'N'), ('A', 'APPROVED', 'N'), ('D', 'DENIED', 'N');
insert into bmw.category_prioritizing_soc_category (code, meaning, inactive) values
    ('M', 'MEDICAL', 'N'), ('D', 'DENTAL', 'N'), ('P', 'PHARMACY', 'N');

insert into bmw.medicare_suffix (ien, code, inactive) values
    (1, 'A', 'N'), (2, 'B', 'N'), (3, 'C1', 'N'), (4, 'D', 'N'), (5, 'HA', 'N');
insert into bmw.railroad_prefix (ien, code, inactive) values
    (1, 'A', 'N'), (2, 'MA', 'N'), (3, 'WA', 'N'), (4, 'CA', 'N');
insert into bmw.service_category (ien, name, abbreviation, inactive) values
    (1, 'PHYSICAL THERAPY', 'PT', 'N'), (2, 'OCCUPATIONAL THERAPY', 'OT', 'N'), (3, 'HOME HEALTH', 'HH', 'N');
insert into bmw.eligibility_service_type (ien, name, code, inactive) values
    (1, 'HEALTH BENEFIT PLAN COVERAGE', '30', 'N'), (2, 'HOSPITAL INPATIENT', '48', 'N'), (3, 'HOSPITAL OUTPATIENT', '50', 'N');
insert into bmw.patient_application_types (ien, application_type, inactive) values
    (1, 'MEDICAID', 'N'), (2, 'SOCIAL SECURITY DISABILITY', 'N');
insert into bmw.f3p_visit_type (ien, name, number, ub92_bill_type) values
    (1, 'INPATIENT', '1', '111'), (2, 'OUTPATIENT', '2', '131');

-- The insurer types of the insurer file beside the common ones, and the guarantor type new guarantors get.
insert into bmw.insurer_type (ien, name, code, patient_insurer_type, inactive) values
    (3, 'MEDICARE', 'R', 'Private', 'N'), (4, 'MEDICAID', 'D', 'Private', 'N'), (5, 'WORKMANS COMP', 'W', 'Private', 'N'),
    (6, 'THIRD PARTY LIABILITY', 'T', 'Private', 'N'), (12, 'GUARANTOR', 'G', 'Private', 'N')
    on conflict do nothing;
insert into bmw.insurer_soc_type_of_insurer (code, meaning, inactive) values
    ('G', 'GUARANTOR', 'N'), ('T', 'THIRD PARTY LIABILITY', 'N')
    on conflict do nothing;
