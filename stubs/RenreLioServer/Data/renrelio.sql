-- The server stand-in's data (invented): the tables of the agent's database renrelio.db3, which the
-- server builds for each agent, and the server's own tables (PINs, e-sign prefixes, pushed rows).
-- Agent 1201 is the district manager of district 12 (third character '0'); 1234 and 1245 are its agents.
CREATE TABLE Agent (AgentID INTEGER PRIMARY KEY, AgentNumber TEXT, AgentName TEXT, CurrentMonth TEXT, LastSync TEXT);
CREATE TABLE Page (PageID INTEGER PRIMARY KEY, PageNumber INT, AgentNumber TEXT, CurrentMonth TEXT, AddressLine1 TEXT, AddressLine2 TEXT, AddressLine3 TEXT, City TEXT, State TEXT, Zip TEXT, TotPremium REAL, TotCollection REAL, WorstDLP TEXT, WorstDLPMult INT, IsAllEFT INT);
CREATE TABLE Policy (PolicyID INTEGER PRIMARY KEY, PageID INT, PolicyNumber TEXT, PolicyPlan TEXT, Premium REAL, DLP TEXT, FirstName TEXT, LastName TEXT, Phone TEXT, EFTIndicator INT, IsPage INT, OrigDLPMult INT, CurDLPMult INT, AgentNumber TEXT, NumberPlan TEXT, SSN TEXT, LastIssue INT, PayDay INT, PDUpdated INT, FaceAmount REAL, PDAID TEXT);
CREATE TABLE Transactions (TransactionID INTEGER PRIMARY KEY, Amount REAL, AgentNumber TEXT, PolicyNumber TEXT, PolicyPlan TEXT, TransactionDate TEXT, UploadDate TEXT, CollectingAgent TEXT, BatchNumber TEXT, PDABatchStatus TEXT, ClosedBatchTimeStamp TEXT, CurrentMonth TEXT, CurDLPMult INT, PagePremium REAL,
  NonCashOption1Type INT, NonCashOption1Number TEXT, NonCashOption1Amt REAL, NonCashOption2Type INT, NonCashOption2Number TEXT, NonCashOption2Amt REAL, NonCashOption3Type INT, NonCashOption3Number TEXT, NonCashOption3Amt REAL,
  Reason TEXT, CollectionType TEXT, DepositStamp TEXT, SentToMain INT, Source TEXT, PDAID TEXT);
CREATE TABLE OtherBusiness (OtherBusinessID INTEGER PRIMARY KEY, Application TEXT, PlanNumber TEXT, Amount REAL, AgentNumber TEXT, TransDate TEXT, IsNewBusiness INT, PolicyNumber TEXT, UploadDate TEXT, CurrentMonth TEXT, NonCashOptionType INT, NonCashOptionNumber TEXT, NonCashOptionAmt REAL, Premium REAL, PremMult INT, Name TEXT, PhoneNumber TEXT, UploadedFlag INT, BatchNumber TEXT, PDABatchStatus TEXT, ClosedBatchTimeStamp TEXT, CollectionType TEXT, DepositStamp TEXT, SentToMain INT, Source TEXT, PDAID TEXT);
CREATE TABLE Audit (AuditID INTEGER PRIMARY KEY, CreationDate TEXT, Description TEXT, Type INT, AgentNumber TEXT, PDAID TEXT);
CREATE TABLE Client (Id INTEGER PRIMARY KEY, FirstName TEXT, MiddleNameInitial TEXT, Paternal TEXT, Maternal TEXT, Telephone1 TEXT,
  PostalAddress1 TEXT, PostalAddress2 TEXT, PostalCity TEXT, PostalState TEXT, PostalZip TEXT, PhysicalAddress1 TEXT, PhysicalAddress2 TEXT, PhysicalCity TEXT, PhysicalState TEXT, PhysicalZip TEXT, Telephone2 TEXT, Email TEXT);
CREATE TABLE Vehicle (Id INTEGER PRIMARY KEY, ClientId INT, SSN TEXT, SSNL4 TEXT, LicensePlate TEXT, LicenseExpirationMonth INTEGER, LicenseExpirationYear INTEGER, Maker TEXT, Model TEXT, Year INT, SalesDate TEXT, RenewalDate TEXT, VIN TEXT, RegistrationNumber TEXT, PlanCode TEXT, DebitNumber TEXT, PageId INT, PolicyAmount REAL, PaidAmount REAL, Company TEXT,
  TransferToLicensePlate TEXT, TransferToLicenseExpirationMonth INT, TransferToLicenseExpirationYear INT, PolicyID INT, Installments INT, PolicyNumber TEXT, Status TEXT);
