-- Stand-in for the Caché views and computed classes the ADT read models map (Caché can't be had; PostgreSQL 15
-- stands in), built over 40-adt-1-schema.sql. Column names are those of the 014 overrides and the automapping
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
-- provider/specialty movement at that time, and the one before it), the current and previous ward and bed (latest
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
           (select s.facility_treating_specialty from bmw.patient_movement s
            where s.admissioncheckin_movement = m.admissioncheckin_movement and s.transaction_02 = 6
              and (s.datetime < m.datetime or (s.datetime = m.datetime and s.ien <= m.ien))
            order by s.datetime desc, s.ien desc limit 1) as current_facility_treating_specialty,
           (select s.facility_treating_specialty from bmw.patient_movement s
            where s.admissioncheckin_movement = m.admissioncheckin_movement and s.transaction_02 = 6
              and (s.datetime < m.datetime or (s.datetime = m.datetime and s.ien < m.ien))
            order by s.datetime desc, s.ien desc limit 1) as previous_facility_treating_specialty,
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
-- discharged, coded, exported (billed) and in error (none are kept).
create view bmw_bsf_vw.bdg_incomplete_chart_statistics_view as
    select date_trunc('month', c.discharge_date) as month_year,
           c.location,
           count(*)::integer as discharged,
           count(c.date_chart_coded)::integer as coded,
           count(c.date_billed)::integer as exported,
           0 as errors
    from bmw.incomplete_chart c
    where c.delete_date is null and c.discharge_date is not null
    group by date_trunc('month', c.discharge_date), c.location;
