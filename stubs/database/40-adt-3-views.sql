-- Stand-in for the Caché views and computed classes the ADT read models map (Caché can't be had; PostgreSQL 15
-- stands in), built over 40-adt-1-schema.sql. Column names are those of the Brinotec.Modules.Adt.Mappings overrides and the automapping
-- conventions; flags are turned into the form each mapping's user type reads (YesNo 'Y'/'N'). "Latest" movement
-- means latest by date/time, then by IEN.

-- CURRENT_INPATIENT_ADMISSION (CurrentInpatientAdmission): one row per open stay (no discharge), keyed by the
-- admission IEN: the current ward and bed (latest admission or transfer), the current treating specialty and
-- attending physician (latest provider/specialty movement) and those given at admission.
create view bmw.current_inpatient_admission as
    select a.ien as rowid,
           a.ien as admission_check_in_movement,
           c.attending_physician as current_attending_physician,
           c.facility_treating_specialty as current_facility_treating_specialty,
           p.ward_location as current_ward_location,
           p.roombed as current_room_bed,
           f.attending_physician as attending_physician_on_admission,
           f.admitting_provider as admitting_provider_on_admission,
           f.referring_provider,
           a.diagnosis,
           a.datetime as admission_date_time,
           a.patient,
           a.type_of_movement,
           a.entered_by,
           a.last_edited_by,
           a.admission_sourceub04 as admission_source,
           case a.scheduled_admission when '1' then 'Y' else 'N' end::char(1) as scheduled_admission,
           a.admission_typeub04 as admission_type,
           a.diagnosis_short as short_diagnosis,
           a.entered_on,
           a.last_edited_on,
           a.dischargecheckout_movement as discharge_check_out_movement,
           current_date - a.datetime::date as length_of_stay,
           case a.facility_directory_exclusion when '1' then 'Y' else 'N' end::char(1) as facility_directory_exclusion
    from bmw.patient_movement a
    left join lateral (select m.* from bmw.patient_movement m
                       where m.admissioncheckin_movement = a.ien and m.transaction_02 = 6
                       order by m.datetime desc, m.ien desc limit 1) c on true
    left join lateral (select m.* from bmw.patient_movement m
                       where m.admissioncheckin_movement = a.ien and m.transaction_02 in (1, 2)
                       order by m.datetime desc, m.ien desc limit 1) p on true
    left join lateral (select m.* from bmw.patient_movement m
                       where m.admissioncheckin_movement = a.ien and m.transaction_02 = 6 and m.related_physical_movement = a.ien
                       order by m.datetime, m.ien limit 1) f on true
    where a.transaction_02 = 1 and a.dischargecheckout_movement is null;

-- ADS_MOVEMENT (AdsMovement): every movement with the state of its stay at that moment, for the admission and
-- discharge statistics: the specialty given at admission, the current and previous treating specialty (latest
-- provider/specialty movement at that time or made with the movement, and the one before it, else the current one),
-- the current and previous ward and bed (latest
-- admission or transfer, and the one before it), and for a physical movement the next one, which ends it. Dates
-- are days, as the statistics compare them with days.
create view bmw.ads_movement as
    select m.ien as rowid,
           m.ien,
           m.admissioncheckin_movement as admission_check_in_movement,
           m.transaction_02 as transaction,
           m.mas_movement_type,
           (select s.facility_treating_specialty from bmw.patient_movement s
            where s.admissioncheckin_movement = m.admissioncheckin_movement and s.transaction_02 = 6
              and s.related_physical_movement = m.admissioncheckin_movement
            order by s.datetime, s.ien limit 1) as facility_treating_specialty_on_admission,
           c.facility_treating_specialty as current_facility_treating_specialty,
           coalesce((select s.facility_treating_specialty from bmw.patient_movement s
                     where s.admissioncheckin_movement = m.admissioncheckin_movement and s.transaction_02 = 6
                       and (s.datetime < m.datetime or (s.datetime = m.datetime and s.ien < m.ien))
                     order by s.datetime desc, s.ien desc limit 1), c.facility_treating_specialty) as previous_facility_treating_specialty,
           m.facility_treating_specialty,
           w.ward_location as current_ward_location,
           (select s.ward_location from bmw.patient_movement s
            where s.admissioncheckin_movement = m.admissioncheckin_movement and s.transaction_02 in (1, 2)
              and (s.datetime < w.datetime or (s.datetime = w.datetime and s.ien < w.ien))
            order by s.datetime desc, s.ien desc limit 1) as previous_ward_location,
           w.roombed as current_room_bed,
           m.datetime::date as datetime,
           m.patient,
           m.type_of_movement,
           m.ward_location,
           m.roombed as room_bed,
           a.admission_sourceub04 as admission_source,
           a.admission_typeub04 as admission_type,
           a.dischargecheckout_movement as discharge_check_out_movement,
           a.dischargecheckout_movement_datetime::date as discharge_date_time,
           m.related_physical_movement,
           case when m.transaction_02 in (1, 2) then
               (select s.ien from bmw.patient_movement s
                where s.admissioncheckin_movement = m.admissioncheckin_movement and s.transaction_02 in (2, 3)
                  and (s.datetime > m.datetime or (s.datetime = m.datetime and s.ien > m.ien))
                order by s.datetime, s.ien limit 1) end as transfer_check_out_movement
    from bmw.patient_movement m
    left join bmw.patient_movement a on a.ien = m.admissioncheckin_movement
    left join lateral (select s.facility_treating_specialty from bmw.patient_movement s
                       where s.admissioncheckin_movement = m.admissioncheckin_movement and s.transaction_02 = 6
                         and (s.datetime < m.datetime or (s.datetime = m.datetime and s.ien <= m.ien) or s.related_physical_movement = m.ien)
                       order by s.datetime desc, s.ien desc limit 1) c on true
    left join lateral (select s.* from bmw.patient_movement s
                       where s.admissioncheckin_movement = m.admissioncheckin_movement and s.transaction_02 in (1, 2)
                         and (s.datetime < m.datetime or (s.datetime = m.datetime and s.ien <= m.ien))
                       order by s.datetime desc, s.ien desc limit 1) w on true;

