-- Settings (GoogleDrive) database of OnlineBackUpE
CREATE TABLE Registry (SKey NVARCHAR(200) NOT NULL, SValue NVARCHAR(500), Description NVARCHAR(200));

CREATE TABLE DriveSettings (DriveSettingId INT NOT NULL PRIMARY KEY, BackupPath NVARCHAR(500), KeepDailyNo INT, KeepMonthlyNo INT, KeepWeeklyNo INT,
    BackupTime1 NVARCHAR(5), BackupTime2 NVARCHAR(5), OnlineBackupStatus NVARCHAR(1), AMCDate NVARCHAR(30));

CREATE TABLE Modules (ModuleId INT NOT NULL PRIMARY KEY, ModuleName NVARCHAR(100), ModuleCode NVARCHAR(50));

CREATE TABLE ModuleSettings (ModuleSettingId INT NOT NULL PRIMARY KEY, ModuleId INT, DriveFolder NVARCHAR(200), DBPath NVARCHAR(500),
    SQLServerName NVARCHAR(200), ActiveStatus NVARCHAR(1), DriveSettingId INT);

CREATE TABLE MonthlyBackUp (Year INT, Month INT);

CREATE TABLE WeeklyBackUp (WeekNo INT, Year INT, Month INT);

INSERT INTO Modules (ModuleId, ModuleName, ModuleCode) VALUES (1, 'School', 'SCHOOL');
INSERT INTO Modules (ModuleId, ModuleName, ModuleCode) VALUES (2, 'Accounts', 'ACCOUNTS');
INSERT INTO Modules (ModuleId, ModuleName, ModuleCode) VALUES (3, 'Store', 'STORE');
INSERT INTO Modules (ModuleId, ModuleName, ModuleCode) VALUES (4, 'College', 'COLLEGE');
INSERT INTO Modules (ModuleId, ModuleName, ModuleCode) VALUES (5, 'Library', 'LIBRARY');
INSERT INTO Modules (ModuleId, ModuleName, ModuleCode) VALUES (6, 'Payroll', 'PAYROLL');
INSERT INTO Modules (ModuleId, ModuleName, ModuleCode) VALUES (7, 'Private College', 'PVTCOLLEGE');
