-- The tables and functions that the calculation library reads through PGSqlConnection.
-- Loaded by db/start.sh; loading it again drops and rebuilds everything.
SET client_min_messages = warning;
DROP SCHEMA IF EXISTS public CASCADE;
CREATE SCHEMA public;

-- Tax --------------------------------------------------------------------------------------------

-- The tax rate (a fraction) of each tariff.
CREATE TABLE tariff_tax (
    tariff_code integer PRIMARY KEY,
    tax         numeric NOT NULL
);

CREATE FUNCTION billgeneration_gettax(stariffcode integer)
RETURNS TABLE (tax numeric) LANGUAGE sql STABLE AS $$
    SELECT t.tax FROM tariff_tax t WHERE t.tariff_code = stariffcode;
$$;

-- An account's TDS declaration for a month.
CREATE TABLE tds_declaration (
    tdsr_id            serial PRIMARY KEY,
    account_id         text    NOT NULL,
    td_month           date    NOT NULL,
    td_amount          numeric NOT NULL,
    tdsr_actual_tds    numeric NOT NULL DEFAULT 0,
    tds_arrears        numeric NOT NULL DEFAULT 0,
    onboard_consumerid boolean NOT NULL DEFAULT true,
    UNIQUE (account_id, td_month)
);

-- billingmonth: any date of the month, as text.
CREATE FUNCTION billgeneration_gettdsdetail(accountid text, billingmonth text)
RETURNS TABLE (td_amount numeric, tdsr_actual_tds numeric, tdsr_diff_tds numeric, td_month text,
               tdsr_id integer, tds_arrears numeric, onboard_consumerid boolean)
LANGUAGE sql STABLE AS $$
    SELECT d.td_amount, d.tdsr_actual_tds, d.td_amount - d.tdsr_actual_tds, to_char(d.td_month, 'YYYY-MM'),
           d.tdsr_id, d.tds_arrears, d.onboard_consumerid
    FROM tds_declaration d
    WHERE d.account_id = accountid
      AND d.td_month = date_trunc('month', billingmonth::date)::date;
$$;

-- Tariff revisions and account periods -------------------------------------------------------------

-- The dates on which tariff rates were revised.
CREATE TABLE tariff_revision (
    tariff_date date PRIMARY KEY
);

-- The rank-th latest revision, 1 = newest.
CREATE FUNCTION get_tariffdate(tariff_year integer)
RETURNS TABLE (tariff_date date) LANGUAGE sql STABLE AS $$
    SELECT r.tariff_date FROM tariff_revision r ORDER BY r.tariff_date DESC OFFSET tariff_year - 1 LIMIT 1;
$$;

-- The latest revision on or before the date.
CREATE FUNCTION get_tariff_currentdate(currentdate text)
RETURNS TABLE (tariff_date date) LANGUAGE sql STABLE AS $$
    SELECT r.tariff_date FROM tariff_revision r WHERE r.tariff_date <= currentdate::date
    ORDER BY r.tariff_date DESC LIMIT 1;
$$;

-- An account's history: each row is in force from eff_from until the next row's eff_from.
-- mc_units: contracted (bulk supply) units a month, 0 when none.
CREATE TABLE account_history (
    account_id    text    NOT NULL,
    eff_from      date    NOT NULL,
    tariff        integer NOT NULL,
    category      text    NOT NULL DEFAULT 'LT',
    san_kw        numeric NOT NULL DEFAULT 0,
    san_kva       numeric NOT NULL DEFAULT 0,
    mc_units      numeric NOT NULL DEFAULT 0,
    bplum_to_bplm integer NOT NULL DEFAULT 0,
    PRIMARY KEY (account_id, eff_from)
);

-- A date on a month scale: months count whole, days as thirtieths, so that the months between
-- two dates add up over any split.
CREATE FUNCTION month_scale(d date) RETURNS numeric LANGUAGE sql IMMUTABLE AS $$
    SELECT (extract(year FROM d) * 12 + extract(month FROM d))::numeric + (extract(day FROM d) - 1) / 30.0;
$$;

