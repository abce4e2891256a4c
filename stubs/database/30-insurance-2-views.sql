-- Stand-in for the Caché views of the PatientInsurance module (Caché can't be had; PostgreSQL 15 stands in): the
-- AG_* views its read models map (Brinotec.Modules.PatientInsurance.Mappings overrides), over the files of 30-insurance-1-schema.sql. IDs and pointers
-- keep the Caché layout: a sub-record's id is "parent||child".

-- AG_ALTERNATE_RESOURCE_VIEW: every coverage of a patient (AlternateResource, PatientBenefits.AlternateResources),
-- keyed "<record id>:<insurer>:<file>" (the record id comes first, the client opens the record by it); TYPE tells
-- the file it comes from. The file marks are the ones the insurance reports (Brinotec.Modules.PatientProfile.Reports) look for in the key: "MC" Medicare,
-- "MD" Medicaid, "R" railroad, "P" private. SUBSCRIBER is the name on the card, INSURER_NAME the insurer's.
create view bmw_bsf_vw.ag_alternate_resource_view as
    select m.ien || ':' || coalesce(m.insurer_pointer::text, '') || ':MCR' as rowid, m.patient_name as patient,
           m.insurer_pointer as insurer, 'MEDICARE'::varchar(255) as type, m.medicare_number as policy_number,
           m.medicare_name as subscriber, n.name as insurer_name
    from bmw.medicare_eligible m
    left join bmw.insurer n on n.ien = m.insurer_pointer
    union all
    select r.ien || ':' || coalesce(r.insurer_pointer::text, '') || ':RR', r.patient_name, r.insurer_pointer, 'RAIL ROAD',
           r.railroad_number, r.railroad_name, n.name
    from bmw.railroad_eligible r
    left join bmw.insurer n on n.ien = r.insurer_pointer
    union all
    select d.ien || ':' || coalesce(d.insurer_pointer::text, '') || ':MD', d.patient_name, d.insurer_pointer, 'MEDICAID',
           d.medicaid_number, d.medicaid_name, n.name
    from bmw.medicaid_eligible d
    left join bmw.insurer n on n.ien = d.insurer_pointer
    union all
    select i.rowid || ':' || coalesce(i.insurer::text, '') || ':PVT', i.private_insurance_eligible, i.insurer, 'PRIVATE',
           coalesce(i.policy_number, h.policy_number), i.name_of_insured, n.name
    from bmw.insurer_9000006c9000006_11 i
    left join bmw.policy_holder h on h.ien = i.policy_holder
    left join bmw.insurer n on n.ien = i.insurer
    union all
    select w.rowid || ':' || coalesce(w.entity::text, '') || ':WC', w.workmans_compensation, w.entity, 'WORKMANS COMPENSATION',
           w.claim_number, null, n.name
    from bmw.date_of_wc_injury_9000042c9000042_11 w
    left join bmw.insurer n on n.ien = w.entity
    union all
    select t.rowid || ':' || coalesce(t.insurer::text, '') || ':TPL', t.third_party_liability, t.insurer, 'THIRD PARTY LIABILITY',
           t.policy_number, t.responsible_party_name, n.name
    from bmw.date_of_injury_9000041c9000041_0101 t
    left join bmw.insurer n on n.ien = t.insurer
    union all
    select g.rowid || ':' || coalesce(g.guarantor0_checking_in_insurer_file::text, '') || ':GUR', g.guarantor,
           g.guarantor0_checking_in_insurer_file, 'GUARANTOR', g.reference_number, null, n.name
    from bmw.guarantor_9000043c9000043_0101 g
    left join bmw.insurer n on n.ien = g.guarantor0_checking_in_insurer_file;

-- AG_RESOURCE_ELIGIBILITY_VIEW: the eligibility periods of those coverages, PARENT_ID naming the coverage, COVERAGE
-- its part or plan. (A private, injury or guarantor record is its own period.)
create view bmw_bsf_vw.ag_resource_eligibility_view as
    select 'MCR:' || e.rowid as rowid, e.medicare_eligible || ':' || coalesce(m.insurer_pointer::text, '') || ':MCR' as parent_id,
           e.elig__date as start_date, e.elig__end_date as end_date, e.coverage_type as coverage
    from bmw.eligibility_9000003c9000003_11 e
    join bmw.medicare_eligible m on m.ien = e.medicare_eligible
    union all
    select 'RR:' || e.rowid, e.railroad_eligible || ':' || coalesce(r.insurer_pointer::text, '') || ':RR', e.elig__date, e.elig__end_date,
           e.coverage_type
    from bmw.eligibility_9000005c9000005_11 e
    join bmw.railroad_eligible r on r.ien = e.railroad_eligible
    union all
    select 'MCD:' || e.rowid, e.medicaid_eligible || ':' || coalesce(d.insurer_pointer::text, '') || ':MD', e.elig__date, e.elig__end_date,
           e.coverage_type
    from bmw.eligibility_dates_9000004c9000004_11 e
    join bmw.medicaid_eligible d on d.ien = e.medicaid_eligible
    union all
    select 'PVT:' || i.rowid, i.rowid || ':' || coalesce(i.insurer::text, '') || ':PVT', i.elig__date, i.elig__end_date, c.name
    from bmw.insurer_9000006c9000006_11 i
    left join bmw.coverage_type c on c.ien = i.coverage
    union all
    select 'WC:' || w.rowid, w.rowid || ':' || coalesce(w.entity::text, '') || ':WC', w.effective_date, w.expiration_date, null
    from bmw.date_of_wc_injury_9000042c9000042_11 w
    union all
    select 'TPL:' || t.rowid, t.rowid || ':' || coalesce(t.insurer::text, '') || ':TPL', t.effective_date, t.ending_date, null
    from bmw.date_of_injury_9000041c9000041_0101 t
    union all
    select 'GUR:' || e.rowid, g.rowid || ':' || coalesce(g.guarantor0_checking_in_insurer_file::text, '') || ':GUR', e.effective_date,
           e.ending_date, null
    from bmw.effective_date_9000043_0101c9000043_0111 e
    join bmw.guarantor_9000043c9000043_0101 g on g.rowid = e.guarantor_9000043c9000043_0101;

-- The same two views under schema BMW, where the young patients report (Brinotec.Modules.PatientProfile.Reports YNGReport) reads them.
create view bmw.ag_alternate_resource_view as select * from bmw_bsf_vw.ag_alternate_resource_view;
create view bmw.ag_resource_eligibility_view as select * from bmw_bsf_vw.ag_resource_eligibility_view;

-- AG_ALTERNATE_RESOURCE_DETAIL_VIEW (ResourceSequenceItem): the coverages a patient can put in a sequence, one row
-- an eligibility period (RECORD_PTR names it), and the entries of each sequence group, which carry the group's id
-- in PRIORITY_KEY and no patient. A guarantor patient's name is marked "[G]".
create view bmw_bsf_vw.ag_alternate_resource_detail_view as
    select 'MCR:' || e.rowid as rowid, m.patient_name as patient, m.insurer_pointer::varchar(255) as insurer,
           n.name as insurer_name, e.plan_name as plan, m.medicare_number as policy_number,
           null::varchar(255) as policy_holder, e.rowid as record_ptr, e.coverage_type as coverage,
           e.coverage_type as coverage_type, e.elig__date as start_date, e.elig__end_date as end_date,
           null::varchar(255) as priority_key
    from bmw.eligibility_9000003c9000003_11 e
    join bmw.medicare_eligible m on m.ien = e.medicare_eligible
    left join bmw.insurer n on n.ien = m.insurer_pointer
    union all
    select 'RR:' || e.rowid, r.patient_name, r.insurer_pointer::varchar(255), n.name, e.plan_name, r.railroad_number, null,
           e.rowid, e.coverage_type, e.coverage_type, e.elig__date, e.elig__end_date, null
    from bmw.eligibility_9000005c9000005_11 e
    join bmw.railroad_eligible r on r.ien = e.railroad_eligible
    left join bmw.insurer n on n.ien = r.insurer_pointer
    union all
    select 'MCD:' || e.rowid, d.patient_name, d.insurer_pointer::varchar(255), n.name, d.plan_name, d.medicaid_number, null,
           e.rowid, e.coverage_type, e.coverage_type, e.elig__date, e.elig__end_date, null
    from bmw.eligibility_dates_9000004c9000004_11 e
    join bmw.medicaid_eligible d on d.ien = e.medicaid_eligible
    left join bmw.insurer n on n.ien = d.insurer_pointer
    union all
    select 'PVT:' || i.rowid, i.private_insurance_eligible, i.insurer::varchar(255), n.name, null, coalesce(i.policy_number, h.policy_number),
           h.name_of_policy_holder, i.rowid, c.name, c.name, i.elig__date, i.elig__end_date, null
    from bmw.insurer_9000006c9000006_11 i
    left join bmw.insurer n on n.ien = i.insurer
    left join bmw.policy_holder h on h.ien = i.policy_holder
    left join bmw.coverage_type c on c.ien = i.coverage
    union all
    select 'WC:' || w.rowid, w.workmans_compensation, w.entity::varchar(255), n.name, null, w.claim_number, null, w.rowid,
           null, null, w.effective_date, w.expiration_date, null
    from bmw.date_of_wc_injury_9000042c9000042_11 w
    left join bmw.insurer n on n.ien = w.entity
    union all
    select 'TPL:' || t.rowid, t.third_party_liability, t.insurer::varchar(255), n.name, null, t.policy_number, null, t.rowid,
           null, null, t.effective_date, t.ending_date, null
    from bmw.date_of_injury_9000041c9000041_0101 t
    left join bmw.insurer n on n.ien = t.insurer
    union all
    select 'GUR:' || e.rowid, g.guarantor,
           coalesce(g.guarantor0_checking_in_insurer_file, g.guarantor0_checking_patient_file)::varchar(255),
           coalesce(n.name, v.name || ' [G]'), null, g.reference_number, null, g.rowid, null, null, e.effective_date,
           e.ending_date, null
    from bmw.effective_date_9000043_0101c9000043_0111 e
    join bmw.guarantor_9000043c9000043_0101 g on g.rowid = e.guarantor_9000043c9000043_0101
    left join bmw.insurer n on n.ien = g.guarantor0_checking_in_insurer_file
    left join bmw.va_patient v on v.ien = g.guarantor0_checking_patient_file
    where g.guarantor0_checking_employer_file is null
    union all
    select 'SEQ:' || s.ien, null, s.insurer, coalesce(n.name, v.name || ' [G]'), s.plan_pointer, s.policy_number,
           s.policy_holder, s.record_ptr, s.coverage_type, s.coverage_type, s.elig_begin_date, s.elig_end_date,
           s.patient || '||' || s.category
    from bmw.category_prioritizing s
    left join bmw.insurer n on s.insurer ~ '^[0-9]+$' and n.ien = s.insurer::bigint
    left join bmw.va_patient v on v.ien = substring(s.insurer from 'AUPNPAT\(([0-9]+),')::bigint
    where s.effective_date_of_priority = (select max(o.effective_date_of_priority) from bmw.category_prioritizing o
                                          where o.patient = s.patient and o.category = s.category);

-- AG_SEQUENCE_VIEW (CategoryPrioritizingSequenceItem): every entry of every category sequence, in order.
create view bmw_bsf_vw.ag_sequence_view as
    select s.ien, s.patient, s.insurer, coalesce(n.name, v.name || ' [G]') as insurer_name, s.category,
           s.effective_date_of_priority, s.elig_begin_date, s.elig_end_date, s.policy_number, s.plan_pointer as plan,
           s.user_14 as entered_by, s.priority
    from bmw.category_prioritizing s
    left join bmw.insurer n on s.insurer ~ '^[0-9]+$' and n.ien = s.insurer::bigint
    left join bmw.va_patient v on v.ien = substring(s.insurer from 'AUPNPAT\(([0-9]+),')::bigint;

-- AG_SEQUENCE_EFFECTIVE_DATE_GROUP_VIEW (CategoryPrioritizingSequence): one row a patient, category and effective
-- date, with the IEN of its first entry and the time it was entered.
create view bmw_bsf_vw.ag_sequence_effective_date_group_view as
    select min(s.ien) as ien, s.patient, s.effective_date_of_priority, s.category, max(s.datetime_of_entry) as date_of_entry
    from bmw.category_prioritizing s
    group by s.patient, s.effective_date_of_priority, s.category;

-- AG_SEQUENCE_GROUP_VIEW (ResourceSequenceGroup, mapped without a schema): a patient's current sequence of each
-- category, "patient||category"; its entries are the detail view's rows with that PRIORITY_KEY.
create view bmw.ag_sequence_group_view as
    select distinct s.patient || '||' || s.category as rowid, s.patient, s.category
    from bmw.category_prioritizing s;

-- AG_GUARANTOR_INSURER_VIEW (GuarantorInsurer): the employers, insurers and patients a guarantor can be, keyed
-- "n-E", "n-I" and "n-P".
create view bmw_bsf_vw.ag_guarantor_insurer_view as
    select e.ien || '-E' as rowid, e.employer as name, 'EMPLOYER'::varchar(255) as type, e.street_address as street,
           e.city, e.state, e.zip, null::varchar(255) as sex, null::date as date_of_birth
    from bmw.employer e
    union all
    select i.ien || '-I', i.name, 'INSURER', i.street, i.city, i.state, i.zip, null, null
    from bmw.insurer i
    union all
    select v.ien || '-P', v.name, 'PATIENT', v.street_address_line_1, v.city, v.state, v.zip4, v.sex, v.date_of_birth
    from bmw.va_patient v;

-- AG_PRIOR_AUTHORIZATIONS_VIEW (PriorAuthorization): the authorized encounters, "patient||n", with their counts as
-- numbers.
create view bmw_bsf_vw.ag_prior_authorizations_view as
    select e.rowid, a.patient_name as patient, e.encounter_date, e.actual_admissionvisit_date as admission_visit_date,
           e.authorization_type, e.insurance_company, e.preauth_date as authorization_date,
           e.preauth_number as authorization_number, nullif(e.authorized_days, '')::integer as authorized_days,
           nullif(e.authorized_visits, '')::integer as authorized_visits, e.service_category, e.authorization_status,
           e.encounter_notes
    from bmw.encounter_date_9000046c9000046_11 e
    join bmw.prior_authorizations a on a.ien = e.prior_authorizations;

-- AG_BENEFIT_COORDINATOR_CASES_VIEW (BenefitCoordinatorCase): the cases of the patients, "patient||n". This view and
-- the next are mapped in BMW_QUASALOR_VW; the setup check looks for every view class under BMW.BSF.VW.
create view bmw_quasalor_vw.ag_benefit_coordinator_cases_view as
    select a.rowid, a.rowid as case_id, c.patient_name as patient, a.date_assigned, a.assigned_to, a.user_initial,
           a.assigned_by, a.case_number, a.case_type, a.status, a.case_worker, a.completed_by, a.date_completed,
           a.case_reason, null::varchar(255) as notes
    from bmw.assigned_to_benefit_coord_9000044c9000044_11 a
    join bmw.benefit_coordinator_cases c on c.ien = a.benefit_coordinator_cases;
create view bmw_bsf_vw.ag_benefit_coordinator_cases_view as select * from bmw_quasalor_vw.ag_benefit_coordinator_cases_view;

-- AG_PATIENT_APPLICATIONS_VIEW (CaseApplication, PatientApplication): the applications obtained, "patient||n", with
-- the case they were obtained for ("patient||case") and their newest submission.
create view bmw_quasalor_vw.ag_patient_applications_view as
    select o.rowid, p.patient_name as patient, p.patient_name || '||' || o.benefit_coordinator_case as case_id,
           o.date_application_obtained, o.application_type, o.person_receiving_application,
           o.overall_status_of_application, s.date_application_submitted, s.application_submitted_via, s.submitted_by,
           s.reason_for_submission
    from bmw.date_application_obtained_9000045c9000045_11 o
    join bmw.patient_applications p on p.ien = o.patient_applications
    left join lateral (select d.* from bmw.date_application_submitted_9000045_11c9000045_1101 d
                       where d.date_application_obtained_9000045c9000045_11 = o.rowid
                       order by d.date_application_submitted desc, d.ien desc limit 1) s on true;
create view bmw_bsf_vw.ag_patient_applications_view as select * from bmw_quasalor_vw.ag_patient_applications_view;
