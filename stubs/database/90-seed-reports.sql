-- Stand-in data for the report tests (Caché can't be had; PostgreSQL 15 stands in): a patient of the primary care
-- clinic (50-scheduling-3-data.sql) with appointments on Monday 15 January 2024 at 09:00 and Tuesday 16 at 09:30 (a
-- no-show), one today and one on 31 December 2099 at 06:00 (the routing slip and the future appointment list; before
-- the clinic opens, so they are overbooked and take no place), each in the patient's file and booked in the clinic's
-- slot, and an entry on the clinic's waiting list. Appointment times are stored internal dates (YYYMMDD.HHMM, year -
-- 1700) without trailing zeros, as the scheduling routines write them and their keys ("30||3240115.09").
insert into bmw.va_patient (ien, name, date_of_birth, social_security_number) values
    (30, 'REPORT,PATIENT', date '1975-04-02', '666000130');
insert into bmw.patient (ien, name, userlast_update, date_established, date_of_last_reg__update, date_of_last_update,
                         current_residence_date) values
    (30, 30, 1, date '2024-01-02', date '2024-01-02', date '2024-01-02', date '0001-01-01');
insert into bmw.health_record_no__9000001c9000001_41 (rowid, ien, patient, health_record_fac, health_record_no_) values
    ('30||1', '1', 30, 500, '000030');

create temporary table report_appointment as
    select at, t, bmw_bsf_sp.bsd_appointmentkey(t::text) as key, status, overbook
    from (select at, trim_scale(to_char(at, 'YYYYMMDD')::numeric - 17000000 + to_char(at, 'HH24MI')::numeric / 10000) as t, status, overbook
          from (values (timestamp '2024-01-15 09:00', null, null), (timestamp '2024-01-16 09:30', 'N', null),
                       (current_date + time '06:00', null, 'O'), (timestamp '2099-12-31 06:00', null, 'O')) a(at, status, overbook)) a;
insert into bmw.appointment_2c2_98 (rowid, va_patient, ien, appointment_datetime, clinic, status, purpose_of_visit)
    select '30||' || key, 30, t, t, 10, status, '3' from report_appointment;
insert into bmw.appointment_44c44_001 (rowid, hospital_location, ien, appointment_datetime)
    select '10||' || key, 10, t, at from report_appointment;
insert into bmw.patient_44_001c44_003 (rowid, appointment_44c44_001, patient, length_of_appt, overbook)
    select '10||' || key || '||1', '10||' || key, 30, 30, overbook from report_appointment;

insert into bmw.patient_9009017_1c9009017_11 (rowid, waiting_list, patient, priority, date_added_to_list, reason_added_to_list)
    values ('10||30', 10, 30, '1', date '2024-01-10', '1');
