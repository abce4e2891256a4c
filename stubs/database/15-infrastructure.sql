-- Stand-in for the infrastructure's Caché routines (Caché can't be had; PostgreSQL 15 stands in): sign-on,
-- role mapping, BUSA audit, patient context, sensitive record access, electronic signature, word-processing
-- fields and the patient events. The named queries of Brinotec.Server.Infrastructure (src/NamedQueries/Infrastructure.hbm.xml) and its
-- StoreProcedures constants call them. Needs the tables of the mappings (NEW_PERSON and the others it names).

-- Sign-on codes of NEW_PERSON, kept as bmw_bsf_sp.core_codehash(code).
alter table bmw.new_person add column if not exists access_code text;
alter table bmw.new_person add column if not exists verify_code text;
alter table bmw.new_person add column if not exists date_verify_code_last_changed date;
alter table bmw.new_person add column if not exists electronic_signature_code text;

-- Which menu option or security key (name) gives which role of the application.
create table if not exists bmw.role_mapping (
    name varchar(255) not null,
    role varchar(50) not null,
    primary key (name, role));

insert into bmw.role_mapping (name, role) values
    ('BPRM ADT CLERK', 'AdtClerk'),
    ('BPRM ADT CODER', 'AdtCoder'),
    ('BPRM ADT SUPERVISOR', 'AdtSupervisor'),
    ('BPRM ADT NON CLINICAL', 'AdtNonClinical'),
    ('BPRM SCHEDULING CLERK', 'SchedulingClerk'),
    ('BPRM SCHEDULING SUPERVISOR', 'SchedulingSupervisor'),
    ('BPRM REGISTRATION CLERK', 'RegistrationClerk'),
    ('BPRM REGISTRATION SUPERVISOR', 'RegistrationSupervisor'),
    ('BPRM REGISTRATION VIEW ONLY', 'RegistrationViewOnly'),
    ('BPRM SSN VIEWER', 'SsnViewer'),
    ('BPRM FLAG ACCESS', 'FlagAccess'),
    ('BPRM FLAG ASSIGNMENT', 'FlagAssignemnt'),
    ('BPRM FLAG MANAGER', 'FlagManager'),
    ('BPRM ADMIN', 'Admin')
on conflict do nothing;

-- BUSA: who reached which patient through which action.
create table if not exists bmw.busa_audit_log (
    id bigserial primary key,
    date_time timestamp not null default localtimestamp,
    user_ien text, facility_ien text, patient_ien text, controller_name text, description text, action text);

-- The patient each user last made current.
create table if not exists bmw.remote_patient_context (
    user_ien text primary key,
    facility_ien text, patient_ien text, date_time timestamp not null default localtimestamp);

-- Sensitive patients (security_level '1') and the recorded views of them.
create table if not exists bmw.dg_security_log (
    patient_name bigint primary key,
    security_level varchar(1));

create table if not exists bmw.dg_security_log_access (
    id bigserial primary key,
    patient_name text, user_ien text, facility text, menu_option text, silent boolean,
    date_time timestamp not null default localtimestamp);

-- The stored form of a sign-on or signature code: sha256 of the upper-case code, in hex.
create or replace function bmw_bsf_sp.core_codehash(code text) returns text
    language sql immutable as $$ select encode(sha256(convert_to(upper(code), 'UTF8')), 'hex') $$;

-- ValidateUser(access, verify, division): "ien^name" when the codes are valid; "0" for an unknown access code,
-- "0^ien" for a wrong verify code or a user whose inactive date has come, "-1^ien" for a verify code not changed
-- within 90 days, "-2^ien" when the user has no DIVISION entry for the division.
create or replace function bmw_bsf_sp.core_validateuserq(accesscode text, verifycode text, facilityid text) returns text
    language plpgsql as $$
declare
    person record;
begin
    select p.ien, p.name, p.verify_code, p.date_verify_code_last_changed, p.inactive_date into person
        from bmw.new_person p where p.access_code = bmw_bsf_sp.core_codehash(accesscode);
    if not found then
        return '0';
    end if;
    if person.verify_code is distinct from bmw_bsf_sp.core_codehash(verifycode) or person.inactive_date <= current_date then
        return '0^' || person.ien;
    end if;
    if person.date_verify_code_last_changed is null or person.date_verify_code_last_changed < current_date - 90 then
        return '-1^' || person.ien;
    end if;
    if not exists (select from bmw.division_200c200_02 d
                   where d.new_person::text = person.ien::text and d.division::text = facilityid) then
        return '-2^' || person.ien;
    end if;
    return person.ien || '^' || coalesce(person.name, '');