-- The periods of a bill (prev, reading]: split where the account's history changes and where a tariff
-- revision takes effect. Each period ends on its last day (period_to) and starts the day after period_from.
CREATE FUNCTION account_periods(accid text, reading_date date, prev_reading date)
RETURNS TABLE (period_from date, period_to date, bm numeric, h account_history)
LANGUAGE sql STABLE AS $$
    WITH bounds AS (
        SELECT DISTINCT b.d FROM (
            SELECT prev_reading AS d
            UNION SELECT reading_date
            UNION SELECT r.tariff_date - 1 FROM tariff_revision r
            UNION SELECT a.eff_from - 1 FROM account_history a WHERE a.account_id = accid
        ) b WHERE b.d BETWEEN prev_reading AND reading_date
    ), periods AS (
        SELECT lag(b.d) OVER (ORDER BY b.d) AS p_from, b.d AS p_to FROM bounds b
    )
    SELECT p.p_from, p.p_to, month_scale(p.p_to) - month_scale(p.p_from), h
    FROM periods p
    CROSS JOIN LATERAL (
        SELECT a FROM account_history a WHERE a.account_id = accid AND a.eff_from <= p.p_to
        ORDER BY a.eff_from DESC LIMIT 1
    ) x(h)
    WHERE p.p_from IS NOT NULL
    ORDER BY p.p_to;
$$;

-- One row per tariff period of the bill, oldest first.
CREATE FUNCTION sp_get_bm_months_tariffchange(accid text, reading_date text, prev_reading text)
RETURNS TABLE (tariff integer, category text, bm numeric, mcunits numeric, eff_to date, bplum_to_bplm integer)
LANGUAGE sql STABLE AS $$
    SELECT (p.h).tariff, (p.h).category, p.bm, (p.h).mc_units * p.bm, p.period_to, (p.h).bplum_to_bplm
    FROM account_periods(accid, reading_date::date, prev_reading::date) p
    ORDER BY p.period_to;
$$;

-- Slabs and rates --------------------------------------------------------------------------------

-- Energy-charge slabs of a tariff, from the revision tariff_date on. ectype 2: all units at the rate of
-- the band that holds them, else telescopic. um_type 1: a fixed charge per connection.
-- loadtype: 1 kWh, 2 HP, else kVA.
CREATE TABLE ec_slab (
    tariff_code integer NOT NULL,
    tariff_date date    NOT NULL,
    sequence    integer NOT NULL,
    ectype      integer NOT NULL DEFAULT 1,
    fromunits   numeric NOT NULL,
    tounits     numeric NOT NULL,
    rate        numeric NOT NULL,
    minimumamnt numeric,
    um_type     integer NOT NULL DEFAULT 0,
    loadtype    integer NOT NULL DEFAULT 1,
    PRIMARY KEY (tariff_code, tariff_date, sequence)
);

-- The slabs of the tariff in force at tariffdate, in sequence.
CREATE FUNCTION billgeneration_get_ec_details(tariffcode integer, tariffdate text, units text)
RETURNS TABLE (ectype integer, fromunits numeric, tounits numeric, rate numeric, sequence integer,
               minimumamnt numeric, um_type integer, loadtype integer, code integer)
LANGUAGE sql STABLE AS $$
    SELECT s.ectype, s.fromunits, s.tounits, s.rate, s.sequence, s.minimumamnt, s.um_type, s.loadtype, s.tariff_code
    FROM ec_slab s
    WHERE s.tariff_code = tariffcode
      AND s.tariff_date = (SELECT max(x.tariff_date) FROM ec_slab x
                           WHERE x.tariff_code = tariffcode AND x.tariff_date <= tariffdate::date)
    ORDER BY s.sequence;
$$;

-- Fixed charge, load periods and excess demand ----------------------------------------------------

-- One row per load/tariff period of the bill, oldest first.
CREATE FUNCTION sp_get_bm_months_load_tariff_change(accid text, reading_date text, prev_reading text)
RETURNS TABLE (tariff_code integer, category text, san_kw numeric, san_kva numeric, bm numeric,
               no_of_days integer, days_in_month integer, months integer, eff_to date)
