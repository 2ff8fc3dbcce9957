-- Database of the Activation Server, in the MariaDB dialect (MariaDB 10.11, sql_mode MSSQL, case-insensitive
-- collation). It stands where the Microsoft SQL Server database would be: the code reaches it through
-- System.Data.SqlClient and the stand-in in stubs/SqlServer. Loaded by run.sh when the database is new.
-- Types follow what the code reads: int where it reads GetInt32/Convert.ToInt32, BOOLEAN (sent as bit) where
-- it reads GetBoolean or writes 1/0, DATETIME for dates, VARCHAR/TEXT for nvarchar.

CREATE TABLE tblWASActivation (
  idWASActivation INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Projectname VARCHAR(50), ModuleID VARCHAR(50), Keytype INT, Entrykey VARCHAR(255), IsLocked BOOLEAN,
  Tries INT DEFAULT 0, MaxTries INT, CheckLicenceDays INT, ExternalGroup VARCHAR(50), ExternalId VARCHAR(50),
  Notice TEXT, Reseller VARCHAR(255), IsAbused INT, ExpiresAt DATETIME(3), ExpiresAfterDays INT,
  LicenceInfo VARCHAR(1000), MaxVersion VARCHAR(50),
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40),
  KEY (Entrykey), KEY (Projectname)
);

CREATE TABLE tblWASRequest (
  idWASRequest INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Projectname VARCHAR(50), LicenceID VARCHAR(255), eMail VARCHAR(255), TheKey VARCHAR(255), FileVersion INT,
  FileDate DATETIME(3), LPVersion VARCHAR(50), Customername VARCHAR(255), OEMname VARCHAR(255), RunNo INT,
  ModuleID VARCHAR(50), IPAddress VARCHAR(50), RequestTime DATETIME(3), Ticket VARCHAR(255), Requesttype INT,
  Result INT, Hostname VARCHAR(255), Domain VARCHAR(255), Username VARCHAR(255), OS VARCHAR(255),
  LVSName VARCHAR(255), Code VARCHAR(255), Downloadmode INT, Reseller VARCHAR(255), AppVersion VARCHAR(255),
  Additional LONGTEXT, CallerType VARCHAR(50), IsReactivation BOOLEAN, SystemID VARCHAR(100),
  UsedInstcodeType INT, Downloaded BOOLEAN, Uploaded BOOLEAN,
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40),
  KEY (TheKey)
);

CREATE TABLE tblHistory (
  idHistory INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxWASRequest INT, idxWASActivation INT, Active INT, Try INT, Result INT, NextCheckLicence DATETIME(3),
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40),
  KEY (idxWASRequest), KEY (idxWASActivation)
);

CREATE TABLE tblInstcode (
  idInstcode INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxWASRequest INT, Code INT, Instcode VARCHAR(50),
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40),
  KEY (idxWASRequest)
);

CREATE TABLE tblAnswer (
  idAnswer INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxWASRequest INT, Sentkey VARCHAR(255), Keytype INT, IsAcknowledged BOOLEAN, SetInstcodeType INT,
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40),
  KEY (idxWASRequest)
);

CREATE TABLE tblToAcknowledge (
  idToAcknowledge INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxWASRequest INT, idxWASActivation INT, idxHistory INT, AckType INT, Ticket VARCHAR(255),
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40)
);

CREATE TABLE tblBlacklist (
  idBlacklist INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Projectname VARCHAR(255), [Condition] VARCHAR(255),
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40)
);

CREATE TABLE tblLVSActivationSlot (
  idLVSActivationSlot INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxHistory INT, idxLicValueSet INT, Uploaded DATETIME(3), Applied DATETIME(3),
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40)
);

CREATE TABLE tblCustomerInfo (
  idCustomerInfo INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  CustomerNumber VARCHAR(250), CompanyName VARCHAR(250), FirstName VARCHAR(250), LastName VARCHAR(250),
  Salutation VARCHAR(250), AcademicTitle VARCHAR(250), JobTitle VARCHAR(250), StreetAddress1 VARCHAR(250),
  StreetAddress2 VARCHAR(250), ZIP VARCHAR(250), City VARCHAR(250), State VARCHAR(250), Country VARCHAR(250),
  Phone1 VARCHAR(250), Phone2 VARCHAR(250), eMail VARCHAR(250), Language VARCHAR(250), WebAddress VARCHAR(250),
  Newsletter1 BOOLEAN, Newsletter2 BOOLEAN, Newsletter3 BOOLEAN, Newsletter4 BOOLEAN,
  Customer1 VARCHAR(250), Customer2 VARCHAR(250), EntryKey VARCHAR(255), Projectname VARCHAR(50), AddressType INT,
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40)
);

