-- Stand-in for the Caché routines of the ADT module (Caché can't be had; PostgreSQL 15 stands in): the procedures
-- that the ADT named queries (Brinotec.Modules.Adt.Mappings NamedQueries/Adt.hbm.xml) and the setup check call, as PL/pgSQL functions, and
-- the triggers that keep the derived fields of PATIENT MOVEMENT, ROOM-BED and WARD LOCATION the way the mappings
-- read them. Dates arrive as stored internal date strings (3240305.143 = 5 March 2024 14:30). A routine that
-- refuses answers "0^reason" and writes nothing; every argument has a default, as the setup check calls them bare.

-- The timestamp of a stored internal date string; null when empty.
create function bmw_bsf_sp.bdg_timestampq(value text) returns timestamp
    language sql immutable as $$ select public.fm_timestamp(nullif(trim(value), '')::numeric) $$;

-- A pointer argument: null when empty or 0.
create function bmw_bsf_sp.bdg_pointerq(value text) returns bigint
    language sql immutable as $$ select nullif(nullif(trim(value), ''), '0')::bigint $$;

-- The derived fields of one stay: the admission's DISCHARGECHECKOUT_MOVEMENT, its time and LENGTH_OF_STAY, the
-- discharge's WARD_AT_DISCHARGE and TRANSFER_FACILITY_NAME, ROOMBED_NAME of each movement, the discharge date of the
-- stay's V HOSPITALIZATION entry and incomplete chart, and the patient's current admission, movement, room, ward
-- (name), treating specialty and attending physician (those of the patient's open stay, none when there is none).
create function bmw_bsf_sp.bdg_setadmissionq(p_admission bigint, p_patient bigint) returns void
    language plpgsql as $$
declare
    v_discharge bmw.patient_movement;
    v_open bigint;
begin
    select * into v_discharge from bmw.patient_movement
    where admissioncheckin_movement = p_admission and transaction_02 = 3 order by datetime desc, ien desc limit 1;
    update bmw.patient_movement a
    set dischargecheckout_movement = v_discharge.ien,
        dischargecheckout_movement_datetime = v_discharge.datetime,
        length_of_stay = v_discharge.datetime::date - a.datetime::date
    where a.ien = p_admission;
    update bmw.patient_movement d
    set ward_at_discharge = (select w.name from bmw.patient_movement m join bmw.ward_location w on w.ien = m.ward_location
                             where m.admissioncheckin_movement = p_admission and m.transaction_02 in (1, 2) and m.datetime <= d.datetime
                             order by m.datetime desc, m.ien desc limit 1),
        transfer_facility_name = (select f.name from bmw.transfer_facility f where f.ien = d.transfer_facility)
    where d.ien = v_discharge.ien;
    update bmw.patient_movement m
    set roombed_name = (select b.name from bmw.roombed b where b.ien = m.roombed)
    where m.admissioncheckin_movement = p_admission and m.roombed_name is distinct from (select b.name from bmw.roombed b where b.ien = m.roombed);
    update bmw.v_hospitalization h
    set date_of_discharge = v_discharge.datetime::date,
        length_of_stay = v_discharge.datetime::date - (select a.datetime::date from bmw.patient_movement a where a.ien = p_admission),
        discharge_type = v_discharge.type_of_movement,
        transferred_to = v_discharge.transfer_facility
    where h.admission_movement = p_admission and v_discharge.ien is not null;
    update bmw.incomplete_chart c
    set discharge_date = v_discharge.datetime
    where c.link_to_original_event = p_admission::text and v_discharge.ien is not null;

    select a.ien into v_open from bmw.patient_movement a
    where a.patient = p_patient and a.transaction_02 = 1 and a.dischargecheckout_movement is null
    order by a.datetime desc, a.ien desc limit 1;
    update bmw.va_patient v
    set current_admission = v_open,
        current_movement = (select m.ien from bmw.patient_movement m where m.admissioncheckin_movement = v_open
                            order by m.datetime desc, m.ien desc limit 1),
        current_room = (select m.roombed from bmw.patient_movement m where m.admissioncheckin_movement = v_open
                        and m.transaction_02 in (1, 2) order by m.datetime desc, m.ien desc limit 1),
        ward_location = (select w.name from bmw.patient_movement m join bmw.ward_location w on w.ien = m.ward_location
                         where m.admissioncheckin_movement = v_open and m.transaction_02 in (1, 2)
                         order by m.datetime desc, m.ien desc limit 1),
        treating_specialty = coalesce((select m.facility_treating_specialty from bmw.patient_movement m
                                       where m.admissioncheckin_movement = v_open and m.transaction_02 = 6
                                       order by m.datetime desc, m.ien desc limit 1), v.treating_specialty),
        attending_physician = coalesce((select m.attending_physician from bmw.patient_movement m
                                        where m.admissioncheckin_movement = v_open and m.transaction_02 = 6
                                        order by m.datetime desc, m.ien desc limit 1), v.attending_physician)
    where v.ien = p_patient;
end $$;

-- Keeps the derived fields after every change of a movement, whoever writes it (routines or mappings). A discharge
-- edited to or from a death (MAS type 12) sets or clears the patient's date of death, as the discharge and its
-- cancellation do.
create function bmw_bsf_sp.bdg_movementchangedq() returns trigger
    language plpgsql as $$
begin
    if pg_trigger_depth() > 1 then
        return null;
    end if;
    if tg_op = 'UPDATE' and new.transaction_02 = 3 and 12 in (old.mas_movement_type, new.mas_movement_type) then
        update bmw.va_patient v
        set date_of_death = case when new.mas_movement_type = 12 then new.datetime end
        where v.ien = new.patient;
    end if;
    if tg_op <> 'INSERT' and old.admissioncheckin_movement is not null then
        perform bmw_bsf_sp.bdg_setadmissionq(old.admissioncheckin_movement, old.patient);
    end if;
    if tg_op <> 'DELETE' and new.admissioncheckin_movement is not null then
        perform bmw_bsf_sp.bdg_setadmissionq(new.admissioncheckin_movement, new.patient);
    end if;
    return null;
end $$;
create trigger movementchanged after insert or update or delete on bmw.patient_movement
    for each row execute function bmw_bsf_sp.bdg_movementchangedq();

-- The counts of a ward: beds out of service, operating beds, authorized beds (the latest authorization date's
-- beds) and whether the ward itself is out of service today.
create function bmw_bsf_sp.bdg_setwardcountsq(ward bigint) returns void
    language plpgsql as $$
begin
    update bmw.ward_location w
    set beds_outofservice = c.outofservice,
        operating_beds = c.beds - c.outofservice,
        authorized_beds = coalesce((select sum(a.number_of_beds) from bmw.authorization_date_9009016_5c9009016_52 a
                                    where a.garralin_ward_definition = w.ien
                                      and a.authorization_date = (select max(x.authorization_date) from bmw.authorization_date_9009016_5c9009016_52 x
                                                                  where x.garralin_ward_definition = w.ien and x.authorization_date <= current_date)), 0),
        currently_outofservice = case when exists (select from bmw.outofservice_date_42c42_08 o
                                                   where o.ward_location = w.ien and o.outofservice_dates <= current_date
                                                     and (o.return_to_service_date is null or o.return_to_service_date > current_date))
                                      then '1' else '0' end
    from (select count(*) as beds, count(*) filter (where b.currently_outofservice = '1') as outofservice
          from bmw.wards_which_can_assign_405_4c405_41 l join bmw.roombed b on b.ien = l.roombed
          where l.wards_which_can_assign = ward) c
    where w.ien = ward;
end $$;

-- A bed is out of service from an out-of-service date on, until its return-to-service date.
create function bmw_bsf_sp.bdg_setbedoutofserviceq(bed bigint) returns void
    language plpgsql as $$
begin
    update bmw.roombed b
    set currently_outofservice = case when exists (select from bmw.outofservice_date_405_4c405_42 o
                                                   where o.roombed = b.ien and o.outofservice_date <= current_date
                                                     and (o.return_to_service_date is null or o.return_to_service_date > current_date))
                                      then '1' else '0' end
    where b.ien = bed;
    perform bmw_bsf_sp.bdg_setwardcountsq(l.wards_which_can_assign)
    from bmw.wards_which_can_assign_405_4c405_41 l where l.roombed = bed;
end $$;

create function bmw_bsf_sp.bdg_bedchangedq() returns trigger
    language plpgsql as $$
begin
    if tg_table_name = 'outofservice_date_405_4c405_42' then
        perform bmw_bsf_sp.bdg_setbedoutofserviceq(r.roombed) from (select old.roombed where tg_op <> 'INSERT'
                                                                   union select new.roombed where tg_op <> 'DELETE') r;
    elsif tg_table_name = 'wards_which_can_assign_405_4c405_41' then
        perform bmw_bsf_sp.bdg_setwardcountsq(r.ward) from (select old.wards_which_can_assign as ward where tg_op <> 'INSERT'
                                                           union select new.wards_which_can_assign where tg_op <> 'DELETE') r;
    else
        perform bmw_bsf_sp.bdg_setwardcountsq(r.ward) from (select old.garralin_ward_definition as ward where tg_op <> 'INSERT'
                                                           union select new.garralin_ward_definition where tg_op <> 'DELETE') r;
    end if;
    return null;
end $$;
create trigger bedchanged after insert or update or delete on bmw.outofservice_date_405_4c405_42
    for each row execute function bmw_bsf_sp.bdg_bedchangedq();
create trigger bedchanged after insert or update or delete on bmw.wards_which_can_assign_405_4c405_41
    for each row execute function bmw_bsf_sp.bdg_bedchangedq();
create trigger bedchanged after insert or update or delete on bmw.authorization_date_9009016_5c9009016_52
    for each row execute function bmw_bsf_sp.bdg_bedchangedq();

-- The ward's Beds collection inserts its links without ROWID: number them "bed||n" under the bed.
create function bmw_bsf_sp.bdg_setwardlinkidq() returns trigger
    language plpgsql as $$
begin
    if new.rowid is null then
        new.rowid := new.roombed || '||' || (select coalesce(max(l.ien), 0) + 1 from bmw.wards_which_can_assign_405_4c405_41 l
                                            where l.roombed = new.roombed);
    end if;
    return new;
end $$;
create trigger setrowid before insert on bmw.wards_which_can_assign_405_4c405_41
    for each row execute function bmw_bsf_sp.bdg_setwardlinkidq();

-- The open admission of a stay, or null when it is unknown, another patient's or discharged.
create function bmw_bsf_sp.bdg_openadmissionq(p_patient bigint, p_admission bigint) returns bmw.patient_movement
    language sql stable as $$
    select * from bmw.patient_movement
    where ien = p_admission and transaction_02 = 1 and patient = p_patient and dischargecheckout_movement is null $$;

-- PROVIDER_NAME of an incomplete chart's deficiency is the provider's name (NEW PERSON), as the chart search reads it;
-- a provider not on file (yet) keeps the name given.
create function bmw_bsf_sp.bdg_setprovidernameq() returns trigger
    language plpgsql as $$
begin
    new.provider_name := coalesce((select p.name from bmw.new_person p where p.ien = new.provider), new.provider_name);
    return new;
end $$;
create trigger setprovidername before insert or update of provider on bmw.provider_9009016_1c9009016_11
    for each row execute function bmw_bsf_sp.bdg_setprovidernameq();

-- Why a ward and bed can't take the patient, or null when they can. The bed must be one the ward can assign, in
-- service, and not the current bed of another patient's open stay.
create function bmw_bsf_sp.bdg_wardbederrorq(p_patient bigint, p_ward bigint, p_bed bigint) returns text
    language plpgsql stable as $$
begin
    if p_ward is null then
        return '0^A ward location is required.';
    elsif not exists (select from bmw.ward_location where ien = p_ward) then
        return '0^Ward location ' || p_ward || ' not found.';
    elsif exists (select from bmw.garralin_ward_definition where ien = p_ward and inactive = 'I') then
        return '0^Ward location is inactive.';
    elsif p_bed is null then
        return null;
    elsif not exists (select from bmw.roombed where ien = p_bed) then
        return '0^Room-bed ' || p_bed || ' not found.';
    elsif not exists (select from bmw.wards_which_can_assign_405_4c405_41 where roombed = p_bed and wards_which_can_assign = p_ward) then
        return '0^Room-bed is not assigned to this ward.';
    elsif exists (select from bmw.roombed where ien = p_bed and currently_outofservice = '1') then
        return '0^Room-bed is out of service.';
    elsif exists (select from bmw.current_inpatient_admission c where c.current_room_bed = p_bed and c.patient is distinct from p_patient) then
        return '0^Room-bed is occupied.';
    end if;
    return null;
end $$;

-- The facility movement type the code uses for a MAS movement type (4 interward transfer, 20 provider/specialty).
create function bmw_bsf_sp.bdg_movementtypeq(mastype bigint) returns bmw.facility_movement_type
    language sql stable as $$
    select * from bmw.facility_movement_type where movement_type = mastype order by ien limit 1 $$;

-- BDG_SetPatientAdmissionQ (AdmitMovement): admits the patient. Writes the admission movement (transaction 1,
-- ADMISSIONCHECKIN_MOVEMENT its own IEN) and its provider/specialty movement (transaction 6, same time, related to
-- the admission), and makes it the patient's current admission, movement and room. The transfer facility comes by
-- its NAME (the admit screen sends the name). Answers the admission IEN.
create function bmw_bsf_sp.bdg_setpatientadmissionq(
    p_user text default null, p_facility text default null, p_patient text default null, p_date text default null,
    p_shortdx text default null, p_ward text default null, p_room text default null, p_source text default null,
    p_movementtype text default null, p_specialty text default null, p_admitting text default null,
    p_attending text default null, p_admissiontype text default null, p_condition text default null,
    p_excludedir text default null, p_referring text default null, p_transferfacility text default null,
    p_diagnosis text default null) returns text
    language plpgsql as $$
declare
    v_patient bigint := bmw_bsf_sp.bdg_pointerq(p_patient);
    v_ward bigint := bmw_bsf_sp.bdg_pointerq(p_ward);
    v_bed bigint := bmw_bsf_sp.bdg_pointerq(p_room);
    v_admitted timestamp := bmw_bsf_sp.bdg_timestampq(p_date);
    v_userien bigint := bmw_bsf_sp.bdg_pointerq(p_user);
    v_movementtype bmw.facility_movement_type;
    v_change bmw.facility_movement_type := bmw_bsf_sp.bdg_movementtypeq(20);
    v_transferfacility bigint := (select f.ien from bmw.transfer_facility f where f.name = p_transferfacility order by f.ien limit 1);
    v_error text;
    v_admission bigint;
begin
    select * into v_movementtype from bmw.facility_movement_type where ien = bmw_bsf_sp.bdg_pointerq(p_movementtype);
    if v_patient is null or not exists (select from bmw.va_patient where ien = v_patient) then
        return '0^Patient not found.';
    elsif v_admitted is null then
        return '0^The admission date/time is required.';
    elsif exists (select from bmw.va_patient where ien = v_patient and date_of_death is not null) then
        return '0^Patient is deceased.';
    elsif exists (select from bmw.patient_movement where patient = v_patient and transaction_02 = 1
                  and dischargecheckout_movement is null) then
        return '0^Patient is currently admitted.';
    elsif exists (select from bmw.patient_movement where patient = v_patient and transaction_02 = 3
                  and datetime >= v_admitted) then
        return '0^The admission date/time is before the previous discharge.';
    elsif v_movementtype.ien is null or v_movementtype.transaction_type <> 1 then
        return '0^An admission movement type is required.';
    elsif bmw_bsf_sp.bdg_pointerq(p_specialty) is null then
        return '0^A facility treating specialty is required.';
    elsif nullif(p_transferfacility, '') is not null and v_transferfacility is null then
        return '0^Transfer facility ' || p_transferfacility || ' not found.';
    end if;
    v_error := bmw_bsf_sp.bdg_wardbederrorq(v_patient, v_ward, v_bed);
    if v_error is not null then
        return v_error;
    end if;

    insert into bmw.patient_movement (datetime, transaction_02, patient, type_of_movement, mas_movement_type, ward_location,
                                      roombed, diagnosis_short, diagnosis, admission_sourceub04, admission_typeub04,
                                      transfer_facility, scheduled_admission, facility_directory_exclusion,
                                      facility_directory_time_stamp, facility_directory_user, asih_sequence, entered_by,
                                      entered_on, last_edited_by, last_edited_on)
    values (v_admitted, 1, v_patient, v_movementtype.ien, v_movementtype.movement_type, v_ward, v_bed, nullif(p_shortdx, ''),
            nullif(p_diagnosis, ''), bmw_bsf_sp.bdg_pointerq(p_source), nullif(p_admissiontype, ''),
            v_transferfacility, '0', case when p_excludedir = '1' then '1' else '0' end,
            localtimestamp(0), v_userien, 0, v_userien, localtimestamp(0), v_userien, localtimestamp(0))
    returning ien into v_admission;
    update bmw.patient_movement set admissioncheckin_movement = v_admission where ien = v_admission;

    insert into bmw.patient_movement (datetime, transaction_02, patient, type_of_movement, mas_movement_type,
                                      admissioncheckin_movement, related_physical_movement, facility_treating_specialty,
                                      attending_physician, primary_physician, admitting_provider, referring_provider,
                                      asih_sequence, entered_by, entered_on, last_edited_by, last_edited_on)
    values (v_admitted, 6, v_patient, v_change.ien, v_change.movement_type, v_admission, v_admission, bmw_bsf_sp.bdg_pointerq(p_specialty),
            bmw_bsf_sp.bdg_pointerq(p_attending), bmw_bsf_sp.bdg_pointerq(p_attending), bmw_bsf_sp.bdg_pointerq(p_admitting),
            nullif(p_referring, ''), 0, v_userien, localtimestamp(0), v_userien, localtimestamp(0));

    update bmw.va_patient v
    set condition = coalesce(nullif(p_condition, ''), v.condition),
        provider = bmw_bsf_sp.bdg_pointerq(p_admitting)
    where v.ien = v_patient;
    return v_admission::text;
end $$;

-- BDG_SetPatientTransferQ (TransferMovement): moves an admitted patient to another ward and bed (transaction 2,
-- MAS type 4) and makes that the current movement and room. Answers the admission IEN.
create function bmw_bsf_sp.bdg_setpatienttransferq(
    p_user text default null, p_facility text default null, p_patient text default null, p_date text default null,
    p_ward text default null, p_room text default null, p_admission text default null) returns text
    language plpgsql as $$
declare
    v_patient bigint := bmw_bsf_sp.bdg_pointerq(p_patient);
    v_ward bigint := bmw_bsf_sp.bdg_pointerq(p_ward);
    v_bed bigint := bmw_bsf_sp.bdg_pointerq(p_room);
    v_moved timestamp := bmw_bsf_sp.bdg_timestampq(p_date);
    v_userien bigint := bmw_bsf_sp.bdg_pointerq(p_user);
    v_admission bmw.patient_movement := bmw_bsf_sp.bdg_openadmissionq(v_patient, bmw_bsf_sp.bdg_pointerq(p_admission));
    v_transfer bmw.facility_movement_type := bmw_bsf_sp.bdg_movementtypeq(4);
    v_error text;
    v_movement bigint;
begin
    if v_admission.ien is null then
        return '0^No open admission ' || coalesce(p_admission, '') || ' for this patient.';
    elsif v_moved is null or v_moved < v_admission.datetime then
        return '0^The transfer date/time is before the admission.';
    end if;
    v_error := bmw_bsf_sp.bdg_wardbederrorq(v_patient, v_ward, v_bed);
    if v_error is not null then
        return v_error;
    end if;
    insert into bmw.patient_movement (datetime, transaction_02, patient, type_of_movement, mas_movement_type, ward_location,
                                      roombed, admissioncheckin_movement, asih_sequence, entered_by, entered_on,
                                      last_edited_by, last_edited_on)
    values (v_moved, 2, v_patient, v_transfer.ien, v_transfer.movement_type, v_ward, v_bed, v_admission.ien, 0, v_userien, localtimestamp(0),
            v_userien, localtimestamp(0))
    returning ien into v_movement;
    return v_admission.ien::text;
end $$;

-- BDG_SetPatientSpecialtyTransferQ (SpecialtyTransferMovement): changes the treating specialty and/or attending
-- physician of an admitted patient (transaction 6, MAS type 20), related to the physical movement it is made with (the
-- ward transfer of the same time; none for a change of its own); an empty specialty or physician keeps the current one.
-- Answers the new movement's IEN.
create function bmw_bsf_sp.bdg_setpatientspecialtytransferq(
    p_user text default null, p_facility text default null, p_patient text default null, p_date text default null,
    p_specialty text default null, p_attending text default null, p_diagnosis text default null,
    p_admission text default null) returns text
    language plpgsql as $$
declare
    v_patient bigint := bmw_bsf_sp.bdg_pointerq(p_patient);
    v_moved timestamp := bmw_bsf_sp.bdg_timestampq(p_date);
    v_userien bigint := bmw_bsf_sp.bdg_pointerq(p_user);
    v_admission bmw.patient_movement := bmw_bsf_sp.bdg_openadmissionq(v_patient, bmw_bsf_sp.bdg_pointerq(p_admission));
    v_change bmw.facility_movement_type := bmw_bsf_sp.bdg_movementtypeq(20);
    v_current bmw.patient_movement;
    v_movement bigint;
begin
    if v_admission.ien is null then
        return '0^No open admission ' || coalesce(p_admission, '') || ' for this patient.';
    elsif v_moved is null or v_moved < v_admission.datetime then
        return '0^The specialty transfer date/time is before the admission.';
    elsif bmw_bsf_sp.bdg_pointerq(p_specialty) is null and bmw_bsf_sp.bdg_pointerq(p_attending) is null then
        return '0^A treating specialty or an attending physician is required.';
    end if;
    select * into v_current from bmw.patient_movement
    where admissioncheckin_movement = v_admission.ien and transaction_02 = 6 and datetime <= v_moved
    order by datetime desc, ien desc limit 1;
    insert into bmw.patient_movement (datetime, transaction_02, patient, type_of_movement, mas_movement_type,
                                      admissioncheckin_movement, related_physical_movement, facility_treating_specialty,
                                      attending_physician, primary_physician, diagnosis, asih_sequence, entered_by,
                                      entered_on, last_edited_by, last_edited_on)
    values (v_moved, 6, v_patient, v_change.ien, v_change.movement_type, v_admission.ien,
            (select m.ien from bmw.patient_movement m where m.admissioncheckin_movement = v_admission.ien and m.transaction_02 = 2
             and m.datetime = v_moved order by m.ien desc limit 1),
            coalesce(bmw_bsf_sp.bdg_pointerq(p_specialty), v_current.facility_treating_specialty),
            coalesce(bmw_bsf_sp.bdg_pointerq(p_attending), v_current.attending_physician),
            coalesce(bmw_bsf_sp.bdg_pointerq(p_attending), v_current.attending_physician),
            nullif(p_diagnosis, ''), 0, v_userien, localtimestamp(0), v_userien, localtimestamp(0))
    returning ien into v_movement;
    return v_movement::text;
end $$;

-- BDG_SetPatientMovementDischargeQ (DischargePatientMovement): discharges an admitted patient (transaction 3) with
-- the type of discharge given by its GARRALIN CODE (a discharge facility movement type's, as the discharge popup sends
-- it), on the current ward. The patient has no current admission, movement or room afterwards; a death movement (MAS
-- type 12) records the date of death. The stay gets its V HOSPITALIZATION entry and, when the division's ADT parameters
-- ask for it (the default), its incomplete chart. isReAdmit is accepted; a readmission is the next admission. Answers
-- the discharge movement's IEN.
create function bmw_bsf_sp.bdg_setpatientmovementdischargeq(
    p_patient text default null, p_date text default null, p_status bigint default null, p_type text default null,
    p_transferfacility bigint default null, p_user text default null, p_facility text default null,
    p_admission text default null, p_readmit boolean default null) returns text
    language plpgsql as $$
declare
    v_patient bigint := bmw_bsf_sp.bdg_pointerq(p_patient);
    v_discharged timestamp := bmw_bsf_sp.bdg_timestampq(p_date);
    v_userien bigint := bmw_bsf_sp.bdg_pointerq(p_user);
    v_admission bmw.patient_movement := bmw_bsf_sp.bdg_openadmissionq(v_patient, bmw_bsf_sp.bdg_pointerq(p_admission));
    v_movementtype bmw.facility_movement_type;
    v_ward bigint;
    v_specialty bigint;
    v_movement bigint;
begin
    select * into v_movementtype from bmw.facility_movement_type
    where transaction_type = 3 and garralin_code = p_type order by ien limit 1;
    if v_admission.ien is null then
        return '0^No open admission ' || coalesce(p_admission, '') || ' for this patient.';
    elsif v_movementtype.ien is null then
        return '0^A discharge movement type is required.';
    elsif v_discharged is null or exists (select from bmw.patient_movement where admissioncheckin_movement = v_admission.ien
                                        and datetime > v_discharged) then
        return '0^The discharge date/time is before the last movement of the stay.';
    end if;
    select m.ward_location into v_ward from bmw.patient_movement m
    where m.admissioncheckin_movement = v_admission.ien and m.transaction_02 in (1, 2) order by m.datetime desc, m.ien desc limit 1;
    select m.facility_treating_specialty into v_specialty from bmw.patient_movement m
    where m.admissioncheckin_movement = v_admission.ien and m.transaction_02 = 6 order by m.datetime desc, m.ien desc limit 1;
    insert into bmw.patient_movement (datetime, transaction_02, patient, type_of_movement, mas_movement_type, ward_location,
                                      admissioncheckin_movement, discharge_statusub04, transfer_facility, asih_sequence,
                                      entered_by, entered_on, last_edited_by, last_edited_on)
    values (v_discharged, 3, v_patient, v_movementtype.ien, v_movementtype.movement_type, v_ward, v_admission.ien,
            nullif(p_status, 0), nullif(p_transferfacility, 0), 0, v_userien, localtimestamp(0), v_userien, localtimestamp(0))
    returning ien into v_movement;

    update bmw.va_patient v
    set date_of_death = case when v_movementtype.movement_type = 12 then v_discharged else v.date_of_death end
    where v.ien = v_patient;

    insert into bmw.v_hospitalization (patient_name, date_of_discharge, length_of_stay, admitting_service, discharge_service,
                                       admission_type, discharge_type, transferred_to, admission_typeub92,
                                       admission_sourceub92, discharge_statusub92, admission_movement)
    values (v_patient, v_discharged::date, v_discharged::date - v_admission.datetime::date,
            (select m.facility_treating_specialty from bmw.patient_movement m where m.admissioncheckin_movement = v_admission.ien
             and m.transaction_02 = 6 order by m.datetime, m.ien limit 1),
            v_specialty, v_admission.type_of_movement, v_movementtype.ien, nullif(p_transferfacility, 0), v_admission.admission_typeub04,
            v_admission.admission_sourceub04, (select s.code from bmw.patient_status_code_nubc s where s.ien = p_status), v_admission.ien);

    if coalesce((select p.create_ic_at_discharge from bmw.garralin_adt_parameters p
                 join bmw.medical_center_division d on d.ien = p.name
                 join bmw.ward_location w on w.division = d.ien
                 where w.ien = v_ward order by p.ien limit 1), '1') = '1' then
        insert into bmw.incomplete_chart (patient, discharge_date, begin_date, location, discharge_ward, service, type_of_visit,
                                          link_to_original_event)
        values (v_patient, v_discharged, v_admission.datetime::date, bmw_bsf_sp.bdg_pointerq(p_facility),
                (select w.name from bmw.ward_location w where w.ien = v_ward), v_specialty, 'H', v_admission.ien::text);
    end if;
    return v_movement::text;
end $$;

-- BMW_BDG_SP_CancelMovementQ (CancelMovement): transaction 1 deletes the open admission with all its movements and
-- clears the patient's current stay; transaction 3 deletes the discharge of the patient's latest stay and makes the
-- stay current again (refused when the bed has been taken or a later stay exists). Answers the admission IEN, or 0.
create function bmw.bmw_bdg_sp_cancelmovementq(
    p_patient text default null, p_date text default null, p_transaction integer default null,
    p_admission text default null) returns text
    language plpgsql as $$
declare
    v_patient bigint := bmw_bsf_sp.bdg_pointerq(p_patient);
    v_admission bmw.patient_movement;
    v_discharge bmw.patient_movement;
    v_physical bmw.patient_movement;
begin
    select * into v_admission from bmw.patient_movement
    where ien = bmw_bsf_sp.bdg_pointerq(p_admission) and transaction_02 = 1 and patient = v_patient;
    if v_admission.ien is null then
        return '0';
    end if;
    if p_transaction = 1 then
        if v_admission.dischargecheckout_movement is not null then
            return '0';
        end if;
        delete from bmw.patient_movement where admissioncheckin_movement = v_admission.ien;
        return v_admission.ien::text;
    elsif p_transaction = 3 then
        select * into v_discharge from bmw.patient_movement where ien = v_admission.dischargecheckout_movement;
        if v_discharge.ien is null or exists (select from bmw.patient_movement where patient = v_patient
                                            and transaction_02 = 1 and datetime > v_admission.datetime) then
            return '0';
        end if;
        select * into v_physical from bmw.patient_movement
        where admissioncheckin_movement = v_admission.ien and transaction_02 in (1, 2) order by datetime desc, ien desc limit 1;
        if v_physical.roombed is not null and exists (select from bmw.current_inpatient_admission c
                                                    where c.current_room_bed = v_physical.roombed) then
            return '0';
        end if;
        delete from bmw.patient_movement where ien = v_discharge.ien;
        delete from bmw.v_hospitalization where admission_movement = v_admission.ien;
        delete from bmw.incomplete_chart c
        where c.link_to_original_event = v_admission.ien::text
          and not exists (select from bmw.provider_9009016_1c9009016_11 p where p.incomplete_chart = c.ien);
        update bmw.va_patient v
        set date_of_death = case when v_discharge.mas_movement_type = 12 then null else v.date_of_death end
        where v.ien = v_patient;
        return v_admission.ien::text;
    end if;
    return '0';
end $$;

-- BMW_BDG_SP_EditMovementQ (UpdatePatientMovement): edits an admission (time, sources, type, ward, bed, diagnoses,
-- directory exclusion) and its provider/specialty movement (time, specialty, admitting, attending and primary
-- physician, referring provider). Answers the admission IEN.
create function bmw.bmw_bdg_sp_editmovementq(
    p_patient text default null, p_admission text default null, p_diagnosis text default null, p_date text default null,
    p_source text default null, p_admissiontype text default null, p_ward text default null, p_room text default null,
    p_specialty text default null, p_admitting text default null, p_referring text default null,
    p_attending text default null, p_excludedir text default null, p_shortdx text default null,
    p_movementtype text default null, p_user text default null, p_facility text default null) returns text
    language plpgsql as $$
declare
    v_patient bigint := bmw_bsf_sp.bdg_pointerq(p_patient);
    v_ward bigint := bmw_bsf_sp.bdg_pointerq(p_ward);
    v_bed bigint := bmw_bsf_sp.bdg_pointerq(p_room);
    v_admitted timestamp := bmw_bsf_sp.bdg_timestampq(p_date);
    v_userien bigint := bmw_bsf_sp.bdg_pointerq(p_user);
    v_admission bmw.patient_movement;
    v_movementtype bmw.facility_movement_type;
    v_error text;
begin
    select * into v_admission from bmw.patient_movement
    where ien = bmw_bsf_sp.bdg_pointerq(p_admission) and transaction_02 = 1 and patient = v_patient;
    select * into v_movementtype from bmw.facility_movement_type where ien = bmw_bsf_sp.bdg_pointerq(p_movementtype);
    if v_admission.ien is null then
        return '0^Admission ' || coalesce(p_admission, '') || ' not found for this patient.';
    elsif v_admitted is null then
        return '0^The admission date/time is required.';
    elsif exists (select from bmw.patient_movement m where m.admissioncheckin_movement = v_admission.ien
                  and m.datetime <> v_admission.datetime and m.datetime < v_admitted) then
        return '0^The admission date/time is after a later movement of the stay.';
    elsif v_movementtype.ien is not null and v_movementtype.transaction_type <> 1 then
        return '0^An admission movement type is required.';
    end if;
    if v_ward is not null and (v_ward is distinct from v_admission.ward_location or v_bed is distinct from v_admission.roombed) then
        v_error := bmw_bsf_sp.bdg_wardbederrorq(v_patient, v_ward, v_bed);
        if v_error is not null then
            return v_error;
        end if;
    end if;
    update bmw.patient_movement m
    set datetime = v_admitted
    where m.admissioncheckin_movement = v_admission.ien and m.transaction_02 = 6 and m.related_physical_movement = v_admission.ien
      and m.datetime = v_admission.datetime;
    update bmw.patient_movement m
    set facility_treating_specialty = coalesce(bmw_bsf_sp.bdg_pointerq(p_specialty), m.facility_treating_specialty),
        admitting_provider = coalesce(bmw_bsf_sp.bdg_pointerq(p_admitting), m.admitting_provider),
        attending_physician = coalesce(bmw_bsf_sp.bdg_pointerq(p_attending), m.attending_physician),
        primary_physician = coalesce(bmw_bsf_sp.bdg_pointerq(p_attending), m.primary_physician),
        referring_provider = nullif(p_referring, ''),
        last_edited_by = v_userien, last_edited_on = localtimestamp(0)
    where m.ien = (select c.ien from bmw.patient_movement c where c.admissioncheckin_movement = v_admission.ien and c.transaction_02 = 6
                   and c.related_physical_movement = v_admission.ien order by c.datetime, c.ien limit 1);
    update bmw.patient_movement m
    set datetime = v_admitted,
        diagnosis = nullif(p_diagnosis, ''),
        diagnosis_short = nullif(p_shortdx, ''),
        admission_sourceub04 = bmw_bsf_sp.bdg_pointerq(p_source),
        admission_typeub04 = nullif(p_admissiontype, ''),
        ward_location = coalesce(v_ward, m.ward_location),
        roombed = case when v_ward is null then m.roombed else v_bed end,
        type_of_movement = coalesce(v_movementtype.ien, m.type_of_movement),
        mas_movement_type = coalesce(v_movementtype.movement_type, m.mas_movement_type),
        facility_directory_exclusion = case when p_excludedir = '1' then '1' else '0' end,
        last_edited_by = v_userien, last_edited_on = localtimestamp(0)
    where m.ien = v_admission.ien;
    return v_admission.ien::text;
end $$;

-- GetIsReAdmitCheck(facility, facility movement type): "1" when a discharge of that type may be followed at once by
-- a readmission (a discharge that is neither a death nor a transfer out), else "0".
create function bmw_bsf_sp.bdg_getisreadmitcheckq(p_facility text default null, p_type text default null) returns text
    language sql stable as $$
    select case when exists (select from bmw.facility_movement_type t where t.ien = bmw_bsf_sp.bdg_pointerq(p_type)
                             and t.transaction_type = 3 and t.movement_type not in (12, 10)) then '1' else '0' end $$;

-- AG_GetIncompleteChartStatisticsCountQ(from, to, facility), dates "Mon dd, yyyy": one row a month of the range,
-- "yyyy-mm-01~DS:discharged~CD:coded~NC:not coded~EX:exported~ER:errors", over the facility's incomplete charts
-- (not deleted) by discharge date; a chart is coded once DATE_CHART_CODED is set, exported once DATE_BILLED is, and in
-- error when it was exported without being coded.
create function bmw_bsf_sp.ag_getincompletechartstatisticscountq(p_from text default null, p_to text default null,
                                                                  p_facility text default null)
    returns table (result text)
    language sql stable as $$
    select to_char(m, 'YYYY-MM-DD') || '~DS:' || count(c.ien) || '~CD:' || count(c.date_chart_coded)
           || '~NC:' || (count(c.ien) - count(c.date_chart_coded)) || '~EX:' || count(c.date_billed)
           || '~ER:' || count(c.date_billed) filter (where c.date_chart_coded is null)
    from generate_series(date_trunc('month', to_date(p_from, 'Mon DD, YYYY')), to_date(p_to, 'Mon DD, YYYY'), interval '1 month') m
    left join bmw.incomplete_chart c on date_trunc('month', c.discharge_date) = m and c.delete_date is null
         and (nullif(p_facility, '') is null or c.location = p_facility::bigint)
    group by m
    order by m $$;

-- BDG_GetRangeOfMonthCensusQ(from, to, facility) ('Mar 01, 2024'): Part III of the inpatient services reports, one
-- row a month of the range: the facility's authorized and operating beds, its patient days from the ward census, and
-- the occupancy (patient days over operating beds times days, in percent).
create function bmw_bsf_sp.bdg_getrangeofmonthcensusq(p_from text default null, p_to text default null, p_facility text default null)
    returns table (month text, authorized_beds integer, operating_beds integer, patient_days integer, occupancy numeric)
    language plpgsql stable as $$
begin
    return query
    select to_char(m, 'Mon YYYY'), b.authorized::integer, b.operating::integer, coalesce(c.days, 0)::integer,
           round(coalesce(c.days, 0) * 100.0 / nullif(b.operating * extract(day from m + interval '1 month' - interval '1 day'), 0), 2)
    from generate_series(date_trunc('month', to_date(p_from, 'Mon DD, YYYY')), to_date(p_to, 'Mon DD, YYYY'), interval '1 month') m
    cross join (select coalesce(sum(w.authorized_beds), 0) as authorized, coalesce(sum(w.operating_beds), 0) as operating
                from bmw.ward_location w join bmw.medical_center_division d on d.ien = w.division
                where d.institution_file_pointer::text = p_facility) b
    left join lateral (select sum(c.patients_remaining + c.one_day_patients) as days
                       from bmw.census_date_9009016_2c9009016_21 c
                       join bmw.ward_location w on w.ien = c.adt_censusward
                       join bmw.medical_center_division d on d.ien = w.division
                       where d.institution_file_pointer::text = p_facility
                         and c.census_date >= m and c.census_date < m + interval '1 month') c on true
    order by m;
end $$;

-- BDG_GetAdsReportQ(date, facility) ('Mar 01, 2024'): the movements of the day at the facility's wards, a row each:
-- the transaction (1 admission, 2 transfer, 3 discharge), the patient, the ward and the time.
create function bmw_bsf_sp.bdg_getadsreportq(p_date text default null, p_facility text default null)
    returns table (transaction bigint, patient varchar, ward varchar, datetime timestamp)
    language sql stable as $$
    select m.transaction_02, p.name, w.name, m.datetime
    from bmw.patient_movement m
    join bmw.va_patient p on p.ien = m.patient
    join bmw.ward_location w on w.ien = m.ward_location
    join bmw.medical_center_division d on d.ien = w.division
    where m.datetime::date = to_date(p_date, 'Mon DD, YYYY') and d.institution_file_pointer::text = p_facility
    order by m.datetime, m.ien $$;
