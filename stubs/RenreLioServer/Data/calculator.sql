-- The server stand-in's premium calculator database calculator.db (invented data): the menu, the
-- products and plans of each menu, their rates, face amount lists, cash values and rider tables
-- that PelvoFen.Domain.Calculator reads.  Build it with:  sqlite3 calculator.db < calculator.sql
--
-- Column types follow what the reading code casts: MenuId is INT (read with an (int) cast, and
-- Mono.Data.Sqlite gives Int32 for INT but Int64 for INTEGER); MaxFaceValue is NUMERIC (read with a
-- (decimal) cast by PolicyGuarIssue); everything else is read through ToString() and Parse, so ages
-- and units are INT, money and rates NUMERIC, and flags and codes TEXT.  IsManco and DisplayDesc
-- hold the text 'True'/'False'; Gender and Smoker 'A' mean any; Age 999 means any age.
--
-- Menu ids: 0 'Select a plan' (first row: the screen selects row 0 on return, so it opens no plan),
-- 1 Accident, 2 Home Service, 3 IRP, 4 Cancer, 5 1st Diag. Cancer, 6 Radiotherapy, 7 Heart Care.
-- Only menus 2, 4 and 7 pick the plan by its SmallDesc, so those are the menus with several plans
-- per product (home service plans, "<type> <rider>" cancer and heart riders).
BEGIN;

DROP TABLE IF EXISTS Menu; DROP TABLE IF EXISTS Products; DROP TABLE IF EXISTS PlanControl; DROP TABLE IF EXISTS PlanRate;
DROP TABLE IF EXISTS FaceValues; DROP TABLE IF EXISTS CashValues; DROP TABLE IF EXISTS PayorBenefit;
DROP TABLE IF EXISTS AcceleratedBenefit;

CREATE TABLE Menu (_id INTEGER PRIMARY KEY, MenuId INT, [Desc] TEXT);
CREATE TABLE Products (_id INTEGER PRIMARY KEY, ProdId INT, MenuId INT, [Desc] TEXT);
CREATE TABLE PlanControl (_id INTEGER PRIMARY KEY, ControlCode TEXT, ProdId INT, [Desc] TEXT, SmallDesc TEXT,
  FromAge INT, ToAge INT, Gender TEXT, Smoker TEXT, DisplayDesc TEXT, TerminationDate TEXT, IsManco TEXT,
  MinFaceValue NUMERIC, MaxFaceValue NUMERIC, AgeCalcMethod TEXT);
CREATE TABLE PlanRate (_id INTEGER PRIMARY KEY, PlanCode TEXT, ControlCode TEXT, [Desc] TEXT, Age INT, Gender TEXT,
  Smoker TEXT, BasicRate NUMERIC, AccDeathPrem NUMERIC, WaiverPrem NUMERIC, DIRate NUMERIC, Unit INT,
  MonthlyFactor NUMERIC, ServiceFee NUMERIC);
CREATE TABLE FaceValues (_id INTEGER PRIMARY KEY, FaceCode TEXT, FaceVal TEXT);
CREATE TABLE CashValues (_id INTEGER PRIMARY KEY, PlanCode TEXT, IssueAge INT, Duration INT, CashValue NUMERIC);
CREATE TABLE PayorBenefit (ChildAge INT, PayorAge INT, Rate_Life NUMERIC, Rate_20YrLife NUMERIC, Rate_Endow NUMERIC);
CREATE TABLE AcceleratedBenefit (Age INT, Rate25 NUMERIC, Rate50 NUMERIC);
CREATE INDEX PlanRate_Control ON PlanRate (ControlCode, Age);
CREATE INDEX PlanRate_Plan ON PlanRate (PlanCode, Age);
CREATE INDEX CashValues_Plan ON CashValues (PlanCode, IssueAge);

INSERT INTO Menu (MenuId, [Desc]) VALUES (0, 'Select a plan'), (1, 'Accident'), (2, 'Home Service'), (3, 'IRP'),
  (4, 'Cancer'), (5, '1st Diag. Cancer'), (6, 'Radiotherapy'), (7, 'Heart Care');