CREATE TABLE PolicyLoans (PolicyNumber TEXT, POName TEXT, PolicyPlan TEXT);
CREATE TABLE NonCashTypes (NonCashTypeID INTEGER PRIMARY KEY, Description TEXT);

-- The server's own tables: never copied into an agent's download.
CREATE TABLE AgentPin (AgentNumber TEXT PRIMARY KEY, PIN TEXT, SecretaryPIN TEXT);
CREATE TABLE ESignPrefix (Prefix TEXT PRIMARY KEY, AgentNumber TEXT);

INSERT INTO Agent VALUES (1, '1201', 'MARIA RIVERA', '2026-12-01T00:00:00', '2026-12-01T08:00:00');
INSERT INTO Agent VALUES (2, '1234', 'JOSE ORTIZ', '2026-12-01T00:00:00', '2026-12-01T08:30:00');
INSERT INTO Agent VALUES (3, '1245', 'LUIS VARGAS', '2026-12-01T00:00:00', '2026-12-01T08:45:00');
INSERT INTO AgentPin VALUES ('1201', '7301', '4120');
INSERT INTO AgentPin VALUES ('1234', '7334', '4134');
INSERT INTO AgentPin VALUES ('1245', '7345', '4145');

INSERT INTO NonCashTypes VALUES (1, 'Cheque');
INSERT INTO NonCashTypes VALUES (2, 'Money Order');
INSERT INTO NonCashTypes VALUES (3, 'Debit Card');

INSERT INTO Page VALUES (1, 101, '1234', '2026-12-01T00:00:00', '12 CALLE SOL', 'URB. LAS FLORES', '', 'PONCE', 'PR', '00716', 60.5, 0, '2026-10-01T00:00:00', 10, NULL);
INSERT INTO Page VALUES (2, 102, '1234', '2026-12-01T00:00:00', '45 AVE. CENTRAL', '', '', 'PONCE', 'PR', '00717', 32.0, 12.0, '2026-11-01T00:00:00', 11, NULL);
INSERT INTO Page VALUES (3, 103, '1234', '2026-12-01T00:00:00', '8 CALLE LUNA', '', '', 'JUANA DIAZ', 'PR', '00795', 25.0, 0, '2026-11-01T00:00:00', 11, 1);
INSERT INTO Page VALUES (4, 201, '1201', '2026-12-01T00:00:00', '3 CALLE MAR', '', '', 'SALINAS', 'PR', '00751', 41.25, 0, '2026-09-01T00:00:00', 9, NULL);
INSERT INTO Page VALUES (5, 104, '1245', '2026-12-01T00:00:00', '20 CALLE PAZ', '', '', 'COAMO', 'PR', '00769', 18.0, 18.0, '2026-12-01T00:00:00', 12, NULL);

INSERT INTO Policy VALUES (1, 1, '1000101', '01201', 25.5, '2026-10-01T00:00:00', 'ANA', 'TORRES', '7875550101', 0, 1, 10, 10, '1234', '01201', '583-11-0101', 1, 5, 0, 10000, NULL);
INSERT INTO Policy VALUES (2, 1, '1000102', '01203', 20.0, '2026-11-01T00:00:00', 'LUIS', 'TORRES', '7875550101', 0, 0, 11, 11, '1234', '01203', '583-11-0102', 0, 5, 0, 8000, NULL);
INSERT INTO Policy VALUES (3, 1, '1000103', '02100', 15.0, '2026-11-01T00:00:00', 'ROSA', 'TORRES', '7875550101', 0, 0, 11, 11, '1234', '02100', '583-11-0103', 0, 5, 0, 5000, NULL);
INSERT INTO Policy VALUES (4, 2, '1000201', '01201', 32.0, '2026-11-01T00:00:00', 'PEDRO', 'SANTIAGO', '7875550201', 0, 1, 11, 11, '1234', '01201', '583-11-0201', 1, 15, 0, 12000, NULL);
INSERT INTO Policy VALUES (5, 3, '1000301', '01201', 25.0, '2026-11-01T00:00:00', 'CARMEN', 'VEGA', '7875550301', 1, 1, 11, 11, '1234', '01201', '583-11-0301', 1, 20, 0, 9000, NULL);
INSERT INTO Policy VALUES (6, 4, '2000101', '01201', 41.25, '2026-09-01T00:00:00', 'JUAN', 'COLON', '7875550401', 0, 1, 9, 9, '1201', '01201', '583-11-0401', 1, 10, 0, 15000, NULL);
INSERT INTO Policy VALUES (7, 5, '1000401', '01203', 18.0, '2026-12-01T00:00:00', 'NILDA', 'ORTEGA', '7875550701', 0, 1, 12, 12, '1245', '01203', '583-11-0701', 1, 10, 0, 6000, NULL);