-- BDG_ADMITTED_PATIENTS_VIEW (AdmittedPatient): the current bed of every open stay that has one.
create view bmw_bsf_vw.bdg_admitted_patients_view as
    select c.rowid as ien, c.patient, c.current_room_bed as room_bed
    from bmw.current_inpatient_admission c
    where c.current_room_bed is not null;

-- BDG_INCOMPLETE_CHART_VIEW (IncompleteChart): the incomplete charts with the patient's health record number at the
-- chart's facility and the days each step took (text, as the read model maps them).
create view bmw_bsf_vw.bdg_incomplete_chart_view as
    select c.ien as rowid,
           (select h.health_record_no_ from bmw.health_record_no__9000001c9000001_41 h
            where h.patient = c.patient and h.health_record_fac = c.location limit 1) as hrcn,
           c.discharge_date,
           c.patient,
           c.begin_date,
           c.visit,
           c.location,
           c.insurance_coverage,
           c.type_of_visit,
           c.link_to_original_event,
           c.discharge_ward,
           c.service,
           c.surgery_date,
           c.date_chart_received,
           (c.date_chart_received - c.discharge_date::date)::varchar(255) as chart_pickup_time,
           c.ready_to_code_date,
           (c.ready_to_code_date - c.date_chart_received)::varchar(255) as prepare_to_code_date,
           c.date_chart_coded,
           (c.date_chart_coded - c.ready_to_code_date)::varchar(255) as coding_time,
           c.date_chart_completed,
           (c.date_chart_completed - c.discharge_date::date)::varchar(255) as chart_processing_time,
           c.date_bill_prep_completed,
           (c.date_bill_prep_completed - c.date_chart_coded)::varchar(255) as time_in_bill_prep,
           c.date_billed,
           (c.date_billed - c.date_bill_prep_completed)::varchar(255) as bill_prep_to_billed_time,
           (c.date_billed - c.discharge_date::date)::varchar(255) as total_time_to_bill,
           c.delete_date,
           c.comments,
           c.date_chart_tagged,
           (c.date_chart_tagged - c.discharge_date::date)::varchar(255) as time_to_tag,
           c.date_insurance_identified,
           (c.date_insurance_identified - c.discharge_date::date)::varchar(255) as time_to_identify_insurance,
           c.chart_coded_by,
           c.bill_prep_done_by
    from bmw.incomplete_chart c;

-- BDG_INCOMPLETE_CHART_STATISTICS_VIEW (IncompleteChartStatus): per month of discharge and facility, the charts
-- discharged, coded, exported (billed) and in error (exported without being coded).
create view bmw_bsf_vw.bdg_incomplete_chart_statistics_view as
    select date_trunc('month', c.discharge_date) as month_year,
           c.location,
           count(*)::integer as discharged,
           count(c.date_chart_coded)::integer as coded,
           count(c.date_billed)::integer as exported,
           (count(c.date_billed) filter (where c.date_chart_coded is null))::integer as errors
    from bmw.incomplete_chart c
    where c.delete_date is null and c.discharge_date is not null
    group by date_trunc('month', c.discharge_date), c.location;