-- Helper tables (TEMP: gone when sqlite3 exits, so not part of calculator.db).
CREATE TEMP TABLE ages AS WITH RECURSIVE a(a) AS (SELECT 0 UNION ALL SELECT a + 1 FROM a WHERE a < 80) SELECT a FROM a;
CREATE TEMP TABLE sexes (g TEXT, factor NUMERIC);
INSERT INTO sexes VALUES ('M', 1.0), ('F', 0.88), ('A', 1.0);
-- Cancer-family plan types: product name (the screens match these names), code, price factor, couple flag.
CREATE TEMP TABLE types (n INT, code TEXT, name TEXT, factor NUMERIC, manco TEXT);
INSERT INTO types VALUES (0, 'IND', 'Individual', 1.0, 'False'), (1, 'SP', 'Single Parent', 1.35, 'False'),
  (2, 'CPL', 'Couple', 1.8, 'True'), (3, 'FAM', 'Family', 2.2, 'True');

-- ---------------------------------------------------------------- Accident (1) and IRP (3)
INSERT INTO Products (ProdId, MenuId, [Desc]) VALUES (10, 1, 'Accident'), (30, 3, 'IRP');
INSERT INTO PlanControl (ControlCode, ProdId, [Desc], SmallDesc, FromAge, ToAge, Gender, Smoker, DisplayDesc,
  TerminationDate, IsManco, MinFaceValue, MaxFaceValue, AgeCalcMethod) VALUES
  ('ACC01', 10, 'Accidental Death', 'ACCIDENT', 16, 64, 'A', 'A', 'False', '2099-12-31', 'False', 5000, 20000, 'A'),
  ('IRP01', 30, 'Income Replacement Plan', 'IRP', 18, 60, 'A', 'A', 'False', '2099-12-31', 'False', 25, 100, 'A');
-- Accident: per 1000 of face, any age.  IRP: per unit of weekly benefit (25 to 100), by age.
INSERT INTO PlanRate (PlanCode, ControlCode, [Desc], Age, Gender, Smoker, BasicRate, AccDeathPrem, WaiverPrem, DIRate,
  Unit, MonthlyFactor, ServiceFee) VALUES
  ('T4866', 'ACC01', 'Accident', 999, 'M', 'A', 0.95, 0, 0, 0, 1000, 1, 0),
  ('T4866', 'ACC01', 'Accident', 999, 'F', 'A', 0.80, 0, 0, 0, 1000, 1, 0);
INSERT INTO PlanRate (PlanCode, ControlCode, [Desc], Age, Gender, Smoker, BasicRate, AccDeathPrem, WaiverPrem, DIRate,
  Unit, MonthlyFactor, ServiceFee)
  SELECT 'N1853', 'IRP01', 'IRP', a, g, 'A', round((0.30 + 0.005 * a) * factor, 2), 0, 0, 0, 1, 1, 0
  FROM ages JOIN sexes ON g IN ('M', 'F') WHERE a BETWEEN 18 AND 60;

-- ---------------------------------------------------------------- Home Service (2)
-- The ControlCode prefix picks the policy class (ENDOW, FAMPROV, WHLIFE, 20YRLIFE, DECR<term>,
-- JOINT<term>, FUN, FAMPLAN, GI, LIVBEN, RENE, ESCOSESA, SIDEFUND).  Products whose plan has
-- DisplayDesc 'False' have no plan list: the product name itself is then the plan's SmallDesc.
INSERT INTO Products (ProdId, MenuId, [Desc]) VALUES (20, 2, 'Endowment'), (21, 2, 'Whole Life'), (22, 2, 'Term Life'),
  (23, 2, 'Family Provider'), (24, 2, 'Family Plan'), (25, 2, 'Funeral'), (26, 2, 'Guaranteed Issue'),
  (27, 2, 'Living Benefits'), (28, 2, 'Savings');
