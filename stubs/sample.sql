-- Sample settings for a try of the start: a registered organisation (id 1001, stored encrypted),
-- one SQL Server module (Payroll: the SALARY database) and no AMCDate, so the AMC check refuses backups.
INSERT INTO Registry (SKey, SValue, Description) VALUES ('LIVE_SERVER', 'TRUE', '');
INSERT INTO Registry (SKey, SValue, Description) VALUES ('URL', '127.0.0.1:18080', 'URL');
INSERT INTO Registry (SKey, SValue, Description) VALUES ('UvdGVBZcxzo=', 'FyWeB7b+/Zw=', 'yzOAJTSaqkp/aSpp6qbrpg==');
INSERT INTO DriveSettings (DriveSettingId, BackupPath, KeepDailyNo, KeepMonthlyNo, KeepWeeklyNo, BackupTime1, BackupTime2, OnlineBackupStatus, AMCDate)
    VALUES (1, 'Backup', 7, 12, 4, '02:00', '14:00', 'Y', NULL);
INSERT INTO ModuleSettings (ModuleSettingId, ModuleId, DriveFolder, DBPath, SQLServerName, ActiveStatus, DriveSettingId)
    VALUES (1, 6, 'Payroll', '', '127.0.0.1,11433', 'Y', 1);
