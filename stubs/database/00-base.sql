-- Stand-in for the Caché namespace's base (Caché can't be had; PostgreSQL 15 stands in): the schemas the code
-- names, the Caché SQL functions it calls (nvl, DateDiff), the Core routines and the %Dictionary catalog that
-- the setup check reads. Loaded first by start.sh as the database owner; the module files follow (README.md).

create schema bmw;              -- default schema of the mappings (DefaultSchema("BMW"))
create schema bmw_bsf_vw;       -- application views
create schema bmw_bsf_sp;       -- routines called as BMW_BSF_SP.X(...)
create schema bmw_quasalor_vw;  -- benefit coordinator views
create schema bmw_cc_bma_vw;    -- patient flag views
create schema dictionary;       -- Caché's %Dictionary class catalog (the provider stand-in reads %Dictionary.X here)

-- A row lock waited for longer than Caché's SQL lock timeout (10 s) fails with SQLSTATE 55P03, which
-- NHibernate.Cache.Extensions turns into RowLockingException.
do $$ begin execute format('alter database %I set lock_timeout = %L', current_database(), '10s'); end $$;

-- NVL(a, b): a unless it is null.
create function public.nvl(value anycompatible, replacement anycompatible) returns anycompatible
    language sql immutable as $$ select coalesce(value, replacement) $$;

-- DATEDIFF(datepart, start, end): the number of datepart boundaries crossed from start to end. The result is
-- numeric, so that a division by it keeps its fraction as Caché's division does.
create function public.datediff(datepart text, startdate timestamptz, enddate timestamptz) returns numeric
    language sql stable as $$
    select case lower(datepart)
        when 'yy' then date_part('year', enddate) - date_part('year', startdate)
        when 'yyyy' then date_part('year', enddate) - date_part('year', startdate)
        when 'qq' then (date_part('year', enddate) - date_part('year', startdate)) * 4
                       + date_part('quarter', enddate) - date_part('quarter', startdate)
        when 'q' then (date_part('year', enddate) - date_part('year', startdate)) * 4
                      + date_part('quarter', enddate) - date_part('quarter', startdate)
        when 'mm' then (date_part('year', enddate) - date_part('year', startdate)) * 12
                       + date_part('month', enddate) - date_part('month', startdate)
        when 'm' then (date_part('year', enddate) - date_part('year', startdate)) * 12
                      + date_part('month', enddate) - date_part('month', startdate)
        when 'wk' then ((enddate::date - date_part('dow', enddate)::int) - (startdate::date - date_part('dow', startdate)::int)) / 7
        when 'ww' then ((enddate::date - date_part('dow', enddate)::int) - (startdate::date - date_part('dow', startdate)::int)) / 7
        when 'hh' then floor(date_part('epoch', date_trunc('hour', enddate) - date_trunc('hour', startdate)) / 3600)
        when 'mi' then floor(date_part('epoch', date_trunc('minute', enddate) - date_trunc('minute', startdate)) / 60)
        when 'n' then floor(date_part('epoch', date_trunc('minute', enddate) - date_trunc('minute', startdate)) / 60)
        when 'ss' then floor(date_part('epoch', date_trunc('second', enddate) - date_trunc('second', startdate)))
        when 's' then floor(date_part('epoch', date_trunc('second', enddate) - date_trunc('second', startdate)))
        when 'ms' then floor(date_part('epoch', enddate - startdate) * 1000)
        else enddate::date - startdate::date  -- dd, d, dy, y: days
    end::numeric $$;

-- The stored internal date, YYYMMDD.HHMMSS with YYY = year - 1700 (e.g. 3240115.143, no trailing zeros), and back.
create function public.fm_date(value timestamp) returns numeric
    language sql immutable as $$
    select trim_scale(((date_part('year', value) - 1700) * 10000 + date_part('month', value) * 100 + date_part('day', value))::numeric
           + (date_part('hour', value) * 10000 + date_part('minute', value) * 100 + floor(date_part('second', value)))::numeric / 1000000) $$;

create function public.fm_timestamp(value numeric) returns timestamp
    language sql immutable as $$
    select make_timestamp(floor(value / 10000)::int + 1700, greatest(floor(value / 100)::int % 100, 1), greatest(floor(value)::int % 100, 1),
                          floor((value % 1) * 100)::int, floor((value % 1) * 10000)::int % 100, floor((value % 1) * 1000000)::int % 100) $$;

-- Core_SetSessionVariablesQ(user, facility): the user and division of this connection, read by the routines
-- and views as current_setting('bmw.user_id', true) and current_setting('bmw.facility_id', true).
create function bmw_bsf_sp.core_setsessionvariablesq(userid text, facilityid text) returns text
    language plpgsql as $$
begin
    perform set_config('bmw.user_id', coalesce(userid, ''), false);
    perform set_config('bmw.facility_id', coalesce(facilityid, ''), false);
    return '1';
end $$;

-- Core_GetDatabaseTimeQ(): one row with the database's local date and time.
create function bmw_bsf_sp.core_getdatabasetimeq() returns table (databasetime timestamp)
    language sql stable as $$ select localtimestamp(0) $$;

-- %Dictionary.ParameterDefinition: the BmwVersion parameter of each view class. A view's class is its schema
-- with "_" read as "." and its name without "_", upper case: bmw_bsf_vw.ag_sequence_view is BMW.BSF.VW.AGSEQUENCEVIEW.
create view dictionary.parameterdefinition as
    select upper(replace(n.nspname, '_', '.')) || '.' || upper(replace(c.relname, '_', '')) as parent,
           'BmwVersion'::text as name
    from pg_catalog.pg_class c
    join pg_catalog.pg_namespace n on n.oid = c.relnamespace
    where c.relkind in ('v', 'm') and n.nspname like 'bmw%';

-- %Dictionary.CompiledClass: one class per table and view, named as above.
create view dictionary.compiledclass as
    select upper(replace(n.nspname, '_', '.')) || '.' || upper(replace(c.relname, '_', '')) as id
    from pg_catalog.pg_class c
    join pg_catalog.pg_namespace n on n.oid = c.relnamespace
    where c.relkind in ('r', 'p', 'v', 'm') and n.nspname like 'bmw%';
