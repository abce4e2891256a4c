-- Stand-in for the Caché files of Brinotec.Common (Caché can't be had; PostgreSQL 15 stands in): the tables and
-- views that the Brinotec.Common.Models automapping with the overrides of Brinotec.Common.Mappings and the
-- AuthenticatedUser/AccessibleDivision maps read, taken from their SchemaExport and fixed by hand for the Caché
-- layout. Module files that map more fields of the same files (NEW_PERSON, VA_PATIENT, PATIENT, HOSPITAL_LOCATION,
-- WARD_LOCATION, MEDICAL_CENTER_DIVISION, MAS_PARAMETERS, LOCATION, EMPLOYER, PRF_ASSIGNMENT, ...) add their columns
-- with `alter table ... add column if not exists`.
--
-- A top-level file has both IEN and ROWID: the same number (Caché's ROWID of a file entry is its IEN). An insert
-- may give either, or neither, when the file's sequence draws it (seed data keeps its IENs below 1000, where the
-- sequences do not reach). Pointers to a file are bigint columns holding that IEN. A sub-file row's ROWID is the
-- text "parent||child" and its IEN the child number. Set-of-codes tables (<FILE>_SOC_<FIELD>) are keyed by CODE.

-- Keeps IEN and ROWID of a top-level file entry equal; tg_argv[0] names the file's sequence.
create function bmw_bsf_sp.core_setien() returns trigger
    language plpgsql as $$
begin
    new.ien := coalesce(new.ien, new.rowid, nextval(tg_argv[0]::regclass));
    new.rowid := new.ien;
    return new;
end $$;

-- INSTITUTION (4): the facilities a user signs on to (Brinotec.Common.Institution, AccessibleDivision.Division).
create table bmw.institution (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    short_name varchar(255),
    station_number varchar(255));

-- NEW_PERSON (200): users and providers (Person, PersonSearch, AuthenticatedUser).
create table bmw.new_person (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    initial varchar(255),
    mail_code varchar(255),
    nick_name varchar(255),
    title bigint,
    servicesection bigint,
    provider_key char(1),
    inactive_date date,
    code varchar(255),
    garralin_local_code varchar(255),
    garralin_adc_index varchar(255),
    dea varchar(255),
    va varchar(255),
    ssn varchar(255),
    npi varchar(255),
    primary_menu_option_name varchar(255),
    timed_read__of_seconds bigint);

-- NEW_PERSON's DIVISION multiple: the institutions a user may sign on to, DEFAULT1 '1' for the default one.
create table bmw.division_200c200_02 (
    rowid varchar(255) primary key,
    ien bigint,
    new_person bigint not null,
    division bigint,
    default1 char(1));

-- NEW_PERSON's SECONDARY MENU OPTIONS and KEYS multiples, read as element lists of names.
create table bmw.secondary_menu_options_200c200_03 (
    new_person bigint not null,
    secondary_menu_options_name varchar(255));

create table bmw.keys_200c200_051 (
    new_person bigint not null,
    key_01_name varchar(255));

-- TITLE (3.1) and SERVICE/SECTION (49) that NEW_PERSON points to.
create table bmw.title (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255));

create table bmw.servicesection (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    abbreviation varchar(255),
    description varchar(255),
    scope_of_care varchar(255));

-- OPTION (19): menu options (MenuOption).
create table bmw.option_19 (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    lock varchar(255),
    reversenegative_lock varchar(255));

-- KERNEL SYSTEM PARAMETERS (8989.3): the lock-out time in seconds (SystemParameters).
create table bmw.kernel_system_parameters (
    ien bigint primary key,
    rowid bigint not null,
    default_timedread_seconds bigint);

-- MAS PARAMETERS (43): entry 1 holds the site's settings (MasParameters).
create table bmw.mas_parameters (
    ien bigint primary key,
    rowid bigint not null,
    restrict_patient_record_access char(1));

-- MEDICAL CENTER DIVISION (40.8), its wards (WARD LOCATION 42) and the ward definitions that the Ward formulas
-- read (ABBREVIATION, INACTIVE 'I' out of service / 'A' in service).
create table bmw.medical_center_division (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    institution_file_pointer bigint);

create table bmw.ward_location (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    hospital_location_file_pointer bigint,
    division bigint);

create table bmw.garralin_ward_definition (
    ien bigint primary key,
    rowid bigint not null,
    ward_name bigint,
    abbreviation varchar(255),
    inactive char(1));

-- HOSPITAL LOCATION (44): clinics and wards as locations (HospitalLocation).
create table bmw.hospital_location (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    division bigint,
    institution bigint,
    inactivate_date date,
    reactivate_date date);

-- LOCATION (9999999.06): NAME points to INSTITUTION (dinum), NAME_NAME is that institution's name (Location,
-- Facility).
create table bmw.location (
    ien bigint primary key,
    rowid bigint not null,
    name bigint,
    name_name varchar(255),
    short_name varchar(255),
    code varchar(255),
    inactive char(1));

-- FACILITY TREATING SPECIALTY (45.7) and its EFFECTIVE DATE multiple (ACTIVE '1'/'0').
create table bmw.facility_treating_specialty (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    abbreviation varchar(255),
    specialty bigint,
    garralin_code varchar(255),
    admitting_service char(1));

create table bmw.effective_date_45_7c45_702 (
    rowid varchar(255) primary key,
    ien bigint,
    facility_treating_specialty bigint not null,
    effective_date date,
    active char(1));