LANGUAGE sql STABLE AS $$
    SELECT (p.h).tariff, (p.h).category, (p.h).san_kw, (p.h).san_kva, p.bm,
           p.period_to - p.period_from,
           extract(day FROM date_trunc('month', p.period_to) + interval '1 month - 1 day')::integer,
           floor(p.bm)::integer, p.period_to
    FROM account_periods(accid, reading_date::date, prev_reading::date) p
    ORDER BY p.period_to;
$$;

-- A temporary connection: in force from conn_from to conn_to, both inclusive.
CREATE TABLE temp_connection (
    account_id text    NOT NULL,
    conn_from  date    NOT NULL,
    conn_to    date    NOT NULL,
    tariff     integer NOT NULL,
    category   text    NOT NULL DEFAULT 'LT',
    san_kw     numeric NOT NULL DEFAULT 0,
    san_kva    numeric NOT NULL DEFAULT 0,
    PRIMARY KEY (account_id, conn_from)
);

-- The temporary connection's periods inside the bill (prev_reading, reading_date], oldest first.
CREATE FUNCTION sp_get_bm_months_temp_conn(accid text, reading_date text, prev_reading text)
RETURNS TABLE (tariff_code integer, category text, san_kw numeric, san_kva numeric, bm numeric,
               no_of_days integer, days_in_month integer, months integer, eff_to date)
LANGUAGE sql STABLE AS $$
    SELECT t.tariff, t.category, t.san_kw, t.san_kva, m.bm,
           p.p_to - p.p_from,
           extract(day FROM date_trunc('month', p.p_to) + interval '1 month - 1 day')::integer,
           floor(m.bm)::integer, p.p_to
    FROM temp_connection t
    CROSS JOIN LATERAL (SELECT greatest(t.conn_from - 1, prev_reading::date) AS p_from,
                               least(t.conn_to, reading_date::date) AS p_to) p
    CROSS JOIN LATERAL (SELECT month_scale(p.p_to) - month_scale(p.p_from) AS bm) m
    WHERE t.account_id = accid AND p.p_to > p.p_from
    ORDER BY p.p_to;
$$;

-- Fixed-charge slabs of a tariff from the revision tariff_date on. toload 0: open top.
-- loadtype 1 kW, 2 HP, 3 kVA, 4 kW priced by HP band; fc_type 2: whole HP at its band's rate.
CREATE TABLE fc_slab (
    tariff_code integer NOT NULL,
    tariff_date date    NOT NULL,
    sequence    integer NOT NULL,
    fromload    numeric NOT NULL,
    toload      numeric NOT NULL DEFAULT 0,
    rate        numeric NOT NULL,
    minimumamnt numeric,
    loadtype    integer NOT NULL DEFAULT 1,
    fc_type     integer NOT NULL DEFAULT 1,
    PRIMARY KEY (tariff_code, tariff_date, sequence)
);

-- The fixed-charge slabs of the tariff in force at tariffdate, in sequence.
CREATE FUNCTION billgeneration_get_fc_details(tariffcode integer, tariffdate text)
RETURNS TABLE (sequence integer, fromload numeric, toload numeric, rate numeric, minimumamnt numeric,
               loadtype integer, fc_type integer)
LANGUAGE sql STABLE AS $$
    SELECT s.sequence, s.fromload, s.toload, s.rate, s.minimumamnt, s.loadtype, s.fc_type
    FROM fc_slab s
    WHERE s.tariff_code = tariffcode
      AND s.tariff_date = (SELECT max(x.tariff_date) FROM fc_slab x
                           WHERE x.tariff_code = tariffcode AND x.tariff_date <= tariffdate::date)
    ORDER BY s.sequence;
$$;

-- A tariff's excess-demand rule from eff_from on: bmd, the months multiplier; loadtype 1 demand
-- against kW, 3 against kVA.
CREATE TABLE tariff_bmd (
    tariff_code integer NOT NULL,
    eff_from    date    NOT NULL,
    bmd         integer NOT NULL,
    loadtype    integer NOT NULL,
    PRIMARY KEY (tariff_code, eff_from)
);