end $$;

-- ModifyVerifyCode(access, old verify, new verify, division): "1" when changed, else "0^reason".
create or replace function bmw_bsf_sp.core_modifyverifycodeq(accesscode text, oldverifycode text, newverifycode text, facilityid text) returns text
    language plpgsql as $$
declare
    person record;
begin
    select p.ien, p.access_code, p.verify_code into person
        from bmw.new_person p where p.access_code = bmw_bsf_sp.core_codehash(accesscode);
    if not found or person.verify_code is distinct from bmw_bsf_sp.core_codehash(oldverifycode) then
        return '0^Not a valid ACCESS CODE/VERIFY CODE pair.';
    end if;
    if length(coalesce(newverifycode, '')) not between 8 and 20 then
        return '0^The VERIFY CODE must be 8 to 20 characters long.';
    end if;
    if bmw_bsf_sp.core_codehash(newverifycode) in (person.verify_code, person.access_code) then
        return '0^The VERIFY CODE must differ from the old VERIFY CODE and from the ACCESS CODE.';
    end if;
    update bmw.new_person set verify_code = bmw_bsf_sp.core_codehash(newverifycode), date_verify_code_last_changed = current_date
        where ien = person.ien;
    return '1';
end $$;

-- GetRolesForUser(menus, keys), each list joined by "^": the roles they give.
create or replace function bmw_bsf_sp.core_getrolesq(menus text, securitykeys text) returns table (role text)
    language sql stable as $$
    select distinct m.role::text from bmw.role_mapping m
    where m.name = any (string_to_array(menus, '^') || string_to_array(securitykeys, '^')) $$;

-- BusaAuditLog(user, facility, patient, controller, description, action): records one audit entry.
create or replace function bmw_bsf_sp.core_busaauditlogq(userien text, facilityien text, patientien text,
                                                          controllername text, description text, action text) returns text
    language sql as $$
    insert into bmw.busa_audit_log (user_ien, facility_ien, patient_ien, controller_name, description, action)
    values (userien, facilityien, patientien, controllername, description, action)
    returning '1'::text $$;

-- SetRemotePatientContext(patient, user, facility): makes the patient the user's current one.
create or replace function bmw_bsf_sp.core_setremotepatientcontextq(patientid text, userid text, facilityien text) returns text
    language sql as $$
    insert into bmw.remote_patient_context (user_ien, facility_ien, patient_ien) values (coalesce(userid, ''), facilityien, patientid)
    on conflict (user_ien) do update set facility_ien = excluded.facility_ien, patient_ien = excluded.patient_ien, date_time = localtimestamp
    returning '1'::text $$;

-- VerifyeSignature(user, signature code): "1" when it is the user's electronic signature code, else "0".
create or replace function bmw_bsf_sp.core_verifyesignatureq(userid text, esignature text) returns text
    language plpgsql as $$
begin
    return case when exists (select from bmw.new_person p
                             where p.ien::text = userid and p.electronic_signature_code = bmw_bsf_sp.core_codehash(esignature))
                then '1' else '0' end;
end $$;

-- CheckSensitivePatientRecordAccess(patient, menu option, user, facility): "0" not sensitive; "2^message"
-- sensitive, access is recorded; "3^message" the user's own record while MAS PARAMETERS restrict it, "4^message"
-- the same for a sensitive record.
create or replace function bmw.bmw_ag_sp_checksensitivepatientrecordaccessq(patientien text = null, menuoption text = null, userid text = null, facility text = null) returns text
    language plpgsql as $$
declare
    sensitive boolean := exists (select from bmw.dg_security_log s where s.patient_name::text = patientien and s.security_level = '1');
begin
    if exists (select from bmw.mas_parameters m where m.restrict_patient_record_access::text = '1')
       and exists (select from bmw.new_person u join bmw.va_patient p on p.social_security_number = u.ssn
                   where u.ien::text = userid and p.ien::text = patientien and coalesce(u.ssn, '') <> '') then
        return case when sensitive then '4' else '3' end || '^You may not access your own patient record.';
    end if;
    if sensitive then
        return '2^This is a sensitive patient record. Your access is recorded.';
    end if;
    return '0';
