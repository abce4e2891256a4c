-- Stand-in data for the report tests (Caché can't be had; PostgreSQL 15 stands in): a patient of the primary care
-- clinic (50-scheduling-3-data.sql) with appointments on Monday 15 and Tuesday 16 January 2024 (the second a no-show),
-- one today and one in 2099 (the routing slip and the future appointment list, both before the clinic opens, so no
-- slot is taken), and an entry on the clinic's waiting list. Appointment times are stored internal dates
-- (YYYMMDD.HHMM, year - 1700).
insert into bmw.va_patient (ien, name, date_of_birth, social_security_number) values
    (30, 'REPORT,PATIENT', date '1975-04-02', '666000130');
insert into bmw.patient (ien, name) values (30, 30);
insert into bmw.health_record_no__9000001c9000001_41 (rowid, ien, patient, health_record_fac, health_record_no_) values
    ('30||1', '1', 30, 500, '000030');
insert into bmw.appointment_2c2_98 (rowid, va_patient, ien, appointment_datetime, clinic, status, purpose_of_visit)
    select '30||' || t, 30, t, t, 10, status, '3'
    from (values (3240115.09, null), (3240116.09, 'N'), (to_char(current_date, 'YYYYMMDD')::numeric - 17000000 + 0.06, null),
                 (3991231.06, null)) a(t, status);
insert into bmw.patient_9009017_1c9009017_11 (rowid, waiting_list, patient, priority, date_added_to_list, reason_added_to_list)
    values ('10||30', 10, 30, '1', date '2024-01-10', '1');