CREATE FUNCTION billgeneration_get_bmd(tariff_code integer, reading_date text)
RETURNS TABLE (bmd integer, loadtype integer) LANGUAGE sql STABLE AS $$
    SELECT b.bmd, b.loadtype FROM tariff_bmd b
    WHERE b.tariff_code = billgeneration_get_bmd.tariff_code AND b.eff_from <= reading_date::date
    ORDER BY b.eff_from DESC LIMIT 1;
$$;

-- Street-lamp rates by lamp type and wattage, from eff_from on.
CREATE TABLE lamp_rate (
    lamp_type integer NOT NULL,
    watt      numeric NOT NULL,
    eff_from  date    NOT NULL,
    rate      numeric NOT NULL,
    PRIMARY KEY (lamp_type, watt, eff_from)
);

-- Each wattage's rate of the lamp type in force on billdate.
CREATE FUNCTION billgeneration_get_lamp_rates(lamp_type integer, billdate text)
RETURNS TABLE (watt numeric, rate numeric) LANGUAGE sql STABLE AS $$
    SELECT DISTINCT ON (l.watt) l.watt, l.rate FROM lamp_rate l
    WHERE l.lamp_type = billgeneration_get_lamp_rates.lamp_type AND l.eff_from <= billdate::date
    ORDER BY l.watt, l.eff_from DESC;
$$;

-- Cable-TV rates a month: per pole, per line amplifier, per pass amplifier, from eff_from on.
CREATE TABLE cabletv_rate (
    eff_from      date PRIMARY KEY,
    pole_rate     numeric NOT NULL,
    line_amp_rate numeric NOT NULL,
    pass_amp_rate numeric NOT NULL
);

-- The amount for the poles and amplifiers at the rates in force on reading_date.
CREATE FUNCTION billgeneration_fetch_cabletv_amount(no_of_poles integer, no_of_line_amp integer,
                                                    no_of_pass_amp integer, reading_date text)
RETURNS TABLE (amount numeric, pole_rate numeric, line_amp_rate numeric, pass_amp_rate numeric)
LANGUAGE sql STABLE AS $$
    SELECT no_of_poles * c.pole_rate + no_of_line_amp * c.line_amp_rate + no_of_pass_amp * c.pass_amp_rate,
           c.pole_rate, c.line_amp_rate, c.pass_amp_rate
    FROM cabletv_rate c WHERE c.eff_from <= reading_date::date
    ORDER BY c.eff_from DESC LIMIT 1;
$$;

-- Electricity duty -------------------------------------------------------------------------------

-- Duty slabs of a tariff from the revision tariff_date on; edtype as ectype.
CREATE TABLE ed_slab (
    tariff_code integer NOT NULL,
    tariff_date date    NOT NULL,
    sequence    integer NOT NULL,
    edtype      integer NOT NULL DEFAULT 1,
    fromunits   numeric NOT NULL,
    tounits     numeric NOT NULL,
    rate        numeric NOT NULL,
    minimumamnt numeric,
    loadtype    integer NOT NULL DEFAULT 1,
    PRIMARY KEY (tariff_code, tariff_date, sequence)
);

-- The duty slabs of the tariff in force at tariffdate, in sequence.
CREATE FUNCTION billgeneration_get_electricity_duty_details(tariffcode integer, tariffdate text, units text)
RETURNS TABLE (edtype integer, fromunits numeric, tounits numeric, rate numeric, sequence integer,
               minimumamnt numeric, loadtype integer)
LANGUAGE sql STABLE AS $$
    SELECT s.edtype, s.fromunits, s.tounits, s.rate, s.sequence, s.minimumamnt, s.loadtype
    FROM ed_slab s
    WHERE s.tariff_code = tariffcode
      AND s.tariff_date = (SELECT max(x.tariff_date) FROM ed_slab x
                           WHERE x.tariff_code = tariffcode AND x.tariff_date <= tariffdate::date)
    ORDER BY s.sequence;
$$;

-- Fuel adjustment charge -------------------------------------------------------------------------

-- The start dates of the FAC periods.
CREATE TABLE fac_period (
    fac_from_date date PRIMARY KEY
);

