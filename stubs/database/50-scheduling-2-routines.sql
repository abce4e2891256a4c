-- Stand-in for the Caché routines the Scheduling named queries (Brinotec.Modules.Scheduling.Mappings NamedQueries/Scheduling.hbm.xml) and the
-- scheduling setup check call (Caché can't be had; PostgreSQL 15 stands in), as PL/pgSQL functions over the module's
-- tables. Appointment times arrive in the internal form YYYMMDD.HHMM (fm_timestamp), a midnight one as YYYMMDD.24.
-- Every parameter has a default, as the setup check calls each routine without arguments.

-- The Sunday that starts the week of a time.
create function bmw_bsf_sp.bsd_weekstart(value timestamp) returns date
    language sql immutable as $$
    select value::date - extract(dow from value)::int $$;

-- The access blocks in effect in each week (Sunday to Saturday) that startdate..enddate touches, for each resource:
-- a week with blocks of its own has those; a week without repeats the latest earlier week that has blocks, whose rows
-- come back with their own dates (the callers place them by weekday).
create function bmw_bsf_sp.bsd_weekaccessblocks(resources bigint[], startdate timestamp, enddate timestamp)
    returns setof bmw.bsdx_access_block
    language sql stable as $$
    select distinct b.*
    from unnest(resources) r(id)
    cross join generate_series(bmw_bsf_sp.bsd_weekstart(startdate), enddate::date, interval '7 days') w(weekstart)
    cross join lateral (select max(bmw_bsf_sp.bsd_weekstart(x.starttime)) as source
                        from bmw.bsdx_access_block x
                        where x.resource = r.id and bmw_bsf_sp.bsd_weekstart(x.starttime) <= w.weekstart::date) s
    join bmw.bsdx_access_block b on b.resource = r.id and bmw_bsf_sp.bsd_weekstart(b.starttime) = s.source
    order by b.starttime $$;

-- BSD_GetSchedulingAccessBlocksQ(resource, start, end) (named query GetAccessBlocks).
create function bmw_bsf_sp.bsd_getschedulingaccessblocksq(resourceid text default null, startdate timestamp default null,
                                                          enddate timestamp default null)
    returns setof bmw.bsdx_access_block
    language sql stable as $$
    select * from bmw_bsf_sp.bsd_weekaccessblocks(array[resourceid::bigint], startdate, enddate) $$;

-- BSD_GetSchedulingAvailableSlotsQ("resource,resource,...", start, end) (named query GetAvailableSlots).
create function bmw_bsf_sp.bsd_getschedulingavailableslotsq(resourceids text default null, startdate timestamp default null,
                                                            enddate timestamp default null)
    returns setof bmw.bsdx_access_block
    language sql stable as $$
    select * from bmw_bsf_sp.bsd_weekaccessblocks(
        array(select x::bigint from unnest(string_to_array(resourceids, ',')) x where trim(x) <> ''), startdate, enddate) $$;

-- BSD_GetConfigAccessBlocksQ(resource, cutoff) (named query GetConfigAccessBlocks): every block of the resource
-- that starts before the cutoff.
create function bmw_bsf_sp.bsd_getconfigaccessblocksq(resourceid text default null, cutoff timestamp default null)
    returns setof bmw.bsdx_access_block
    language sql stable as $$
    select * from bmw.bsdx_access_block where resource = resourceid::bigint and starttime <= cutoff order by starttime $$;

-- The internal time of an appointment as its key text (trailing zeros and point dropped; midnight, .24, is the
-- day's start).
create function bmw_bsf_sp.bsd_appointmentkey(value text) returns text
    language sql immutable as $$
    select rtrim(rtrim(regexp_replace(value, '\.24$', ''), '0'), '.') $$;

-- BSD_MakeAppointmentQ(patient, clinic, time, length, other info, purpose of visit, slots, overbook, user, facility)
-- (named query MakeAppointment): books the patient into the clinic's time slot and records the appointment on the
-- patient (a cancelled one at that time is taken over). Answers the patient appointment's id "patient||time"; "-1"
-- when the patient or clinic is unknown; "-2" when no access block of the clinic holds that time, or it is a holiday
-- the clinic does not schedule on (overbooks may go outside both); "0^text" when the time's places (the block's
-- slots) are all taken by standing appointments, unless it is an overbook, or the patient already has an appointment
-- at that time. A booking is marked an overbook only when it finds the places all taken.
create function bmw_bsf_sp.bsd_makeappointmentq(patientid text default null, clinicid text default null,
                                                appointmenttime text default null, appointmentlength int default null,
                                                otherinfo text default null, purposeofvisit text default null,
                                                slots int default null, overbook boolean default false,
                                                userid text default null, facilityid text default null)
    returns text
    language plpgsql as $$
declare
    key text := bmw_bsf_sp.bsd_appointmentkey(appointmenttime);
    internal numeric;
    at timestamp;
    slot text;
    line int;
    places int;
    booked int;
begin
    if key is null or not exists (select from bmw.va_patient where ien::text = patientid)
       or not exists (select from bmw.hospital_location where ien::text = clinicid) then
        return '-1';
    end if;
    internal := key::numeric;
    at := fm_timestamp(internal);
    select max(b.slots) into places
    from bmw.bsdx_resource r
    cross join lateral bmw_bsf_sp.bsd_weekaccessblocks(array[r.ien], at, at) b
    where r.hospital_location::text = clinicid and extract(dow from b.starttime) = extract(dow from at)
      and b.starttime::time <= at::time and b.endtime::time > at::time;
    select count(*) into booked from bmw.appointment_2c2_98
    where clinic::text = clinicid and appointment_datetime = internal and status is null;
    if not coalesce(overbook, false) and (
        places is null
        or exists (select from bmw.holiday h join bmw.hospital_location c on c.ien::text = clinicid
                   where h.date_01 = at::date and coalesce(c.schedule_on_holidays, 'N') <> 'Y')) then
        return '-2';
    end if;
    if not coalesce(overbook, false) and booked >= places then
        return '0^The time slot at ' || to_char(at, 'MM/DD/YYYY HH24:MI') || ' is full';
    end if;
    if exists (select from bmw.appointment_2c2_98
               where va_patient::text = patientid and appointment_datetime = internal and status is null) then
        return '0^The patient already has an appointment at ' || to_char(at, 'MM/DD/YYYY HH24:MI');
    end if;
    insert into bmw.appointment_2c2_98 (rowid, va_patient, ien, appointment_datetime, clinic, real_appointment,
                                        purpose_of_visit, data_entry_clerk, date_appt__made, next_ava__appt__indicator)
        values (patientid || '||' || key, patientid::bigint, internal, internal, clinicid::bigint, 1,
                nullif(purposeofvisit, ''), nullif(userid, '')::bigint, current_date, '0')
    on conflict (rowid) do update set clinic = excluded.clinic, status = null, real_appointment = 1,
        purpose_of_visit = excluded.purpose_of_visit, noshowcancelled_by = null, noshowcancel_datetime = null,
        cancellation_reason = null, cancellation_remarks = null, appt__cancelled = null,
        data_entry_clerk = excluded.data_entry_clerk, date_appt__made = current_date, outpatient_encounter = null;
    slot := clinicid || '||' || key;
    insert into bmw.appointment_44c44_001 (rowid, hospital_location, ien, appointment_datetime)
        values (slot, clinicid::bigint, internal, at)
    on conflict (rowid) do nothing;
    select coalesce(max(ien), 0) + 1 into line from bmw.patient_44_001c44_003 where appointment_44c44_001 = slot;
    insert into bmw.patient_44_001c44_003 (rowid, appointment_44c44_001, patient, length_of_appt, other,
                                           data_entry_clerk, date_appointment_made, overbook)
        values (slot || '||' || line, slot, patientid::bigint, appointmentlength, nullif(otherinfo, ''),
                nullif(userid, '')::bigint, localtimestamp(0), case when booked >= coalesce(places, 0) then 'O' end);
    return patientid || '||' || key;
end $$;

-- The patient's booking in the clinic's slot at an internal time, the latest one that is not cancelled.
create function bmw_bsf_sp.bsd_booking(patientid text, clinicid text, appointmenttime text) returns text
    language sql stable as $$
    select p.rowid
    from bmw.appointment_44c44_001 s
    join bmw.patient_44_001c44_003 p on p.appointment_44c44_001 = s.rowid
    where s.hospital_location::text = clinicid and s.ien = bmw_bsf_sp.bsd_appointmentkey(appointmenttime)::numeric
      and p.patient::text = patientid and p.appointment_cancelled is null
    order by p.ien desc
    limit 1 $$;

-- BSD_AddVisitQ(patient, visit time, clinic, provider, appointment time, purpose of visit, clinic stop) (named query
-- AddVisit): checks the patient in (time, when entered, by the session's user) and opens the outpatient encounter of
-- the appointment. Answers the encounter's IEN, or "0^text" when the patient has no standing appointment there.
create function bmw_bsf_sp.bsd_addvisitq(patientid text default null, visittime text default null, clinicid text default null,
                                         providerid text default null, appointmenttime text default null,
                                         purposeofvisit text default null, clinicstopcode text default null)
    returns text
    language plpgsql as $$
declare
    booking text := bmw_bsf_sp.bsd_booking(patientid, clinicid, appointmenttime);
    visit bigint;
begin
    if booking is null or exists (select from bmw.appointment_2c2_98
                                  where va_patient::text = patientid and status is not null
                                    and appointment_datetime = bmw_bsf_sp.bsd_appointmentkey(appointmenttime)::numeric) then
        return '0^The patient has no standing appointment in the clinic at that time';
    end if;
    update bmw.patient_44_001c44_003
       set checkedin = fm_timestamp(bmw_bsf_sp.bsd_appointmentkey(visittime)::numeric), check_in_entered = localtimestamp(0),
           check_in_user = nullif(current_setting('bmw.user_id', true), '')::bigint
     where rowid = booking;
    insert into bmw.outpatient_encounter (patient, datetime_last_edited) values (patientid::bigint, localtimestamp(0))
        returning ien into visit;
    update bmw.appointment_2c2_98 set outpatient_encounter = visit
     where va_patient::text = patientid and appointment_datetime = bmw_bsf_sp.bsd_appointmentkey(appointmenttime)::numeric;
    return visit::text;
end $$;

-- BSD_DeleteVisitQ(patient, check-in time, appointment, clinic, appointment time) (named query DeleteVisit): removes
-- the outpatient encounter the check-in opened. Answers its IEN, or "0^text" when there is none.
create function bmw_bsf_sp.bsd_deletevisitq(patientid text default null, checkintime text default null,
                                            appointmentid text default null, clinicid text default null,
                                            appointmenttime text default null)
    returns text
    language plpgsql as $$
declare
    visit bigint;
begin
    update bmw.appointment_2c2_98 a set outpatient_encounter = null
      from bmw.appointment_2c2_98 old
     where a.rowid = old.rowid and old.va_patient::text = patientid and old.clinic::text = clinicid
       and old.appointment_datetime = bmw_bsf_sp.bsd_appointmentkey(appointmenttime)::numeric
    returning old.outpatient_encounter into visit;
    if visit is null then
        return '0^The appointment has no visit';
    end if;
    delete from bmw.outpatient_encounter where ien = visit;
    return visit::text;
end $$;

-- BSD_SetSchedulingAddHolidayQ("M/d/yyyy", name) (named query SchedulingAddHoliday): adds the holiday; answers its
-- IEN, or "0^text" when the date already is one or is not a date.
create function bmw_bsf_sp.bsd_setschedulingaddholidayq(holidaydate text default null, holidayname text default null)
    returns text
    language plpgsql as $$
declare
    day date;
    added bigint;
begin
    begin
        day := to_date(holidaydate, 'MM/DD/YYYY');
    exception when others then
        return '0^Not a date: ' || coalesce(holidaydate, '');
    end;
    if day is null or exists (select from bmw.holiday where date_01 = day) then
        return '0^' || coalesce(to_char(day, 'MM/DD/YYYY') || ' is already a holiday', 'No date given');
    end if;
    insert into bmw.holiday (date_01, name) values (day, holidayname) returning ien into added;
    return added::text;
end $$;

-- BSD_SetSchedulingRemoveHolidayQ(holiday) (named query SchedulingRemoveHoliday): "1" when removed, "0" when unknown.
create function bmw_bsf_sp.bsd_setschedulingremoveholidayq(holidayid text default null) returns text
    language plpgsql as $$
begin
    delete from bmw.holiday where ien::text = holidayid;
    return case when found then '1' else '0' end;
end $$;