-- Links customers and resellers to keys; the code inserts without checking, so the pair is not unique.
CREATE TABLE tblCustomerInfoWASActivation (
  idxCustomerInfo INT, idxWASActivation INT,
  KEY (idxCustomerInfo), KEY (idxWASActivation)
);

CREATE TABLE tblCustomerInfoReferenceId (
  idCustomerInfoReferenceId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxCustomerInfo INT, ReferenceId VARCHAR(255),
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40)
);

CREATE TABLE tblLicValueSet (
  idLicValueSet INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  LVSName VARCHAR(250), LVSSource VARCHAR(250), Sourcetype INT, code VARCHAR(250),
  LastUploaded DATETIME(3), LastDownloaded DATETIME(3),
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40)
);

CREATE TABLE tblLicValueGroup (
  idLicValueGroup INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxLicValueSet INT, Grouptype INT, ModuleID VARCHAR(50),
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40),
  KEY (idxLicValueSet)
);

CREATE TABLE tblLicValuePart (
  idLicValuePart INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxLicValueGroup INT, Parttype INT, PartID INT, Partname VARCHAR(250),
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40),
  KEY (idxLicValueGroup)
);

CREATE TABLE tblLicValue (
  idLicValue INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxLicValuePart INT, LVToken INT, LVValue VARCHAR(4000), LVName VARCHAR(255), Modifier INT,
  LVChangeValue VARCHAR(4000), isVisible BOOLEAN, isSystem BOOLEAN, Tag INT, LastApplied DATETIME(3),
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40),
  KEY (idxLicValuePart)
);

CREATE TABLE tblLVSActivation (
  idLVSActivation INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxLicValueSet INT, idxWASActivation INT,
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40),
  KEY (idxLicValueSet), KEY (idxWASActivation)
);

-- Which licence values the views show, per project ('*' = every project without rows of its own).
CREATE TABLE tblLVSCtrl (
  idLVSCtrl INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Projectname VARCHAR(50), Grouptype INT, Parttype INT, Token INT, IsVisible BOOLEAN, IsInternal BOOLEAN,
  IsReadOnly BOOLEAN, Sortorder INT, Datatype INT, Caption VARCHAR(250),
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40)
);

CREATE TABLE tblUser (
  idUser INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Username VARCHAR(50), Password VARCHAR(50), FirstName VARCHAR(50), LastName VARCHAR(50), Alias VARCHAR(50),
  eMail VARCHAR(255), IsAdministrator BOOLEAN, ViewAndModify BOOLEAN, Tools BOOLEAN, IsActive BOOLEAN,
  ChangePassword BOOLEAN, CreateKeys BOOLEAN, Reports BOOLEAN, Language VARCHAR(50), LastLogin DATETIME(3),
  DateFormat VARCHAR(40), DisplayFieldsWASRequest VARCHAR(255), DisplayFieldsWASActivation VARCHAR(255),
  GridFontSize VARCHAR(40), GridRowCount INT, ReportGenTimeout INT, DefaultProject VARCHAR(255),
  AllProjects BOOLEAN, ShowModulename BOOLEAN, SessionTimeout INT, Timezone VARCHAR(250),
  TransactionPeriodInMonths INT,
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40)
);

CREATE TABLE tblUserNotification (
  idUserNotification INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxUser INT, NotificationId VARCHAR(255), Rejected BOOLEAN,
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40)
);

CREATE TABLE tblAccessList (
  idAccessList INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(40), isBlacklist BOOLEAN, Internal BOOLEAN, Type INT,
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40)
);

CREATE TABLE tblAccessListItem (
  idAccessListItem INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxAccessList INT, Value VARCHAR(50),
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40)
);

CREATE TABLE tblUserAccessList (
  idxUser INT, idxAccessList INT
);

CREATE TABLE tblProject (
  idProject INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ProjectId VARCHAR(255), Projectname VARCHAR(50)
);

CREATE TABLE tblProjectUser (
  idProjectUser INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxProject INT, idxUser INT
);

CREATE TABLE tblShop (
  idShop INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(50), Description VARCHAR(255), Active BOOLEAN
);

CREATE TABLE tblShopArticle (
  idShopArticle INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxShop INT, idxProject INT, ModuleId VARCHAR(255), ShopId VARCHAR(255), Days INT, ExpiryDate VARCHAR(255),
  NetworkLicense BOOLEAN, SingleUserLicense INT
);

