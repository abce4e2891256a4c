-- Stand-in for the Caché views the PatientProfile read models map (Caché can't be had; PostgreSQL 15 stands in),
-- built over 20-patientprofile-1-schema.sql and the common files. Column names are those of the Brinotec.Modules.PatientProfile.Mappings overrides and
-- the automapping conventions; pointers stay IENs, flags are turned into the form each mapping's user type reads.

-- The race and ethnicity entries carry the names of their race, ethnicity and collection method, as the
-- RaceInformation/EthnicityInformation read models map them.
alter table bmw.race_information_2c2_02
    add column race_information_name varchar(255),
    add column method_of_collection_name varchar(255);
alter table bmw.ethnicity_information_2c2_06
    add column ethnicity_information_name varchar(255),
    add column method_of_collection_name varchar(255);

create function bmw_bsf_sp.ag_setraceethnicitynamesq() returns trigger
    language plpgsql as $$
begin
    if tg_table_name = 'race_information_2c2_02' then
        new.race_information_name := (select name from bmw.race where ien = new.race_information);
    else
        new.ethnicity_information_name := (select name from bmw.ethnicity where ien = new.ethnicity_information);
    end if;
    new.method_of_collection_name := (select name from bmw.race_and_ethnicity_collection_method where ien = new.method_of_collection);
    return new;
end $$;
create trigger setnames before insert or update on bmw.race_information_2c2_02
    for each row execute function bmw_bsf_sp.ag_setraceethnicitynamesq();
create trigger setnames before insert or update on bmw.ethnicity_information_2c2_06
    for each row execute function bmw_bsf_sp.ag_setraceethnicitynamesq();

-- AG_PATIENT_SEARCH_VIEW: the patient banner (PatientBanner), one row a patient.
create view bmw_bsf_vw.ag_patient_search_view as
    select v.ien as rowid,
           v.name,
           v.name as actual_name,
           p.preferred_name,
           v.date_of_birth,
           v.date_of_death::date as date_of_death,
           v.social_security_number,
           v.sex,
           v.sex as sex_id,
           p.eligibility_status,
           case when v.social_security_number ~ '^\d{9}' then substr(v.social_security_number, 1, 3) || '-'
                || substr(v.social_security_number, 4, 2) || '-' || substr(v.social_security_number, 6)
                else v.social_security_number end as printable_ssn,
           v.veteran_yn as is_veteran,
           s.description as ssn_verification_status,
           p.date_of_last_reg__update,
           u.name as last_updated_by,
           v.provider as primary_care_provider,
           v.phone_number_residence as residence_phone,
           v.condition,
           v.current_admission,
           v.ward_location
    from bmw.va_patient v
    left join bmw.patient p on p.ien = v.ien
    left join bmw.ssn_status s on s.ien = p.ssn_verification_status
    left join bmw.new_person u on u.ien = p.userlast_update;

-- AG_PATIENT_DEMOGRAPHICS_VIEW (PatientDemographics): personal details, address, emergency contact, languages of
-- the latest languages entry.
create view bmw_bsf_vw.ag_patient_demographics_view as
    select v.ien as rowid,
           v.name,
           v.social_security_number,
           p.reason_for_no_ssn,
           p.ssn_verification_status,
           v.date_of_birth,
           v.date_of_death,
           case when v.social_security_number ~ '^\d{9}' then substr(v.social_security_number, 1, 3) || '-'
                || substr(v.social_security_number, 4, 2) || '-' || substr(v.social_security_number, 6)
                else v.social_security_number end as printable_ssn,
           v.sex,
           v.marital_status,
           v.place_of_birth_city as birth_city,
           v.place_of_birth_state as birth_state,
           v.religious_preference,
           p.classificationbeneficiary as beneficiary,
           p.eligibility_status,
           p.employer_name as employer,
           p.employment_status,
           v.street_address_line_1 as address_street_line1,
           v.street_address_line_2 as address_street_line2,
           v.street_address_line_3 as address_street_line3,
           v.city as address_city,
           v.state as address_state_id,
           v.zip4 as address_zip_code,
           p.postal_code_nonus as address_non_us_zip_code,
           v.phone_number_residence as address_residence_phone,
           v.phone_number_work as address_work_phone,
           p.other_phone as address_other_phone,
           p.current_email_address as address_email_address,
           p.current_residence_ptr as address_currentcommunity_id,
           p.current_residence_date as address_community_joining_date,
           p.rx_patient_residence as address_rxpatientresidence_id,
           v.ename as emergency_contact_name,
           p.ec_relationship as emergency_contact_relationship_id,
           v.estreet_address_line_1 as emergency_contact_street_address_line1,
           v.ecity as emergency_contact_city,
           v.estate as emergency_contact_state_id,
           v.ezip_code as emergency_contact_zip_code,
           v.ephone_number as emergency_contact_phone_number,
           v.ework_phone_number as emergency_contact_work_phone,
           l.languages_entry_date as language_entry_date,
           l.primary_language,
           l.preferred_language,
           l.intrepreter_required as interpreter_required,
           l.english_proficiency,
           p.preferred_reminder_method,
           p.send_generic_information,
           case when exists (select from bmw_bsf_vw.ag_patient_notes n where n.patient = v.ien)
                then '1' else '0' end::char(1) as has_notes
    from bmw.va_patient v
    left join bmw.patient p on p.ien = v.ien
    left join lateral (select * from bmw.languages_entry_date_9000001c9000001_86 e where e.patient = v.ien
                       order by e.ien desc limit 1) l on true;

-- The same view under BMW, as the reports read it; the face sheet (PatientFaceSheet) keyed by the patient.
create view bmw.ag_patient_demographics_view as select * from bmw_bsf_vw.ag_patient_demographics_view;
create view bmw.patient_face_sheet as select ien as rowid from bmw.va_patient;

-- AG_PATIENT_OTHER_LANGUAGES_VIEW: the other languages of each patient's latest languages entry.
create view bmw_bsf_vw.ag_patient_other_languages_view as
    select e.patient as patient_id, o.other_language_spoken as other_language
    from bmw.languages_entry_date_9000001c9000001_86 e
    join bmw.other_language_spoken_9000001_86c9000001_8605 o on o.languages_entry_date_9000001c9000001_86 = e.rowid
    where e.ien = (select max(x.ien) from bmw.languages_entry_date_9000001c9000001_86 x where x.patient = e.patient);

-- AG_INTERNET_ACCESS_QUESTION_VIEW: each patient's latest answer to the internet access question.
create view bmw_bsf_vw.ag_internet_access_question_view as
    select q.rowid, q.patient, q.can_you_access_the_internet, q.internet_access_question_date
    from bmw.internet_access_question_date_9000001c9000001_81 q
    where q.ien = (select max(x.ien) from bmw.internet_access_question_date_9000001c9000001_81 x where x.patient = q.patient);

-- AG_PATIENT_PROFILE_VIEW (PatientsProfile): tribe, death, family, next of kin, restricted health information,
-- veteran and service, pronouns.
create view bmw_bsf_vw.ag_patient_profile_view as
    select v.ien as rowid,
           v.name,
           p.preferred_name,
           p.tribe_of_membership,
           p.tribe_quantum,
           p.indian_blood_quantum,
           p.tribal_enrollment_no_ as tribal_enrollment_no,
           v.date_of_death,
           p.death_certificate_no_ as death_certificate_no,
           p.state_of_death,
           p.underlying_cause_of_death,
           v.fathers_name as family_fathers_name,
           p.fathers_city_of_birth as family_fathers_birth_city,
           p.fathers_state_of_birth as family_fathersbirthstate_id,
           p.fathers_employer_name as family_fathersemployer_id,
           p.fathers_phone as family_fathers_phone,
           p.fathers_cell_phone as family_fathers_cell_phone,
           p.fathers_email_address as family_fathers_email_address,
           v.mothers_maiden_name as family_mothers_maiden_name,
           p.mothers_city_of_birth as family_mothers_birth_city,
           p.mothers_state_of_birth as family_mothersbirthstate_id,
           p.mothers_employer_name as family_mothersemployer_id,
           p.mothers_phone as family_mothers_phone,
           p.mothers_cell_phone as family_mothers_cell_phone,
           p.mothers_email_address as family_mothers_email_address,
           p.spouses_employer_name as family_spousesemployer_id,
           p.household_income_period as family_householdincomeperiod_id,
           p.number_in_household as family_number_in_household,
           p.total_household_income::float8 as family_total_household_income,
           v.kname_of_primary_nok as next_of_kin_name,
           p.nok_relationship as next_of_kin_relationship_id,
           v.kstreet_address_line_1 as next_of_kin_street_address_line1,
           v.kcity as next_of_kin_city,
           v.kstate as next_of_kin_state_id,
           v.kzip_code as next_of_kin_zip_code,
           v.kphone_number as next_of_kin_phone_number,
           v.kwork_phone_number as next_of_kin_work_phone,
           r.restricted_health_information as rhi_rhi,
           r.status_code as rhi_status_id,
           r.pending_date as rhi_pending_date,
           r.pending_enteredupdated_date as rhi_pending_enteredupdated_date,
           r.pending_enteredupdated_by as rhi_pendingenteredupdatedby_id,
           r.approved_date as rhi_approved_date,
           r.approving_official as rhi_approving_official,
           r.approval_enteredupdated_date as rhi_approval_enteredupdated_date,
           r.approval_enteredupdated_by as rhi_approvalenteredupdatedby_id,
           r.not_approved_date as rhi_not_approved_date,
           r.not_approved_official as rhi_not_approved_official,
           r.not_approved_enteredupdd_dt as rhi_not_approved_entered_updated_date,
           r.not_approved_enteredupdd_by as rhi_notapprovedenteredupdatedby_id,
           r.revoked_date as rhi_revoked_date,
           r.revoked_official as rhi_revoked_official,
           r.revoke_enteredupdated_date as rhi_revoke_enteredupdated_date,
           r.revoke_enteredupdated_by as rhi_revokeenteredupdatedby_id,
           r.eie_enteredupdated_date as rhi_eie_enteredupdated_date,
           r.eie_enteredupdated_by as rhi_eieenteredupdatedby_id,
           case v.veteran_yn when 'Y' then 'Y' end::char(1) as veteran_is_veteran,
           v.claim_number as veteran_claim_number,
           case v.service_connected when 'Y' then '1' when 'N' then '0' end::char(1) as veteran_service_connected,
           v.vietnam_service_indicated as veteran_vietnamserviceindicated_id,
           v.service_branch_last as veteran_servicebranch_id,
           v.service_entry_date_last as veteran_service_entry_date,
           v.service_separation_date_last as veteran_service_separation_date,
           p.description_of_va_disability as veteran_description_of_va_disability,
           case p.valid_va_card when 'Y' then '1' when 'N' then '0' end::char(1) as veteran_valid_va_card,
           p.date_va_card_copy_obtained as veteran_date_va_card_copy_obtained,
           case v.service_connected when 'Y' then '1' when 'N' then '0' end::char(1) as service_connected,
           v.service_entry_date_last,
           v.service_separation_date_last,
           v.service_branch_last as service_branchlast_id,
           p.pronouns::varchar(255) as pronouns,
           p.pronouns_other,
           case when n.ien is not null or p.privacy_act is not null
                then coalesce(n.was_npp_recd_by_patient_, 'N') end::char(1) as npp_received_by_patient,
           case when n.ien is not null or p.privacy_act is not null
                then coalesce(n.acknowledgement_signed_, 'N') end::char(1) as npp_acknowledgement_signed,
           n.date_03 as npp_received_date,
           n.reason as npp_reason,
           p.privacy_act as npp_privacy_act
    from bmw.va_patient v
    left join bmw.patient p on p.ien = v.ien
    left join bmw.notice_of_privacy_practices n on n.ien = v.ien
    left join lateral (select * from bmw.restricted_health_information h where h.patient = v.ien
                       order by h.ien limit 1) r on true;

-- AG_PATIENT_GENDER_IDENTITY_VIEW and AG_PATIENT_SEXUAL_ORIENTATION_VIEW: the entries with their codes.
create view bmw_bsf_vw.ag_patient_gender_identity_view as
    select g.rowid as gender_identity_entry_id, g.ien as gender_identity_entry_ien, g.patient, g.gender_identity,
           g.other, g.date_entered
    from bmw.gender_identity_9000001c9000001_9202 g;

create view bmw_bsf_vw.ag_patient_sexual_orientation_view as
    select s.rowid, s.ien as sexual_orientation_ien, s.patient, s.sexual_orientation, s.other, s.date_entered
    from bmw.sexual_orientation_9000001c9000001_9203 s;

-- AG_PRONOUNS_VIEW: the pronoun choices, keyed by text: a look-up by an empty or unknown id (RemovePronouns) finds none.
create view bmw_bsf_vw.ag_pronouns_view as
    select ien::varchar(255) as rowid, name, code, inactive from bmw.pronouns;

-- AG_PRF_ASSIGNMENT_VIEW (PrfAssignment): each flag assignment with its latest history entry.
create view bmw_bsf_vw.ag_prf_assignment_view as
    select a.ien as rowid,
           a.number,
           h.datetime,
           h.action,
           h.entered_by,
           h.approved_by,
           h.history_comments,
           a.patient_name,
           a.flag_name_local_flag,
           a.flag_name_national_flag,
           a.status,
           a.owner_site,
           a.originating_site,
           a.review_date,
           a.assignment_narrative,
           case when a.flag_name_local_flag is not null then 'II (LOCAL)' else 'I (NATIONAL)' end as category,
           coalesce(lf.name, nf.name, a.flag_name_local_flag_name, a.flag_name_national_flag_name) as flag_name_name
    from bmw.prf_assignment a
    left join bmw.prf_local_flag lf on lf.ien = a.flag_name_local_flag
    left join bmw.prf_national_flag nf on nf.ien = a.flag_name_national_flag
    left join lateral (select * from bmw.prf_assignment_history x where x.prf_assignment = a.ien
                       order by x.datetime desc, x.ien desc limit 1) h on true;