INSERT INTO PlanControl (ControlCode, ProdId, [Desc], SmallDesc, FromAge, ToAge, Gender, Smoker, DisplayDesc,
  TerminationDate, IsManco, MinFaceValue, MaxFaceValue, AgeCalcMethod) VALUES
  ('ENDOW20YR', 20, '20 Year Endowment', 'Endow 20 Year', 0, 60, 'A', 'A', 'True', '2099-12-31', 'False', 1000, 25000, 'N'),
  ('ENDOW18', 20, 'Endowment at Age 18', 'Endow at 18', 0, 12, 'A', 'A', 'True', '2099-12-31', 'False', 1000, 25000, 'N'),
  ('ENDOW65', 20, 'Endowment at Age 65', 'Endow at 65', 15, 50, 'A', 'A', 'True', '2099-12-31', 'False', 1000, 25000, 'N'),
  ('WHLIFE', 21, 'Whole Life', 'Whole Life', 0, 80, 'A', 'A', 'False', '2099-12-31', 'False', 1000, 50000, 'N'),
  ('20YRLIFE', 22, '20 Year Life', '20 Year Life', 0, 65, 'A', 'A', 'True', '2099-12-31', 'False', 1000, 50000, 'N'),
  ('DECR20', 22, 'Decreasing Term 20 Years', 'Decreasing Term 20', 15, 60, 'A', 'A', 'True', '2099-12-31', 'False', 5000, 100000, 'A'),
  ('JOINT20', 22, 'Joint Decreasing Term 20 Years', 'Joint Decr Term 20', 18, 60, 'A', 'A', 'True', '2099-12-31', 'True', 10000, 100000, 'F'),
  ('RENE5', 22, '5 Year Renewable Term', '5 Yr Renewable Term', 15, 64, 'A', 'A', 'True', '2099-12-31', 'False', 5000, 100000, 'A'),
  ('FAMPROV', 23, 'Family Provider', 'Family Provider', 15, 55, 'A', 'A', 'False', '2099-12-31', 'False', 5000, 50000, 'N'),
  ('FAMPLAN', 24, 'Family Plan', 'Family Plan', 15, 70, 'A', 'A', 'False', '2099-12-31', 'True', 3000, 20000, 'N'),
  ('FUNLIFE150', 25, 'Funeral Life 1,500', 'Funeral Life 1500', 0, 80, 'A', 'A', 'True', '2099-12-31', 'False', 1500, 1500, 'N'),
  ('GI1', 26, 'Guaranteed Issue 40-64', 'Guaranteed Issue', 40, 64, 'A', 'A', 'False', '2099-12-31', 'False', 1000, 15000, 'N'),
  ('GI2', 26, 'Guaranteed Issue 65-80', 'Guaranteed Issue', 65, 80, 'A', 'A', 'False', '2099-12-31', 'False', 1000, 10000, 'N'),
  ('LIVBEN', 27, 'Living Benefits Plus', 'Living Benefits', 18, 65, 'A', 'A', 'False', '2099-12-31', 'False', 5000, 50000, 'N'),
  ('ESCOSESA', 28, 'Escosesa Savings Plan', 'Escosesa', 0, 60, 'A', 'A', 'True', '2099-12-31', 'False', 500, 4000, 'N'),
  ('SIDEFUND', 28, 'Side Fund', 'Side Fund', 0, 44, 'A', 'A', 'True', '2099-12-31', 'False', 500, 2500, 'N');

-- Monthly rates per 1000 of face at every age 0-80 (past the issue ages too: renewals and payor ages
-- need them): base + slope*age + curve*age^2, female 0.88 of male.  Whole life is read by PlanCode and
-- age alone, two rows expected (PolicyWholeLife: 01B01 below 11,000 face, 01B03 from 11,000;
-- Person.Premium on the "Whole Life" plan: 01201/01203), so it has one sex-'A' row per code and age;
-- Family Plan reads 01B01/01B03 for the husband and 88FAM for the wife the same way.  A funeral
-- plan's BasicRate is its whole monthly premium.  AD and WP are rider rates per 1000.  Side Fund stops
-- at issue age 44 because its detail screen needs an age-65 cash value past policy year 20.
CREATE TEMP TABLE hs (cc TEXT, pcode TEXT, descr TEXT, sx TEXT, base NUMERIC, slope NUMERIC, curve NUMERIC,
  ad NUMERIC, wp NUMERIC, fee NUMERIC, lo INT DEFAULT 0, hi INT DEFAULT 80);