-- The FAC rate per unit of a tariff in a FAC period.
CREATE TABLE fac_rate (
    fac_from_date date    NOT NULL REFERENCES fac_period,
    tariff_code   integer NOT NULL,
    rate          numeric NOT NULL,
    PRIMARY KEY (fac_from_date, tariff_code)
);

-- The start of FAC period number rank, 0 = newest; no row past the oldest.
CREATE FUNCTION get_facdate(rank integer)
RETURNS TABLE (fac_from_date date) LANGUAGE sql STABLE AS $$
    SELECT p.fac_from_date FROM fac_period p ORDER BY p.fac_from_date DESC OFFSET rank LIMIT 1;
$$;

-- The FAC rate per unit of the tariff in the period that starts at fac_date (0 when none is set).
CREATE FUNCTION sp_getfacdetails(fac_date text, tariffcode integer, sreadingdate text)
RETURNS TABLE (fac_amount numeric) LANGUAGE sql STABLE AS $$
    SELECT coalesce((SELECT r.rate FROM fac_rate r
                     WHERE r.fac_from_date = fac_date::date AND r.tariff_code = tariffcode), 0);
$$;

-- The FAC rate of the tariff in force on a date (0 when none).
CREATE FUNCTION fac_rate_on(tariffcode integer, d date) RETURNS numeric LANGUAGE sql STABLE AS $$
    SELECT coalesce((SELECT r.rate FROM fac_rate r WHERE r.tariff_code = tariffcode AND r.fac_from_date <= d
                     ORDER BY r.fac_from_date DESC LIMIT 1), 0);
$$;

-- An account's recorded consumption: the units read on each reading date.
CREATE TABLE account_consumption (
    account_id   text    NOT NULL,
    reading_date date    NOT NULL,
    units        numeric NOT NULL,
    PRIMARY KEY (account_id, reading_date)
);

-- FAC on the account's consumption read in (prevreadingdate, readingdate], each reading at the rate
-- in force on its date; fac_rate is the rate in force on readingdate, ec_amount the units.
CREATE FUNCTION sp_get_lasttwomonthfacamount(readingdate text, prevreadingdate text, tariffcode integer,
    accountid text, OUT facamount text, OUT fac_rate text, OUT ec_amount text)
LANGUAGE sql STABLE AS $$
    SELECT coalesce(sum(c.units * fac_rate_on(tariffcode, c.reading_date)), 0)::text,
           fac_rate_on(tariffcode, readingdate::date)::text,
           coalesce(sum(c.units), 0)::text
    FROM account_consumption c
    WHERE c.account_id = accountid
      AND c.reading_date > prevreadingdate::date AND c.reading_date <= readingdate::date;
$$;

-- FAC on the account's consumption read from facdate to readingdate, at the rate of the FAC period
-- that starts at facdate.
CREATE FUNCTION sp_getlasttwomonthfacamount(facdate text, readingdate text, tariffcode integer,
    accountid text, OUT facamount text, OUT fac_rate text, OUT ec_amount text)
LANGUAGE sql STABLE AS $$
    SELECT (coalesce(sum(c.units), 0) * f.rate)::text, f.rate::text, coalesce(sum(c.units), 0)::text
    FROM sp_getfacdetails(facdate, tariffcode, readingdate) f(rate)
    LEFT JOIN account_consumption c
      ON c.account_id = accountid AND c.reading_date >= facdate::date AND c.reading_date <= readingdate::date
    GROUP BY f.rate;
$$;

-- Demand penalties -------------------------------------------------------------------------------

-- A tariff's LT excess-demand penalty rate a month: per kW, or per HP where per_hp.
CREATE TABLE bmd_penalty_rate (
    tariff_code integer PRIMARY KEY,
    rate        numeric NOT NULL,
    per_hp      boolean NOT NULL DEFAULT false
);

-- The monthly penalty for the excess over the sanctioned load (0 for a tariff with no rate).
CREATE FUNCTION billgeneration_fetch_bmd_charges(tariff_code integer, excess_load_kw numeric,
    excess_load_hp numeric, san_load_kw numeric, san_load_hp numeric)
