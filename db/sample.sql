-- A sample account for the example program (example/): one LT consumer on tariff 221, 3 kW, with
-- its tariff revision, energy- and fixed-charge slabs, FAC period and rate, and tax rate.
-- Loaded by db/start.sh after db/schema.sql.
INSERT INTO tariff_revision VALUES ('2025-04-01'), ('2026-04-01') ON CONFLICT DO NOTHING;
INSERT INTO account_history (account_id, eff_from, tariff, category, san_kw) VALUES ('SAMPLE-001', '2020-01-01', 221, 'LT', 3);
INSERT INTO ec_slab (tariff_code, tariff_date, sequence, ectype, fromunits, tounits, rate) VALUES
    (221, '2026-04-01', 1, 1, 0, 100, 4.00),
    (221, '2026-04-01', 2, 1, 101, 200, 5.50),
    (221, '2026-04-01', 3, 1, 201, 99999, 7.00);
INSERT INTO fc_slab (tariff_code, tariff_date, sequence, fromload, toload, rate, loadtype) VALUES
    (221, '2026-04-01', 1, 0, 1, 110, 1),
    (221, '2026-04-01', 2, 2, 0, 210, 1);
INSERT INTO fac_period VALUES ('2026-01-01'), ('2026-04-01') ON CONFLICT DO NOTHING;
INSERT INTO fac_rate (fac_from_date, tariff_code, rate) VALUES ('2026-04-01', 221, 0.35);
INSERT INTO tariff_tax (tariff_code, tax) VALUES (221, 0.05);
