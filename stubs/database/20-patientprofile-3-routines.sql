-- Stand-in for the Caché routines the PatientProfile named queries call (Caché can't be had; PostgreSQL 15 stands
-- in), as PL/pgSQL functions over the module's tables. The Set* routines answer "1" when done and
-- "0^text" when refused, as the handlers read them; dates arrive in the internal form YYYMMDD (fm_timestamp).

-- BMW_AG_SP_AssignTempHrnQ(patient, division) (named query GenerateHrn): gives the patient at the division the next
-- free temporary health record number, "T" and five digits. "1" when given, "0" when the patient is unknown.
create function bmw.bmw_ag_sp_assigntemphrnq(patientid text default null, divisionid text default null) returns text
    language plpgsql as $$
declare
    next bigint;
begin
    if not exists (select from bmw.va_patient where ien = patientid::bigint) then
        return '0';
    end if;
    select coalesce(max(substr(health_record_no_, 2)::bigint), 0) + 1 into next
    from bmw.health_record_no__9000001c9000001_41
    where health_record_fac = divisionid::bigint and health_record_no_ ~ '^T\d{5}$';
    insert into bmw.health_record_no__9000001c9000001_41 (rowid, ien, patient, health_record_fac, health_record_no_)
        values (patientid || '||' || divisionid, divisionid, patientid::bigint, divisionid::bigint, 'T' || lpad(next::text, 5, '0'))
    on conflict (rowid) do update set health_record_no_ = excluded.health_record_no_, record_status = null,
        date_inactivateddeleted = null;
    return '1';
end $$;

-- AG_SetPatientLegalSexQ(patient, legal sex code, source document, effective date, date entered) (PatientLegalSex):
-- adds a legal sex entry; an empty code removes the patient's entries.
create function bmw_bsf_sp.ag_setpatientlegalsexq(patientid text, legalsex text, source text, effectivedate text, dateentered text) returns text
    language plpgsql as $$
declare
    next bigint;
begin
    if not exists (select from bmw.va_patient where ien = patientid::bigint) then
        return '0^Patient ' || coalesce(patientid, '') || ' not found';
    end if;
    if coalesce(legalsex, '') = '' then
        delete from bmw.legal_sex_9000001c9000001_9201 where patient = patientid::bigint;
        return '1';
    end if;
    if not exists (select from bmw.legal_sex_9000001c9000001_9201_soc_legal_sex where code = legalsex) then
        return '0^Legal sex ' || legalsex || ' is not valid';
    end if;
    select coalesce(max(ien), 0) + 1 into next from bmw.legal_sex_9000001c9000001_9201 where patient = patientid::bigint;
    insert into bmw.legal_sex_9000001c9000001_9201 (rowid, patient, legal_sex, source, effective_date, date_entered)
        values (patientid || '||' || next, patientid::bigint, legalsex, nullif(nullif(source, ''), '-9223372036854775808')::bigint,
                fm_timestamp(nullif(effectivedate, '')::numeric)::date, fm_timestamp(nullif(dateentered, '')::numeric)::date);
    return '1';
end $$;

-- Gender identity and sexual orientation entries: the "^"-separated ids given replace the entries of that date
-- entered; OTHER keeps the text of the OTH entry. No ids, or "@" (cleared), removes the entries of that date.
create function bmw_bsf_sp.ag_setsogientriesq(tablename text, codetable text, patientid text, ids text, other text, dateentered text) returns text
    language plpgsql as $$
declare
    entered date := coalesce(fm_timestamp(nullif(dateentered, '')::numeric)::date, current_date);
    id text;
    next bigint;
    code text;
begin
    if not exists (select from bmw.va_patient where ien = patientid::bigint) then
        return '0^Patient ' || coalesce(patientid, '') || ' not found';
    end if;
    ids := nullif(ids, '@');
    foreach id in array string_to_array(coalesce(ids, ''), '^') loop
        if id <> '' then
            execute format('select code from bmw.%I where ien = $1', codetable) into code using id::bigint;
            if code is null then
                return '0^' || id || ' is not valid';
            end if;
        end if;
    end loop;
    execute format('delete from bmw.%I where patient = $1 and date_entered = $2', tablename) using patientid::bigint, entered;
    foreach id in array string_to_array(coalesce(ids, ''), '^') loop
        continue when id = '';
        execute format('select coalesce(max(ien), 0) + 1 from bmw.%I where patient = $1', tablename) into next using patientid::bigint;
        execute format('select code from bmw.%I where ien = $1', codetable) into code using id::bigint;
        execute format('insert into bmw.%I (rowid, patient, %I, other, date_entered) values ($1, $2, $3, $4, $5)', tablename, codetable)
            using patientid || '||' || next, patientid::bigint, id::bigint, case when code = 'OTH' then nullif(other, '') end, entered;
    end loop;
    return '1';
end $$;

-- AG_SetPatientGenderIdentityQ(patient, ids, other, date entered) (PatientGenderIdentity).
create function bmw_bsf_sp.ag_setpatientgenderidentityq(patientid text, genderidentity text, other text, dateentered text) returns text
    language plpgsql as $$
begin
    return bmw_bsf_sp.ag_setsogientriesq('gender_identity_9000001c9000001_9202', 'gender_identity', patientid, genderidentity, other, dateentered);