INSERT INTO hs (cc, pcode, descr, sx, base, slope, curve, ad, wp, fee) VALUES
  ('ENDOW20YR', '02E20', 'Endowment 20 Year', 'MF', 4.10, 0.010, 0.0004, 0, 0, 1.00),
  ('ENDOW18', '02E18', 'Endowment at 18', 'MF', 4.60, 0.250, 0.0200, 0, 0, 1.00),
  ('ENDOW65', '02E65', 'Endowment at 65', 'MF', 1.20, 0.020, 0.0012, 0, 0, 1.00),
  ('WHLIFE', '01B01', 'Whole Life up to 10,999', 'A', 0.95, 0.020, 0.0011, 0, 0, 0),
  ('WHLIFE', '01B03', 'Whole Life 11,000 and over', 'A', 0.87, 0.018, 0.0010, 0, 0, 0),
  ('WHLIFE', '01201', 'Whole Life up to 10,999', 'A', 0.95, 0.020, 0.0011, 0, 0, 0),
  ('WHLIFE', '01203', 'Whole Life 11,000 and over', 'A', 0.87, 0.018, 0.0010, 0, 0, 0),
  ('20YRLIFE', '02Y20', '20 Year Life', 'MF', 1.10, 0.030, 0.0009, 0, 0, 1.00),
  ('DECR20', '03D20', 'Decreasing Term 20', 'MF', 0.25, 0.004, 0.0004, 0.09, 0.04, 1.00),
  ('JOINT20', '03J20', 'Joint Decreasing Term 20', 'A', 0.40, 0.006, 0.0006, 0.10, 0.05, 1.50),
  ('RENE5', '03R05', '5 Year Renewable Term', 'MF', 0.30, 0.004, 0.0006, 0.09, 0.04, 1.00),
  ('FAMPROV', '01243', 'Family Provider', 'MF', 0.55, 0.010, 0.0008, 0, 0, 1.00),
  ('FAMPLAN', '88FAM', 'Family Plan wife', 'A', 1.00, 0.020, 0.0005, 0, 0, 0),
  ('FUNLIFE150', '05FL1', 'Funeral Life 1,500', 'MF', 3.50, 0.060, 0.0012, 0, 0, 0),
  ('GI1', '06G01', 'Guaranteed Issue 40-64', 'MF', 1.00, 0.050, 0.0015, 0, 0, 0),
  ('GI2', '06G02', 'Guaranteed Issue 65-80', 'MF', 1.20, 0.055, 0.0016, 0, 0, 0),
  ('LIVBEN', '07L01', 'Living Benefits Plus', 'MF', 0.80, 0.015, 0.0012, 0, 0, 1.00),
  ('ESCOSESA', '08S01', 'Escosesa Savings Plan', 'MF', 2.00, 0.020, 0.0005, 0.90, 0.75, 0),
  ('SIDEFUND', '08F01', 'Side Fund', 'MF', 1.50, 0.015, 0.0004, 0, 0, 0);
-- The two guaranteed issue plans share the SmallDesc 'Guaranteed Issue', which the rate lookup joins
-- on, so each has rates only inside its own age band.
UPDATE hs SET lo = 40, hi = 64 WHERE cc = 'GI1';
UPDATE hs SET lo = 65, hi = 80 WHERE cc = 'GI2';
INSERT INTO PlanRate (PlanCode, ControlCode, [Desc], Age, Gender, Smoker, BasicRate, AccDeathPrem, WaiverPrem, DIRate,
  Unit, MonthlyFactor, ServiceFee)
  SELECT pcode, cc, descr, a, g, 'A', round((base + slope * a + curve * a * a) * factor, 2), ad,
    CASE WHEN wp > 0 THEN round(wp + 0.002 * a, 2) ELSE 0 END, 0, 1000, 1, fee
  FROM hs JOIN sexes ON instr(sx, g) > 0 JOIN ages ON a BETWEEN lo AND hi ORDER BY hs.rowid, a, sexes.rowid;