RETURNS numeric LANGUAGE sql STABLE AS $$
    SELECT coalesce((SELECT CASE WHEN r.per_hp THEN excess_load_hp ELSE excess_load_kw END * r.rate
                     FROM bmd_penalty_rate r WHERE r.tariff_code = billgeneration_fetch_bmd_charges.tariff_code), 0);
$$;

-- A tariff's HT demand charge per kVA a month.
CREATE TABLE ht_demand_rate (
    tariff_code integer PRIMARY KEY,
    rate        numeric NOT NULL
);

-- The monthly demand charge on the demand billed (excess_load_hp: the demand as the caller rounds it).
CREATE FUNCTION billgeneration_fetch_ht_bmd_charges(tariff_code integer, excess_load_kva numeric,
    excess_load_hp numeric)
RETURNS numeric LANGUAGE sql STABLE AS $$
    SELECT coalesce((SELECT excess_load_hp * r.rate FROM ht_demand_rate r
                     WHERE r.tariff_code = billgeneration_fetch_ht_bmd_charges.tariff_code), 0);
$$;

-- Rebates, time of day, rents and surcharges -----------------------------------------------------

CREATE TABLE rebate (
    rebate_code integer PRIMARY KEY,
    rebate_name text    NOT NULL,
    rebate_rate numeric NOT NULL
);

CREATE FUNCTION get_rebate_rate(rebate_code integer)
RETURNS TABLE (t_rebate_rate numeric, t_rebate_name text) LANGUAGE sql STABLE AS $$
    SELECT r.rebate_rate, r.rebate_name FROM rebate r WHERE r.rebate_code = get_rebate_rate.rebate_code;
$$;

-- The free-light slabs: units a month and their rates (one row).
CREATE TABLE free_light_slab (
    fl_slab1 integer NOT NULL,
    fl_rate1 numeric NOT NULL,
    fl_slab2 integer NOT NULL,
    fl_rate2 numeric NOT NULL
);

CREATE FUNCTION sp_freelightslab()
RETURNS TABLE (fl_slab1 integer, fl_rate1 numeric, fl_slab2 integer, fl_rate2 numeric) LANGUAGE sql STABLE AS $$
    SELECT f.fl_slab1, f.fl_rate1, f.fl_slab2, f.fl_rate2 FROM free_light_slab f LIMIT 1;
$$;

-- A tariff's rural rebate per unit, from eff_from on.
CREATE TABLE rural_rebate_rate (
    tariff_code integer NOT NULL,
    eff_from    date    NOT NULL,
    rate        numeric NOT NULL,
    PRIMARY KEY (tariff_code, eff_from)
);

-- The rebate of one connection: the units at the rate in force on the present reading date.
CREATE FUNCTION billgeneration_fetch_rural_rebate(tariff_code integer, bm numeric, units numeric,
    prev_readingdate text, pres_readingdate text)
RETURNS TABLE (rebate numeric, rebate_rate numeric) LANGUAGE sql STABLE AS $$
    SELECT round(units * r.rate, 2), r.rate FROM rural_rebate_rate r
    WHERE r.tariff_code = billgeneration_fetch_rural_rebate.tariff_code AND r.eff_from <= pres_readingdate::date
    ORDER BY r.eff_from DESC LIMIT 1;
$$;

-- Time-of-day rates of a tariff; tariff_code 0 is the common set.
CREATE TABLE tod_rate (
    tariff_code   integer PRIMARY KEY,
    tod_mrng_peak numeric NOT NULL,
    tod_normal    numeric NOT NULL,
    tod_off_peak  numeric NOT NULL,
    tod_on_peak   numeric NOT NULL
);

CREATE FUNCTION sp_gettodcharges(tariff_code integer)
RETURNS TABLE (tod_mrng_peak numeric, tod_normal numeric, tod_off_peak numeric, tod_on_peak numeric)
LANGUAGE sql STABLE AS $$
    SELECT t.tod_mrng_peak, t.tod_normal, t.tod_off_peak, t.tod_on_peak FROM tod_rate t
    WHERE t.tariff_code = sp_gettodcharges.tariff_code;
$$;

