-- Stand-in for the Caché routines the PatientInsurance module calls through the named queries of
-- Brinotec.Modules.PatientInsurance.Mappings NamedQueries/PatientInsurance.hbm.xml (Caché can't be had; PostgreSQL 15 stands in). Each takes the
-- caller's positional parameters as text and returns its text result.

-- SetMBI(patient, MBI, source): stores the patient's Medicare beneficiary identifier, as given on his Medicare
-- ("MCR") or railroad ("RRE") coverage, where AG_GetMBIQ (20-patientprofile-3-routines.sql) reads it. Returns "1".
create function bmw_bsf_sp.ag_setmbiq(patientid text, mbi text, source text) returns text
    language plpgsql as $$
begin
    insert into bmw.patient_mbi (patient, mbi, source, date_entered)
        values (patientid::bigint, mbi, source, localtimestamp(0))
        on conflict (patient) do update set mbi = excluded.mbi, source = excluded.source, date_entered = excluded.date_entered;
    return '1';
end $$;

-- PatientInsuranceAddCategorySequence(patient, insurer, category, effective date, eligibility begin, eligibility
-- end, user, priority, coverage, policy number, policy holder, plan, record pointer, delete previous): puts a
-- coverage in the patient's sequence of a category from an effective date ("M/D/YYYY") on. With delete previous
-- "1" the sequence of that category and date is emptied first, so a batch that sets it on its first entry
-- replaces the sequence. The insurer is an insurer's IEN or "AUPNPAT(patient,0)". Returns the entry's IEN.
create function bmw_bsf_sp.ag_addcategorysequenceq(p_patient text, p_insurer text, p_category text, p_effective text,
                                                   p_eligbegin text, p_eligend text, p_user text, p_priority text,
                                                   p_coverage text, p_policynumber text, p_policyholder text, p_plan text,
                                                   p_recordptr text, p_deleteprevious text) returns text
    language plpgsql as $$
declare
    effectivedate date := to_date(p_effective, 'MM/DD/YYYY');
    entry bigint;
begin
    if p_deleteprevious = '1' then
        delete from bmw.category_prioritizing
        where patient = p_patient::bigint and category = p_category and effective_date_of_priority = effectivedate;
    end if;
    insert into bmw.category_prioritizing (patient, insurer, category, effective_date_of_priority, elig_begin_date,
                                           elig_end_date, user_14, priority, coverage_type, policy_number, policy_holder,
                                           plan_pointer, record_ptr, datetime_of_entry)
        values (p_patient::bigint, nullif(p_insurer, ''), p_category, effectivedate, to_date(nullif(p_eligbegin, ''), 'MM/DD/YYYY'),
                to_date(nullif(p_eligend, ''), 'MM/DD/YYYY'), nullif(p_user, '')::bigint, nullif(p_priority, '')::integer,
                nullif(p_coverage, ''), nullif(p_policynumber, ''), nullif(p_policyholder, ''), nullif(p_plan, '')::bigint,
                nullif(p_recordptr, ''), localtimestamp(0))
        returning ien into entry;
    return entry::text;
end $$;

-- PatientInsuranceRemoveCategorySequence(patient, category, effective date): removes the patient's sequence of a
-- category and effective date ("M/D/YYYY"). Returns the number of entries removed.
create function bmw_bsf_sp.ag_removecategorysequenceq(p_patient text, p_category text, p_effective text) returns text
    language plpgsql as $$
declare
    removed integer;
begin
    delete from bmw.category_prioritizing
    where patient = p_patient::bigint and category = p_category and effective_date_of_priority = to_date(p_effective, 'MM/DD/YYYY');
    get diagnostics removed = row_count;
    return removed::text;
end $$;