-- Rider tables: payor benefit per 1000 by child and payor (parent) age; accelerated benefit per 1000.
INSERT INTO PayorBenefit SELECT c.a, p.a, round(0.20 + 0.010 * (p.a - 15) + 0.004 * c.a, 2),
    round(0.18 + 0.009 * (p.a - 15) + 0.004 * c.a, 2), round(0.25 + 0.012 * (p.a - 15) + 0.005 * c.a, 2)
  FROM ages c JOIN ages p WHERE c.a <= 14 AND p.a BETWEEN 15 AND 65;
INSERT INTO AcceleratedBenefit SELECT a, round(0.10 + 0.010 * a, 2), round(0.20 + 0.020 * a, 2) FROM ages;

-- Guaranteed values per 1000 of face for the savings plans, by issue age and policy year (to age 65,
-- at least 30 years).
INSERT INTO CashValues (PlanCode, IssueAge, Duration, CashValue)
  SELECT p.pcode, i.a, d.a, min(1000, round(d.a * (12 + 0.4 * i.a), 0))
  FROM (SELECT '08S01' AS pcode UNION ALL SELECT '08F01') p JOIN ages i JOIN ages d
  WHERE i.a <= 60 AND d.a BETWEEN 1 AND max(30, 65 - i.a) ORDER BY p.pcode DESC, i.a, d.a;

-- ---------------------------------------------------------------- Face amount lists
INSERT INTO FaceValues (FaceCode, FaceVal) VALUES
  ('CancerSick', '50'), ('CancerSick', '100'), ('CancerSick', '150'), ('CancerSick', '200'),
  ('CancerAcc', '10000'), ('CancerAcc', '25000'), ('CancerAcc', '50000'),
  ('CancerIC', '100'), ('CancerIC', '200'), ('CancerIC', '300'),
  ('CancerFCD', '2500'), ('CancerFCD', '5000'), ('CancerFCD', '10000'),
  ('CancerFHD', '2500'), ('CancerFHD', '5000'), ('CancerFHD', '10000'),
  ('CancerBenUnit', '2'), ('CancerBenUnit', '3'),
  ('CancerHospAcc', '50'), ('CancerHospAcc', '100'), ('CancerHospAcc', '150'),
  ('Radiotherapy', '1000'), ('Radiotherapy', '2000'), ('Radiotherapy', '3000'),
  ('RadioInd', '1000'), ('RadioInd', '2000'), ('RadioInd', '3000'), ('RadioInd', '5000'),
  ('RadioSp', '1000'), ('RadioSp', '2000'), ('RadioSp', '3000'),
  ('RadioCoup', '2000'), ('RadioCoup', '3000'), ('RadioCoup', '5000'),
  ('RadioFam', '2000'), ('RadioFam', '3000'), ('RadioFam', '5000'),
  ('HeartIC', '100'), ('HeartIC', '200'), ('HeartIC', '300'),
  ('HeartFCD', '5000'), ('HeartFCD', '10000'), ('HeartFCD', '15000'),
  ('HeartFHD', '5000'), ('HeartFHD', '10000'), ('HeartFHD', '15000'),
  ('FCDInd', '5000'), ('FCDInd', '10000'), ('FCDInd', '15000'), ('FCDInd', '20000'), ('FCDInd', '25000'),
  ('FCDSp', '5000'), ('FCDSp', '10000'), ('FCDSp', '15000'), ('FCDSp', '20000'),
  ('FCDCoup', '10000'), ('FCDCoup', '20000'), ('FCDCoup', '30000'),
  ('FCDFam', '10000'), ('FCDFam', '20000'), ('FCDFam', '30000');