INSERT INTO Transactions (TransactionID, Amount, AgentNumber, PolicyNumber, PolicyPlan, TransactionDate, UploadDate, CollectingAgent, BatchNumber, PDABatchStatus, CurrentMonth, CurDLPMult, PagePremium, NonCashOption1Type, NonCashOption1Number, NonCashOption1Amt, CollectionType, SentToMain, Source)
  VALUES (1, 12.0, '1234', '1000201', '01201', '2026-12-02T10:15:00', '2026-12-02T18:00:00', '1234', '0215', 'P', '2026-12-01T00:00:00', 11, 32.0, 1, '5521', 12.0, 'PRM', 1, 'PDA');
INSERT INTO Transactions (TransactionID, Amount, AgentNumber, PolicyNumber, PolicyPlan, TransactionDate, UploadDate, CollectingAgent, BatchNumber, PDABatchStatus, CurrentMonth, CurDLPMult, PagePremium, NonCashOption1Type, NonCashOption1Number, NonCashOption1Amt, CollectionType, SentToMain, Source)
  VALUES (2, 18.0, '1245', '1000401', '01203', '2026-12-05T14:20:00', '2026-12-05T18:00:00', '1245', '0216', 'P', '2026-12-01T00:00:00', 12, 18.0, NULL, NULL, NULL, 'PRM', 1, 'PDA');

INSERT INTO OtherBusiness (OtherBusinessID, Application, PlanNumber, Amount, AgentNumber, TransDate, IsNewBusiness, PolicyNumber, UploadDate, CurrentMonth, NonCashOptionType, NonCashOptionNumber, NonCashOptionAmt, Premium, PremMult, Name, PhoneNumber, UploadedFlag, BatchNumber, PDABatchStatus, CollectionType, SentToMain, Source)
  VALUES (1, 'A5501', '01201', 30.0, '1234', '2026-12-03T11:00:00', 1, '', '2026-12-03T18:00:00', '2026-12-01T00:00:00', NULL, NULL, NULL, 30.0, 1, 'ELENA CRUZ', '7875550501', 1, '0011', 'P', 'PRN', 1, 'PDA');
INSERT INTO OtherBusiness (OtherBusinessID, Application, PlanNumber, Amount, AgentNumber, TransDate, IsNewBusiness, PolicyNumber, UploadDate, CurrentMonth, NonCashOptionType, NonCashOptionNumber, NonCashOptionAmt, Premium, PremMult, Name, PhoneNumber, UploadedFlag, BatchNumber, PDABatchStatus, CollectionType, SentToMain, Source)
  VALUES (2, '', '', 45.0, '1234', '2026-12-04T09:30:00', 0, '7000301', '2026-12-04T18:00:00', '2026-12-01T00:00:00', NULL, NULL, NULL, 45.0, 1, 'PABLO RIOS', '7875550601', 1, '0012', 'P', 'SRO-P', 1, 'PDA');

INSERT INTO PolicyLoans VALUES ('3000101', 'ISABEL MORALES', '05100');

INSERT INTO Client VALUES (1, 'PABLO', 'A', 'RIOS', 'LOPEZ', '7875550601',
  'PO BOX 301', '', 'PONCE', 'PR', '00716', '12 CALLE SOL', 'URB. LAS FLORES', 'PONCE', 'PR', '00716', '7875550611', 'pablo.rios@example.com');
INSERT INTO Client VALUES (2, 'SONIA', '', 'MENDEZ', 'DIAZ', '7875550602',
  '45 AVE. CENTRAL', 'APT. 2', 'PONCE', 'PR', '00717', '45 AVE. CENTRAL', 'APT. 2', 'PONCE', 'PR', '00717', '', '');