end $$;

-- AG_SetPatientSexualOrientationQ(patient, ids, other, date entered) (PatientSexualOrientation).
create function bmw_bsf_sp.ag_setpatientsexualorientationq(patientid text, sexualorientation text, other text, dateentered text) returns text
    language plpgsql as $$
begin
    return bmw_bsf_sp.ag_setsogientriesq('sexual_orientation_9000001c9000001_9203', 'sexual_orientation', patientid, sexualorientation, other, dateentered);
end $$;

-- AG_SetPatientGenderQ(patient) (UpdatePatientGender): after the sex of the patient changed, a legal sex entry of
-- that sex dated today, unless the newest entry holds it already.
create function bmw_bsf_sp.ag_setpatientgenderq(patientid text default null) returns text
    language plpgsql as $$
declare
    sex text := (select v.sex from bmw.va_patient v where v.ien = patientid::bigint);
begin
    if sex is null or not exists (select from bmw.legal_sex_9000001c9000001_9201_soc_legal_sex where code = sex) then
        return '0^No legal sex for the patient''s sex';
    end if;
    if sex is distinct from (select legal_sex from bmw.legal_sex_9000001c9000001_9201 where patient = patientid::bigint
                             order by date_entered desc, ien desc limit 1) then
        return bmw_bsf_sp.ag_setpatientlegalsexq(patientid, sex, null, fm_date(current_date)::text, fm_date(current_date)::text);
    end if;
    return '1';
end $$;

-- AG_GetMBIQ(patient, flag) (GetMBI): the patient's Medicare beneficiary identifier, "0" when he has none. The
-- identifiers are kept by the insurance module's SetMBI in bmw.patient_mbi.
create table if not exists bmw.patient_mbi (
    patient bigint primary key,
    mbi varchar(255),
    source varchar(255),
    date_entered timestamp);

create function bmw_bsf_sp.ag_getmbiq(patientid text, flag text) returns text
    language plpgsql as $$
begin
    return coalesce((select mbi from bmw.patient_mbi where patient = patientid::bigint), '0');
end $$;

-- BMW_AG_SP_SearchPatientQ(name, ssn, date of birth, sex, eligibility, health record number, phone, facility, take,
-- skip, inpatient filter) (SearchPatient): the patients matching every filter given, a page of them in name order.
-- A name "LAST,FIRST" matches from the start of the name; a number matches the facility's health record number or
-- the IEN; the inpatient filter 1/2 keeps patients with/without a current admission (none here: ADT keeps them).
create function bmw.bmw_ag_sp_searchpatientq(p_name text default null, p_ssn text default null, p_dob text default null,
                                             p_sex text default null, p_eligibility text default null, p_hrn text default null,
                                             p_phone text default null, p_facility text default null, p_take text default null,
                                             p_skip text default null, p_inpatient text default null)
    returns table (rowid bigint, name varchar, actual_name varchar, preferred_name varchar, date_of_birth date,
                   date_of_death date, social_security_number varchar, sex varchar, sex_id varchar,
                   eligibility_status varchar, printable_ssn varchar, is_veteran char(1), health_record_number varchar,
                   health_record_status varchar, date_of_last_reg__update date, ssn_verification_status varchar,
                   last_updated_by varchar, primary_care_provider varchar, residence_phone varchar,
                   current_admission bigint, ward_location varchar)
    language plpgsql as $$
#variable_conflict use_column
begin
    return query
    select b.rowid, b.name, b.actual_name, b.preferred_name, b.date_of_birth, b.date_of_death, b.social_security_number,
           x.meaning, b.sex, e.meaning, b.printable_ssn, b.is_veteran, h.health_record_no_, h.record_status,
           b.date_of_last_reg__update, b.ssn_verification_status, b.last_updated_by, pc.name, b.residence_phone,
           b.current_admission, b.ward_location
    from bmw_bsf_vw.ag_patient_search_view b
    left join bmw.va_patient_soc_sex x on x.code = b.sex
    left join bmw.patient_soc_eligibility_status e on e.code = b.eligibility_status
    left join bmw.new_person pc on pc.ien = b.primary_care_provider
    left join bmw.health_record_no__9000001c9000001_41 h on h.patient = b.rowid and h.health_record_fac = nullif(p_facility, '')::bigint
    where (coalesce(p_name, '') = '' or upper(b.name) like upper(p_name) || '%')
      and (coalesce(p_ssn, '') = '' or b.social_security_number = p_ssn)
      and (coalesce(p_dob, '') = '' or b.date_of_birth = p_dob::date)
      and (coalesce(p_sex, '') = '' or b.sex = p_sex)
      and (coalesce(p_eligibility, '') = '' or b.eligibility_status = p_eligibility)
      and (coalesce(p_hrn, '') = '' or h.health_record_no_ = p_hrn or b.rowid::text = p_hrn)
      and (coalesce(p_phone, '') = '' or b.residence_phone like p_phone || '%')
      and (coalesce(p_inpatient, '0') <> '1' or b.current_admission is not null)
      and (coalesce(p_inpatient, '0') <> '2' or b.current_admission is null)
    order by b.name, b.rowid
    offset coalesce(nullif(p_skip, '')::bigint, 0) limit coalesce(nullif(p_take, '')::bigint, 10);
end $$;