-- ---------------------------------------------------------------- Cancer (4) and Heart Care (7)
-- One plan per "<type> <rider>" SmallDesc, as Person.addCancerRider selects it; Acc/Sick/IC riders
-- take their amount into the name ("Acc " + first two digits, "Sick 100", "IC 200"), so they get one
-- plan per amount of their face list.  Rates: any age and sex, per Unit of the rider's face amount
-- (Basic, Transplant, ER Care and Increase Unit have face 1 or a unit count).  Riders stop at 65;
-- "Basic 66" is the older phone screen's basic plan for ages over 65.
INSERT INTO Products (ProdId, MenuId, [Desc]) SELECT 40 + n, 4, name FROM types;
INSERT INTO Products (ProdId, MenuId, [Desc]) SELECT 70 + n, 7, name FROM types WHERE code IN ('IND', 'FAM');
CREATE TEMP TABLE riders (menu INT, n INT, code TEXT, name TEXT, fromage INT, toage INT, facecode TEXT,
  rate NUMERIC, unit INT);
INSERT INTO riders VALUES
  (4, 1, 'B55', 'Basic 55', 0, 55, NULL, 12.50, 1), (4, 2, 'B55P', 'Basic 55 Plus', 0, 55, NULL, 16.75, 1),
  (4, 3, 'B55H', 'Basic 55.', 0, 55, NULL, 14.00, 1), (4, 4, 'B55PH', 'Basic 55 Plus.', 0, 55, NULL, 18.50, 1),
  (4, 5, 'B65', 'Basic 65', 0, 65, NULL, 19.25, 1), (4, 6, 'B65P', 'Basic 65 Plus', 0, 65, NULL, 25.50, 1),
  (4, 7, 'B66', 'Basic 66', 66, 80, NULL, 27.00, 1),
  (4, 8, 'TRP', 'Transplant', 0, 65, NULL, 2.25, 1), (4, 9, 'ERC', 'ER Care', 0, 65, NULL, 1.75, 1),
  (4, 10, 'ACC', 'Acc ', 0, 65, 'CancerAcc', 0.20, 1000), (4, 11, 'SCK', 'Sick ', 0, 65, 'CancerSick', 0.08, 1),
  (4, 12, 'IC', 'IC ', 0, 65, 'CancerIC', 0.05, 1),
  (4, 13, 'FDC', 'FD Cancer', 0, 65, NULL, 1.10, 1000), (4, 14, 'FDH', 'FD Heart', 0, 65, NULL, 1.25, 1000),
  (4, 15, 'IU55', 'Increase Unit 55', 0, 55, NULL, 6.25, 1), (4, 16, 'IU55P', 'Increase Unit 55 Plus', 0, 55, NULL, 8.40, 1),
  (4, 17, 'IU55H', 'Increase Unit 55.', 0, 55, NULL, 7.00, 1), (4, 18, 'IU55PH', 'Increase Unit 55 Plus.', 0, 55, NULL, 9.25, 1),
  (4, 19, 'IU65', 'Increase Unit 65', 0, 65, NULL, 9.60, 1), (4, 20, 'IU65P', 'Increase Unit 65 Plus', 0, 65, NULL, 12.75, 1),
  (4, 21, 'RAD', 'Radiotherapy', 0, 65, NULL, 1.50, 1000), (4, 22, 'AHO', 'Acc Hosp', 0, 65, NULL, 0.03, 1),
  (7, 1, '64A', 'Heart 64 A', 0, 64, NULL, 9.50, 1), (7, 2, '64B', 'Heart 64 B', 0, 64, NULL, 14.50, 1),
  (7, 3, '70A', 'Heart 70 A', 65, 70, NULL, 16.00, 1), (7, 4, '70B', 'Heart 70 B', 65, 70, NULL, 24.00, 1),
  (7, 5, 'IC', 'Heart IC', 0, 65, NULL, 0.05, 1), (7, 6, 'FDC', 'Heart FDC', 0, 65, NULL, 0.85, 1000),
  (7, 7, 'FDH', 'Heart FDH', 0, 65, NULL, 1.10, 1000);