-- The midnight census the inpatient services reports read (Caché's census job keeps it in CENSUS DATE): one row a
-- stay and day, from its admission day to its discharge day (today while open), with the ward and treating
-- specialty the stay has at the end of that day. BDG_CENSUS_DAY is the calendar the report's day ranges select from.
create table bmw.bdg_census_day (day date primary key);
insert into bmw.bdg_census_day select generate_series(date '1990-01-01', date '2049-12-31', interval '1 day')::date;

create view bmw.bdg_census_stay_day as
    select d.day,
           a.ien as admission,
           coalesce(age(d.day, v.date_of_birth) < interval '18 years', false) as pediatric,
           a.datetime::date = d.day as admitted,
           coalesce(x.datetime::date = d.day, false) as left_today,
           coalesce(x.mas_movement_type = 12, false) as died,
           (select m.ward_location from bmw.patient_movement m
            where m.admissioncheckin_movement = a.ien and m.transaction_02 in (1, 2) and m.datetime < d.day + 1
            order by m.datetime desc, m.ien desc limit 1) as ward,
           (select nullif(regexp_replace(f.garralin_code, '\D', '', 'g'), '')::integer
            from bmw.patient_movement m join bmw.facility_treating_specialty f on f.ien = m.facility_treating_specialty
            where m.admissioncheckin_movement = a.ien and m.transaction_02 = 6 and m.datetime < d.day + 1
            order by m.datetime desc, m.ien desc limit 1) as specialty
    from bmw.patient_movement a
    join bmw.bdg_census_day d on d.day between a.datetime::date and coalesce(a.dischargecheckout_movement_datetime::date, current_date)
    left join bmw.patient_movement x on x.ien = a.dischargecheckout_movement
    left join bmw.va_patient v on v.ien = a.patient
    where a.transaction_02 = 1;

-- CENSUS DATE per treating specialty (ADT CENSUS TREATING SPECIALTY = the specialty's code, e.g. 24 observation):
-- IEN is the day's internal date; patients remaining at midnight, admitted, died, discharged and in and out the
-- same day, adults and pediatric (under 18) apart.
create view bmw.census_date_9009016_6c9009016_61 as
    select public.fm_date(s.day) as ien,
           s.day as census_date,
           s.specialty as adt_censustreating_specialty,
           count(*) filter (where not s.pediatric and not s.left_today)::numeric as adults_remaining,
           count(*) filter (where s.pediatric and not s.left_today)::numeric as peds_remaining,
           count(*) filter (where not s.pediatric and s.admitted)::numeric as adult_admissions,
           count(*) filter (where s.pediatric and s.admitted)::numeric as peds_admissions,
           count(*) filter (where not s.pediatric and s.left_today and s.died)::numeric as adult_deaths,
           count(*) filter (where s.pediatric and s.left_today and s.died)::numeric as peds_deaths,
           count(*) filter (where not s.pediatric and s.left_today and not s.died)::numeric as adult_discharges,
           count(*) filter (where s.pediatric and s.left_today and not s.died)::numeric as peds_discharges,
           count(*) filter (where not s.pediatric and s.admitted and s.left_today)::numeric as adult_one_day_patients,
           count(*) filter (where s.pediatric and s.admitted and s.left_today)::numeric as peds_one_day_patients
    from bmw.bdg_census_stay_day s
    group by s.day, s.specialty;

-- CENSUS DATE per ward (ADT CENSUS WARD = the ward's IEN): patients remaining at midnight and in and out the same day.
create view bmw.census_date_9009016_2c9009016_21 as
    select s.day as census_date,
           s.ward as adt_censusward,
           count(*) filter (where not s.left_today)::numeric as patients_remaining,
           count(*) filter (where s.admitted and s.left_today)::numeric as one_day_patients
    from bmw.bdg_census_stay_day s
    group by s.day, s.ward;

-- The reports compare the ward definition's flags (ICUSCU_WARD, PROGRESSIVE_CARE_UNIT, char '1'/'0') with the number
-- 1, as Caché does; PostgreSQL has no char = integer operator.
create function public.bpchar_eq_integer(bpchar, integer) returns boolean
    language sql immutable as $$ select $1 = $2::text $$;
create operator public.= (leftarg = bpchar, rightarg = integer, function = public.bpchar_eq_integer);