INSERT INTO Vehicle VALUES (1, 1, '583-22-0301', '0301', 'HXK-301', 6, 2027, 'TOYOTA', 'COROLLA', 2021, '2021-05-10T00:00:00', '2027-06-01T00:00:00', '2T1BURHE0MC000301', 'R-300301', 'SRO01', '1234', 1, 540.0, 45.0, 'AUTO SEGURO', '', 0, 0, 0, 12, '7000301', 'A');
INSERT INTO Vehicle VALUES (2, 2, '583-22-0302', '0302', 'JMT-702', 2, 2027, 'HONDA', 'CIVIC', 2019, '2019-02-01T00:00:00', '2027-03-01T00:00:00', '2HGFC2F50KH000702', 'R-300702', 'SRO01', '1234', 2, 480.0, 0, 'AUTO SEGURO', '', 0, 0, 0, 12, '7000302', 'A');

INSERT INTO ESignPrefix VALUES ('EA', NULL);
INSERT INTO ESignPrefix VALUES ('EB', NULL);
INSERT INTO ESignPrefix VALUES ('EC', NULL);
INSERT INTO ESignPrefix VALUES ('ED', NULL);
INSERT INTO ESignPrefix VALUES ('EE', NULL);
INSERT INTO ESignPrefix VALUES ('EF', NULL);

-- More e-sign prefixes (40 in all), handed out once each by PDA.aspx/NextSyncCount.
INSERT INTO ESignPrefix VALUES ('EG', NULL);
INSERT INTO ESignPrefix VALUES ('EH', NULL);
INSERT INTO ESignPrefix VALUES ('EI', NULL);
INSERT INTO ESignPrefix VALUES ('EJ', NULL);
INSERT INTO ESignPrefix VALUES ('EK', NULL);
INSERT INTO ESignPrefix VALUES ('EL', NULL);
INSERT INTO ESignPrefix VALUES ('EM', NULL);
INSERT INTO ESignPrefix VALUES ('EN', NULL);
INSERT INTO ESignPrefix VALUES ('EO', NULL);
INSERT INTO ESignPrefix VALUES ('EP', NULL);
INSERT INTO ESignPrefix VALUES ('EQ', NULL);
INSERT INTO ESignPrefix VALUES ('ER', NULL);
INSERT INTO ESignPrefix VALUES ('ES', NULL);
INSERT INTO ESignPrefix VALUES ('ET', NULL);
INSERT INTO ESignPrefix VALUES ('EU', NULL);
INSERT INTO ESignPrefix VALUES ('EV', NULL);
INSERT INTO ESignPrefix VALUES ('EW', NULL);
INSERT INTO ESignPrefix VALUES ('EX', NULL);
INSERT INTO ESignPrefix VALUES ('EY', NULL);
INSERT INTO ESignPrefix VALUES ('EZ', NULL);
INSERT INTO ESignPrefix VALUES ('FA', NULL);
INSERT INTO ESignPrefix VALUES ('FB', NULL);
INSERT INTO ESignPrefix VALUES ('FC', NULL);
INSERT INTO ESignPrefix VALUES ('FD', NULL);
INSERT INTO ESignPrefix VALUES ('FE', NULL);
INSERT INTO ESignPrefix VALUES ('FF', NULL);
INSERT INTO ESignPrefix VALUES ('FG', NULL);
INSERT INTO ESignPrefix VALUES ('FH', NULL);
INSERT INTO ESignPrefix VALUES ('FI', NULL);
INSERT INTO ESignPrefix VALUES ('FJ', NULL);
INSERT INTO ESignPrefix VALUES ('FK', NULL);
INSERT INTO ESignPrefix VALUES ('FL', NULL);
INSERT INTO ESignPrefix VALUES ('FM', NULL);
INSERT INTO ESignPrefix VALUES ('FN', NULL);