end $$;

-- TrackSensitivePatientRecordAccess(patient, menu option, user, facility): records a view, returns "1".
-- Like the Caché routines, these four can be called without arguments (the setup checks do); no patient, no record.
create or replace function bmw.bmw_ag_sp_tracksensitivepatientrecordaccessq(patientien text = null, menuoption text = null, userid text = null, facility text = null) returns text
    language sql as $$
    insert into bmw.dg_security_log_access (patient_name, user_ien, facility, menu_option, silent)
    select patientien, userid, facility, menuoption, false where patientien is not null
    returning '1'::text $$;

-- CheckAndSilentTrackSensitivePatientRecordAccess: the check, and a silent record when it asks for one.
create or replace function bmw.bmw_ag_sp_checkandsilenttracksensitivepatientrecordaccessq(patientien text, menuoption text, userid text, facility text) returns text
    language plpgsql as $$
declare
    result text := bmw.bmw_ag_sp_checksensitivepatientrecordaccessq(patientien, menuoption, userid, facility);
begin
    if left(result, 1) in ('2', '4') then
        insert into bmw.dg_security_log_access (patient_name, user_ien, facility, menu_option, silent)
        values (patientien, userid, facility, menuoption, true);
    end if;
    return result;
end $$;

-- SetWordProcessingField(file, field, record, text, append, delete): the lines of a word-processing field,
-- one sub-record "record||n" a line (the text's lines are split at carriage returns). Without append the old
-- lines are replaced; delete removes them. "1", or "0^message" for a field it does not know.
create or replace function bmw_bsf_sp.core_setwordprocessingfieldq(filenumber text, fieldnumber text, recordid text,
                                                                   lines text, append boolean, remove boolean) returns text
    language plpgsql as $$
declare
    target text;
    parentcolumn text;
    textcolumn text;
    lastline int;
    line text;
begin
    select f.target, f.parentcolumn, f.textcolumn into target, parentcolumn, textcolumn
    from (values ('9000001', '1201', 'bmw_bsf_vw.location_of_home_9000001c9000001_12', 'patient', 'location_of_home'),
                 ('9000001', '1301', 'bmw_bsf_vw.ag_patient_notes', 'patient', 'note'),
                 ('407.5', '2', 'bmw_bsf_vw.initial_section_of_letter_407_5c407_52', 'letter', 'initial_section_of_letter'),
                 ('407.5', '3', 'bmw_bsf_vw.final_section_of_letter_407_5c407_53', 'letter', 'final_section_of_letter'))
         as f(filenumber, fieldnumber, target, parentcolumn, textcolumn)
    where f.filenumber = core_setwordprocessingfieldq.filenumber and f.fieldnumber = core_setwordprocessingfieldq.fieldnumber;
    if target is null then
        return '0^No word-processing field ' || filenumber || ',' || fieldnumber;
    end if;
    if remove or not append then
        execute format('delete from %s where %I::text = $1', target, parentcolumn) using recordid;
    end if;
    if remove then
        return '1';
    end if;
    execute format('select coalesce(max(split_part(rowid, ''||'', 2)::int), 0) from %s where %I::text = $1', target, parentcolumn)
        into lastline using recordid;
    foreach line in array regexp_split_to_array(replace(coalesce(lines, ''), E'\n', ''), E'\r') loop
        lastline := lastline + 1;
        execute format('insert into %s (rowid, %I, %I) values ($1, $2::bigint, $3)', target, parentcolumn, textcolumn)
            using recordid || '||' || lastline, recordid, line;
    end loop;
    return '1';
end $$;

-- PatientUpdateEvent(patient) and PatientRegisterEvent(patient): stamp the patient's last update, which the
-- client's patient update check reads.
create or replace function bmw.bmw_ag_sp_patientupdateeventq(patientid text = null) returns text
    language plpgsql as $$
begin
    update bmw.patient set datetime_of_last_update = localtimestamp where ien::text = patientid;
    return '1';
end $$;

create or replace function bmw.bmw_ag_sp_patientregistereventq(patientid text = null) returns text
    language plpgsql as $$
begin
    return bmw.bmw_ag_sp_patientupdateeventq(patientid);
end $$;