-- Transformer maintenance rates per kW/kVA a month by supply voltage, type and capacity band.
CREATE TABLE tmc_rate (
    supplyvoltage_id integer NOT NULL,
    type             integer NOT NULL,
    capacity_from    numeric NOT NULL,
    capacity_to      numeric NOT NULL,
    eff_from         date    NOT NULL,
    rate             numeric NOT NULL,
    PRIMARY KEY (supplyvoltage_id, type, capacity_from, eff_from)
);

CREATE FUNCTION billgeneration_fetch_tmc_amount(capacity numeric, supplyvoltage_id integer, type integer,
    reading_date text, bm numeric, contract_demand_kva numeric)
RETURNS TABLE (tmc_amt numeric) LANGUAGE sql STABLE AS $$
    SELECT round(t.rate * contract_demand_kva * bm, 2) FROM tmc_rate t
    WHERE t.supplyvoltage_id = billgeneration_fetch_tmc_amount.supplyvoltage_id
      AND t.type = billgeneration_fetch_tmc_amount.type
      AND capacity BETWEEN t.capacity_from AND t.capacity_to
      AND t.eff_from <= reading_date::date
    ORDER BY t.eff_from DESC LIMIT 1;
$$;

-- The monthly rent of a CT/PT set from eff_from on.
CREATE TABLE ctpt_rent (
    ctpt_id  integer NOT NULL,
    eff_from date    NOT NULL,
    rate     numeric NOT NULL,
    PRIMARY KEY (ctpt_id, eff_from)
);

CREATE FUNCTION billgeneration_fetch_ctpt_amount(ctpt_id integer, reading_date text)
RETURNS TABLE (ctpt_rate numeric) LANGUAGE sql STABLE AS $$
    SELECT c.rate FROM ctpt_rent c
    WHERE c.ctpt_id = billgeneration_fetch_ctpt_amount.ctpt_id AND c.eff_from <= reading_date::date
    ORDER BY c.eff_from DESC LIMIT 1;
$$;

-- Cross-subsidy surcharge rate by tariff and voltage class (the callers' rebate_id).
CREATE TABLE cross_subsidy_rate (
    tariff_code   integer NOT NULL,
    voltage_class integer NOT NULL,
    rate          numeric NOT NULL,
    PRIMARY KEY (tariff_code, voltage_class)
);

CREATE FUNCTION get_cross_subsidy(tariff_code integer, rebate_id integer)
RETURNS numeric LANGUAGE sql STABLE AS $$
    SELECT c.rate FROM cross_subsidy_rate c
    WHERE c.tariff_code = get_cross_subsidy.tariff_code AND c.voltage_class = rebate_id;
$$;

-- Wheeling, non-captive regenerator and open-access procurement rates of a tariff.
CREATE TABLE other_surcharge_rate (
    tariff_code            integer PRIMARY KEY,
    wheeling_energy_tax    numeric NOT NULL,
    noncaptive_regenerator numeric NOT NULL,
    open_access_proc       numeric NOT NULL
);

CREATE FUNCTION get_other_surcharges(tariff_code integer)
RETURNS TABLE (t_htoc_wheeling_energy_tax numeric, t_htoc_proc_noncaptive_regenerator numeric,
               t_htoc_proc_open_access_proc numeric)
LANGUAGE sql STABLE AS $$
    SELECT o.wheeling_energy_tax, o.noncaptive_regenerator, o.open_access_proc FROM other_surcharge_rate o
    WHERE o.tariff_code = get_other_surcharges.tariff_code;
$$;

-- Solar roof-top purchase agreements: the rate a unit from eff_from on.
CREATE TABLE srftp_agreement (
    account_id text    NOT NULL,
    eff_from   date    NOT NULL,
    rate       numeric NOT NULL,
    PRIMARY KEY (account_id, eff_from)
);

CREATE FUNCTION proc_get_srftp_rate(accountid text, readingdate text)
RETURNS numeric LANGUAGE sql STABLE AS $$
    SELECT s.rate FROM srftp_agreement s WHERE s.account_id = accountid AND s.eff_from <= readingdate::date
    ORDER BY s.eff_from DESC LIMIT 1;
$$;