-- More of the server's own tables, never copied into an agent's download: settings (the version and
-- file of each Installer.aspx update; ProcessOnPush 1 = pushed rows are processed at once, 0 = they
-- wait, and HasUnproccessedTransactions answers true, until Admin.aspx/Process), the rows the devices
-- pushed (one per table and PDAID, so a repeated push adds nothing), the pushed applications and
-- prospects, and the application templates (filled at the first start from Data/templates/*.json).
CREATE TABLE Setting (Name TEXT PRIMARY KEY, Value TEXT);
CREATE TABLE PushedRow (PushedRowID INTEGER PRIMARY KEY, TableName TEXT, PDAID TEXT, AgentNumber TEXT, RowJson TEXT, PushDate TEXT, IsProcessed INT, ProcessedDate TEXT, UNIQUE (TableName, PDAID));
CREATE TABLE PushedApplication (PushedApplicationID INTEGER PRIMARY KEY, Kind TEXT, AgentNumber TEXT, PDAID TEXT UNIQUE, EsignNumber TEXT, Name TEXT, Number TEXT, Description TEXT, CreatedAt TEXT, UpdatedAt TEXT, Json TEXT, UploadDate TEXT, IsProcessed INT, ProcessedDate TEXT);
CREATE TABLE ApplicationTemplate (Number TEXT PRIMARY KEY, Name TEXT, Description TEXT, Json TEXT);

INSERT INTO Setting VALUES ('AndroidVersion', '2.2.0.0');
INSERT INTO Setting VALUES ('AndroidFile', 'renrelio_update.apk');
INSERT INTO Setting VALUES ('AndroidCalcDBVersion', '1.0.0.0');
INSERT INTO Setting VALUES ('AndroidCalcDBFile', 'calculator.db');
INSERT INTO Setting VALUES ('ProcessOnPush', '1');

-- Applications agent 1234 pushed before, which PDA.aspx/GetForms gives back: one processed, which
-- comes back as a saved form (status 4) whose answers a new application can import, and one not
-- processed yet, a prospect's, which comes back in progress (status 2) to be completed again.
INSERT INTO PushedApplication (Kind, AgentNumber, PDAID, EsignNumber, Name, Number, Description, CreatedAt, UpdatedAt, Json, UploadDate, IsProcessed, ProcessedDate)
  VALUES ('Application', '1234', '6f1c2a9e-0b7d-4e51-9a43-1234000000a1', 'FA07', 'CARMEN DIAZ - Accident', '233', 'Completed: 11/20/2026 10:15:00 AM',
  '2026-11-20T09:40:00', '2026-11-20T10:15:00', '{"controls":[{"title":"Proposed Insured","elements":[{"type":"FullName","id":"primary_insured_name","label":"Full Name","required":true},{"type":"SocialSecurity","id":"primary_insured_ssn","label":"SSN","required":true},{"type":"Sex","id":"primary_insured_sex","label":"Sex","required":true},{"type":"PhoneNumber","id":"primary_insured_phone_number_1","label":"Phone","required":true},{"type":"Address","id":"primary_insured_address","label":"Address","required":true}]}],"data":{"primary_insured_name":{"firstName":"CARMEN","initial":"L","lastName":"DIAZ","mothersLastName":"VEGA"},"primary_insured_ssn":{"value":"584112233"},"primary_insured_sex":{"sex":"female"},"primary_insured_phone_number_1":{"value":"7875550303"},"primary_insured_address":{"urbPoboxHcRr":"URB. LAS FLORES","numberStreet":"12 CALLE SOL","city":"PONCE","zip":"00716","country":"PR"},"premium":"4.75","premium_to_collect":"4.75","plan":"865","planName":"Accident","eSign":"FA07"}}', '2026-11-20T18:00:00', 1, '2026-11-21T08:00:00');
INSERT INTO PushedApplication (Kind, AgentNumber, PDAID, EsignNumber, Name, Number, Description, CreatedAt, UpdatedAt, Json, UploadDate, IsProcessed, ProcessedDate)
  VALUES ('Application', '1234', '6f1c2a9e-0b7d-4e51-9a43-1234000000a2', 'FA08', 'Auto Liability', '987', 'Last Saved: 12/2/2026 3:30:00 PM',
  '2026-12-02T15:10:00', '2026-12-02T15:30:00', '{"controls":[{"title":"Prospect","elements":[{"type":"FullName","id":"primary_insured_name","label":"Full Name","required":true},{"type":"PhoneNumber","id":"primary_insured_phone_number_1","label":"Phone","required":true},{"type":"TextField","id":"vehicle_make","label":"Make"},{"type":"TextField","id":"vehicle_model","label":"Model"},{"type":"TextField","id":"vehicle_plate","label":"License Plate"}]}],"data":{"is_prospect":true,"planName":"Auto Liability","eSign":"FA08"}}', '2026-12-02T18:00:00', 0, NULL);