CREATE TABLE tblFieldMapping (
  idFieldMapping INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  idxShop INT, Field VARCHAR(255), Control VARCHAR(255), XPath VARCHAR(4000)
);

CREATE TABLE tblCompanyInformation (
  idCompanyInformation INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  CompanyName VARCHAR(250), Logo VARCHAR(250), HostingPackage INT, GTCAccepted BOOLEAN, GTCAcceptedBy VARCHAR(40),
  HostingID VARCHAR(20), HostingValidFrom DATETIME(3), HostingValidTo DATETIME(3), Timezone VARCHAR(250),
  Created DATETIME(3), CreatedBy VARCHAR(40), Modified DATETIME(3), ModifiedBy VARCHAR(40)
);

CREATE TABLE tblVersion (
  VersionNo INT
);

-- A request with its history row, key, customer and reseller (EditActivationRequest, request grids).
CREATE VIEW vRequest AS
SELECT R.*, H.idHistory, H.Active, H.Try, H.Result AS tblHistory_Result, H.NextCheckLicence,
       A.idWASActivation, A.Tries, A.MaxTries, A.Keytype, A.Entrykey,
       C.CompanyName, C.eMail AS eMailCustomer, RS.CompanyName AS CompanyNameReseller, RS.eMail AS eMailReseller
FROM tblWASRequest R
LEFT JOIN tblHistory H ON H.idHistory = (SELECT MAX(H2.idHistory) FROM tblHistory H2 WHERE H2.idxWASRequest = R.idWASRequest)
LEFT JOIN tblWASActivation A ON A.idWASActivation = H.idxWASActivation
LEFT JOIN tblCustomerInfo C ON C.idCustomerInfo = (SELECT MIN(L.idxCustomerInfo) FROM tblCustomerInfoWASActivation L
    JOIN tblCustomerInfo X ON X.idCustomerInfo = L.idxCustomerInfo AND IFNULL(X.AddressType, 1) = 1
    WHERE L.idxWASActivation = A.idWASActivation)
LEFT JOIN tblCustomerInfo RS ON RS.idCustomerInfo = (SELECT MIN(L.idxCustomerInfo) FROM tblCustomerInfoWASActivation L
    JOIN tblCustomerInfo X ON X.idCustomerInfo = L.idxCustomerInfo AND X.AddressType = 2
    WHERE L.idxWASActivation = A.idWASActivation);

-- One row per key, with its customer, reseller and latest request (lpwaseditkey, key grids, reports).
CREATE VIEW vActivation AS
SELECT A.*, C.idCustomerInfo, C.CompanyName, C.eMail,
       RS.idCustomerInfo AS idCustomerInfoReseller, RS.CompanyName AS CompanyNameReseller,
       (SELECT MAX(H.idxWASRequest) FROM tblHistory H WHERE H.idxWASActivation = A.idWASActivation) AS idWASRequest,
       (SELECT R.Customername FROM tblHistory H JOIN tblWASRequest R ON R.idWASRequest = H.idxWASRequest
         WHERE H.idxWASActivation = A.idWASActivation ORDER BY R.RequestTime DESC, R.idWASRequest DESC LIMIT 1) AS Customername,
       (SELECT R.Result FROM tblHistory H JOIN tblWASRequest R ON R.idWASRequest = H.idxWASRequest
         WHERE H.idxWASActivation = A.idWASActivation ORDER BY R.RequestTime DESC, R.idWASRequest DESC LIMIT 1) AS Result,
       (SELECT H.Result FROM tblHistory H WHERE H.idxWASActivation = A.idWASActivation
         ORDER BY H.idHistory DESC LIMIT 1) AS tblHistory_Result
FROM tblWASActivation A
LEFT JOIN tblCustomerInfo C ON C.idCustomerInfo = (SELECT MIN(L.idxCustomerInfo) FROM tblCustomerInfoWASActivation L
    JOIN tblCustomerInfo X ON X.idCustomerInfo = L.idxCustomerInfo AND IFNULL(X.AddressType, 1) = 1
    WHERE L.idxWASActivation = A.idWASActivation)
LEFT JOIN tblCustomerInfo RS ON RS.idCustomerInfo = (SELECT MIN(L.idxCustomerInfo) FROM tblCustomerInfoWASActivation L
    JOIN tblCustomerInfo X ON X.idCustomerInfo = L.idxCustomerInfo AND X.AddressType = 2
    WHERE L.idxWASActivation = A.idWASActivation);

DELIMITER //

