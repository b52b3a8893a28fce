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