-- VA PATIENT (2) and PATIENT (9000001, NAME points to VA PATIENT): the fields the common code reads.
create table bmw.va_patient (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    date_of_birth date,
    social_security_number varchar(255),
    street_address_line_1 varchar(255),
    street_address_line_2 varchar(255),
    street_address_line_3 varchar(255),
    city varchar(255),
    state bigint,
    zip4 varchar(255));

create table bmw.patient (
    ien bigint primary key,
    rowid bigint not null,
    name bigint,
    datetime_of_last_update timestamp);

-- PRF ASSIGNMENT (26.13): the record flags of a patient (STATUS '1' active).
create table bmw.prf_assignment (
    ien bigint primary key,
    rowid bigint not null,
    patient_name bigint,
    flag_name_local_flag_name varchar(255),
    flag_name_national_flag_name varchar(255),
    status char(1),
    review_date timestamp);

-- EMPLOYER and INSURER (Employer, Insurer, InsurerLite).
create table bmw.employer (
    ien bigint primary key,
    rowid bigint not null,
    employer varchar(255),
    abbreviation varchar(255),
    street_address varchar(255),
    street_address_line_2 varchar(255),
    city varchar(255),
    state bigint,
    zip varchar(255),
    phone varchar(255));

create table bmw.insurer (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    long_name varchar(255),
    insurer_type bigint,
    phone varchar(255),
    contact_person varchar(255),
    street varchar(255),
    city varchar(255),
    state bigint,
    zip varchar(255),
    billing_office varchar(255),
    billing_street varchar(255),
    billing_city varchar(255),
    billing_state bigint,
    billing_zip varchar(255),
    status varchar(255),
    screen_display varchar(255),
    network_provider char(1),
    medicaid_coverage_required char(1),
    medicaid_rate_code_required char(1),
    plan_name_required char(1),
    rx_billing_status varchar(255),
    type_of_insurer varchar(255),
    mnemonic varchar(255),
    federal_tax_id_ varchar(255),
    control_number varchar(255));

-- Reference files read as IReferenceData (Id = ROWID, INACTIVE 'Y'/'N').
create table bmw.state (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    abbreviation varchar(255),
    inactive char(1));

create table bmw.insurer_type (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    code varchar(255),
    patient_insurer_type varchar(255),
    inactive char(1));

create table bmw.relationship_9999999_36 (
    ien bigint primary key,
    rowid bigint not null,
    relationship varchar(255),
    x12_code varchar(255),
    inactive char(1));

create table bmw.location_type (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    designation varchar(255),
    inactive char(1));

create table bmw.icd_diagnosis (
    ien bigint primary key,
    rowid bigint not null,
    code_number varchar(255));

create table bmw.clinic_stop (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255),
    code varchar(255),
    inactive char(1),
    inactive_date date);

create table bmw.health_summary_pwh_type (
    ien bigint primary key,
    rowid bigint not null,
    name varchar(255));

-- Set-of-codes tables: CODE is the stored value, MEANING its text.
create table bmw.va_patient_soc_sex (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.va_patient_soc_condition (code varchar(255) primary key, meaning varchar(255));
create table bmw.patient_soc_employment_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.class_9999999_06c9999999_0611_soc_facility_type (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.hospital_location_soc_service (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.insurer_soc_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.insurer_soc_screen_display (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.insurer_soc_rx_billing_status (code varchar(255) primary key, meaning varchar(255), inactive char(1));
create table bmw.insurer_soc_type_of_insurer (code varchar(255) primary key, meaning varchar(255), inactive char(1));

-- REGISTRATION PARAMETERS' MANDATORY FIELDS SITE multiple (ROWID "institution||n", REGISTRATION_PARAMETERS the
-- institution) and its REQUIRED FIELD NAME multiple (ROWID "institution||n||m", REQUIRED '1'/'0').
create table bmw.mandatory_fields_site_9009061c9009061_11 (
    rowid varchar(255) primary key,
    ien bigint,
    registration_parameters varchar(255),
    site_required_file_name varchar(255));

create table bmw.required_field_name_9009061_11c9009061_1101 (
    rowid varchar(255) primary key,
    ien bigint,
    mandatory_fields_site_9009061c9009061_11 varchar(255),
    required_field varchar(255),
    required char(1));

-- One sequence and IEN/ROWID trigger for each top-level file above.
do $$
declare
    file text;
begin
    foreach file in array array['institution', 'new_person', 'title', 'servicesection', 'option_19', 'kernel_system_parameters',
                                'mas_parameters', 'medical_center_division', 'ward_location', 'garralin_ward_definition',
                                'hospital_location', 'location', 'facility_treating_specialty', 'va_patient', 'patient',
                                'prf_assignment', 'employer', 'insurer', 'state', 'insurer_type', 'relationship_9999999_36',
                                'location_type', 'icd_diagnosis', 'clinic_stop', 'health_summary_pwh_type'] loop
        execute format('create sequence bmw.%I start with 1000', file || '_ien');
        execute format('create trigger setien before insert on bmw.%I for each row execute function bmw_bsf_sp.core_setien(%L)',
                       file, 'bmw.' || file || '_ien');
    end loop;
end $$;

-- AG_PATIENT_FLAG_VIEW: one row a patient, HAS_FLAGS '1' when an active record flag is assigned (PatientFlags).
-- The mapping reads it from BMW_CC_BMA_VW; the setup check looks for every view class under BMW.BSF.VW.
create view bmw_bsf_vw.ag_patient_flag_view as
    select p.ien as patient,
           case when exists (select from bmw.prf_assignment f where f.patient_name = p.ien and f.status = '1')
                then '1' else '0' end::char(1) as has_flags
    from bmw.va_patient p;

create view bmw_cc_bma_vw.ag_patient_flag_view as select * from bmw_bsf_vw.ag_patient_flag_view;