INSERT INTO PlanControl (ControlCode, ProdId, [Desc], SmallDesc, FromAge, ToAge, Gender, Smoker, DisplayDesc,
  TerminationDate, IsManco, MinFaceValue, MaxFaceValue, AgeCalcMethod)
  SELECT CASE r.menu WHEN 4 THEN 'CAN-' ELSE 'HRT-' END || t.code || '-' || r.code, p.ProdId,
    t.name || ' ' || r.name || coalesce(CASE r.code WHEN 'ACC' THEN substr(f.FaceVal, 1, 2) ELSE f.FaceVal END, ''),
    t.name || ' ' || r.name || coalesce(CASE r.code WHEN 'ACC' THEN substr(f.FaceVal, 1, 2) ELSE f.FaceVal END, ''),
    r.fromage, r.toage, 'A', 'A', 'False', '2099-12-31', t.manco, 1, 50000, 'A'
  FROM riders r JOIN types t JOIN Products p ON p.MenuId = r.menu AND p.[Desc] = t.name
    LEFT JOIN FaceValues f ON f.FaceCode = r.facecode ORDER BY r.menu, t.n, r.n, f._id;
INSERT INTO PlanRate (PlanCode, ControlCode, [Desc], Age, Gender, Smoker, BasicRate, AccDeathPrem, WaiverPrem, DIRate,
  Unit, MonthlyFactor, ServiceFee)
  SELECT printf('%s%d%03d', CASE r.menu WHEN 4 THEN 'C' ELSE 'H' END, t.n + 1, r.n),
    CASE r.menu WHEN 4 THEN 'CAN-' ELSE 'HRT-' END || t.code || '-' || r.code, t.name || ' ' || trim(r.name),
    999, 'A', 'A', round(r.rate * CASE WHEN r.menu = 7 AND t.code = 'FAM' THEN 1.9 ELSE t.factor END, 2), 0, 0, 0,
    r.unit, 1, 0
  FROM riders r JOIN types t JOIN Products p ON p.MenuId = r.menu AND p.[Desc] = t.name ORDER BY r.menu, t.n, r.n;

-- ---------------------------------------------------------------- 1st Diag. Cancer (5) and Radiotherapy (6)
-- One plan per type (these menus take the product's first plan): "<type> 1st Cancer Diagnosis" rated
-- per 1000 by age 0-65 and sex, "<type> Radiotherapy" per 1000 at any age.
INSERT INTO Products (ProdId, MenuId, [Desc]) SELECT 50 + n, 5, name FROM types;
INSERT INTO Products (ProdId, MenuId, [Desc]) SELECT 60 + n, 6, name FROM types;
INSERT INTO PlanControl (ControlCode, ProdId, [Desc], SmallDesc, FromAge, ToAge, Gender, Smoker, DisplayDesc,
  TerminationDate, IsManco, MinFaceValue, MaxFaceValue, AgeCalcMethod)
  SELECT 'FCD-' || code, 50 + n, name || ' 1st Cancer Diagnosis', name || ' 1st Cancer Diagnosis', 0, 65, 'A', 'A',
    'False', '2099-12-31', manco, 5000, 30000, 'A' FROM types
  UNION ALL
  SELECT 'RAD-' || code, 60 + n, name || ' Radiotherapy', name || ' Radiotherapy', 0, 65, 'A', 'A',
    'False', '2099-12-31', manco, 1000, 5000, 'A' FROM types;
INSERT INTO PlanRate (PlanCode, ControlCode, [Desc], Age, Gender, Smoker, BasicRate, AccDeathPrem, WaiverPrem, DIRate,
  Unit, MonthlyFactor, ServiceFee)
  SELECT printf('D%d001', t.n + 1), 'FCD-' || t.code, t.name || ' 1st Cancer Diagnosis', a, g, 'A',
    round((0.15 + 0.012 * a) * s.factor * t.factor, 2), 0, 0, 0, 1000, 1, 0
  FROM types t JOIN ages JOIN sexes s ON g IN ('M', 'F') WHERE a <= 65 ORDER BY t.n, a, s.rowid;
INSERT INTO PlanRate (PlanCode, ControlCode, [Desc], Age, Gender, Smoker, BasicRate, AccDeathPrem, WaiverPrem, DIRate,
  Unit, MonthlyFactor, ServiceFee)
  SELECT printf('R%d001', n + 1), 'RAD-' || code, name || ' Radiotherapy', 999, 'A', 'A', round(1.60 * factor, 2),
    0, 0, 0, 1000, 1, 0 FROM types ORDER BY n;

COMMIT;