-- Copies licence file (value set) @idLicValueSet with all its groups, parts and values and links the copy to
-- the key @Entrykey (preferring a key of the source file's project). Selects the new idLicValueSet;
-- 0 when no such key exists, -2 when the source set is missing or not given, -1 on an unexpected error.
CREATE PROCEDURE lpCopyLicenseFile(idLicValueSet VARCHAR(50), Entrykey VARCHAR(255))
proc: BEGIN
  DECLARE vSource, vAct, vNew, vGroup, vNewGroup, vPart, vNewPart INT;
  DECLARE vProject VARCHAR(50);
  DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; SELECT -1 AS Result; END;

  SET vSource = (SELECT S.idLicValueSet FROM tblLicValueSet S WHERE S.idLicValueSet = idLicValueSet);
  IF vSource IS NULL THEN SELECT -2 AS Result; LEAVE proc; END IF;
  SET vProject = (SELECT A.Projectname FROM tblLVSActivation LA JOIN tblWASActivation A ON A.idWASActivation = LA.idxWASActivation
                  WHERE LA.idxLicValueSet = vSource ORDER BY LA.idLVSActivation LIMIT 1);
  SET vAct = (SELECT A.idWASActivation FROM tblWASActivation A WHERE A.Entrykey = Entrykey
              ORDER BY IFNULL(A.Projectname = vProject, 0) DESC, A.idWASActivation DESC LIMIT 1);
  IF vAct IS NULL THEN SELECT 0 AS Result; LEAVE proc; END IF;

  START TRANSACTION;
  INSERT INTO tblLicValueSet (LVSName, LVSSource, Sourcetype, code, LastUploaded, LastDownloaded, Created, CreatedBy)
    SELECT S.LVSName, S.LVSSource, S.Sourcetype, S.code, S.LastUploaded, S.LastDownloaded, NOW(), S.CreatedBy
    FROM tblLicValueSet S WHERE S.idLicValueSet = vSource;
  SET vNew = LAST_INSERT_ID();
  SET vGroup = (SELECT MIN(G.idLicValueGroup) FROM tblLicValueGroup G WHERE G.idxLicValueSet = vSource);
  WHILE vGroup IS NOT NULL DO
    INSERT INTO tblLicValueGroup (idxLicValueSet, Grouptype, ModuleID, Created, CreatedBy)
      SELECT vNew, G.Grouptype, G.ModuleID, NOW(), G.CreatedBy FROM tblLicValueGroup G WHERE G.idLicValueGroup = vGroup;
    SET vNewGroup = LAST_INSERT_ID();
    SET vPart = (SELECT MIN(P.idLicValuePart) FROM tblLicValuePart P WHERE P.idxLicValueGroup = vGroup);
    WHILE vPart IS NOT NULL DO
      INSERT INTO tblLicValuePart (idxLicValueGroup, Parttype, PartID, Partname, Created, CreatedBy)
        SELECT vNewGroup, P.Parttype, P.PartID, P.Partname, NOW(), P.CreatedBy FROM tblLicValuePart P WHERE P.idLicValuePart = vPart;
      SET vNewPart = LAST_INSERT_ID();
      INSERT INTO tblLicValue (idxLicValuePart, LVToken, LVValue, LVName, Modifier, LVChangeValue, isVisible, isSystem, Tag,
                               LastApplied, Created, CreatedBy)
        SELECT vNewPart, V.LVToken, V.LVValue, V.LVName, V.Modifier, V.LVChangeValue, V.isVisible, V.isSystem, V.Tag,
               V.LastApplied, NOW(), V.CreatedBy
        FROM tblLicValue V WHERE V.idxLicValuePart = vPart ORDER BY V.idLicValue;
      SET vPart = (SELECT MIN(P.idLicValuePart) FROM tblLicValuePart P WHERE P.idxLicValueGroup = vGroup AND P.idLicValuePart > vPart);
    END WHILE;
    SET vGroup = (SELECT MIN(G.idLicValueGroup) FROM tblLicValueGroup G WHERE G.idxLicValueSet = vSource AND G.idLicValueGroup > vGroup);
  END WHILE;
  INSERT INTO tblLVSActivation (idxLicValueSet, idxWASActivation, Created, CreatedBy)
    SELECT vNew, vAct, NOW(), S.CreatedBy FROM tblLicValueSet S WHERE S.idLicValueSet = vNew;
  COMMIT;
  SELECT vNew AS idLicValueSet;
END //

-- Adds configuration entry @Partname (a type-2 part with one value, token 1) to licence file @idLicValueSet,
-- creating the set's configuration group when it has none. Selects 0 on success, -1 on an unexpected
-- error, -2 when the set does not exist, -3 when the entry already exists.
CREATE PROCEDURE spInsertNewConfigurationItem(idLicValueSet VARCHAR(50), Partname VARCHAR(250))
proc: BEGIN
  DECLARE vSet, vGroup, vPart INT;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; SELECT -1 AS Result; END;

  SET vSet = (SELECT S.idLicValueSet FROM tblLicValueSet S WHERE S.idLicValueSet = idLicValueSet);
  IF vSet IS NULL THEN SELECT -2 AS Result; LEAVE proc; END IF;
  SET vGroup = (SELECT MIN(G.idLicValueGroup) FROM tblLicValueGroup G WHERE G.idxLicValueSet = vSet AND G.Grouptype = 2);
  IF EXISTS (SELECT 1 FROM tblLicValuePart P WHERE P.idxLicValueGroup = vGroup AND P.Parttype = 2 AND P.Partname = Partname) THEN
    SELECT -3 AS Result; LEAVE proc;
  END IF;

  START TRANSACTION;
  IF vGroup IS NULL THEN
    INSERT INTO tblLicValueGroup (idxLicValueSet, Grouptype, Created) VALUES (vSet, 2, NOW());
    SET vGroup = LAST_INSERT_ID();
  END IF;
  INSERT INTO tblLicValuePart (idxLicValueGroup, Parttype, Partname, Created) VALUES (vGroup, 2, Partname, NOW());
  SET vPart = LAST_INSERT_ID();
  INSERT INTO tblLicValue (idxLicValuePart, LVToken, LVValue, LVName, Modifier, isVisible, isSystem, Created)
    VALUES (vPart, 1, '', Partname, 0, 0, 0, NOW());
  COMMIT;
  SELECT 0 AS Result;
END //

DELIMITER ;

-- Seed rows of a fresh install.
-- The database version the code requires (WSWorker.TestConfiguration: max(VersionNo) >= 20500).
INSERT INTO tblVersion (VersionNo) VALUES (20500);

-- The supervisor: every right, no password yet, so the first login leads to ChangePassword.
INSERT INTO tblUser (Username, Password, FirstName, LastName, Alias, IsAdministrator, ViewAndModify, Tools, IsActive,
                     ChangePassword, CreateKeys, Reports, Language, DateFormat, AllProjects, ShowModulename, Created, CreatedBy)
VALUES ('supervisor', NULL, 'Supervisor', '', 'supervisor', 1, 1, 1, 1, 1, 1, 1, 'english', 'MM/DD/YYYY', 1, 1, NOW(), 'setup');

-- Control rows for every project ('*'): the module values (group 1, part 1) that LicenseView's module grid and the
-- module view read, the value of a configuration entry (group 2, part 2, token 1), and the licence file's own
-- values (group 0, part 0). Those carry the tokens of the licence file format; LicenseView reads and saves them by
-- token and adds a value for a token it did not read, so every token 1-50 is visible.
INSERT INTO tblLVSCtrl (Projectname, Grouptype, Parttype, Token, IsVisible, IsInternal, IsReadOnly, Sortorder, Datatype, Caption, Created, CreatedBy) VALUES
  ('*', 1, 1, 1, 1, 0, 0, 1, 0, 'Number of licenses', NOW(), 'setup'),
  ('*', 1, 1, 2, 1, 0, 0, 2, 0, 'Valid until', NOW(), 'setup'),
  ('*', 1, 1, 3, 1, 0, 0, 3, 0, 'Demo', NOW(), 'setup'),
  ('*', 1, 1, 4, 1, 0, 0, 4, 0, 'Module type', NOW(), 'setup'),
  ('*', 1, 1, 5, 1, 0, 0, 5, 0, 'Valid days', NOW(), 'setup'),
  ('*', 1, 1, 6, 1, 0, 0, 6, 0, 'Valid until (first use)', NOW(), 'setup'),
  ('*', 1, 1, 7, 1, 0, 0, 7, 0, 'Description', NOW(), 'setup'),
  ('*', 1, 1, 9, 1, 0, 0, 9, 0, 'Internal flag', NOW(), 'setup'),
  ('*', 1, 1, 10, 1, 0, 0, 10, 0, 'Activation state', NOW(), 'setup'),
  ('*', 2, 2, 1, 1, 0, 0, 1, 0, 'Value', NOW(), 'setup');
INSERT INTO tblLVSCtrl (Projectname, Grouptype, Parttype, Token, IsVisible, IsInternal, IsReadOnly, Sortorder, Datatype, Caption, Created, CreatedBy)
  SELECT '*', 0, 0, seq, 1, 0, 0, seq, 0, CONCAT('Licence value ', seq), NOW(), 'setup' FROM seq_1_to_50;
