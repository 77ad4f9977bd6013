/*
 * Runs as a hidden background form that performs scheduled database backups and sends them to S3
 * through clsAWS_S3. On load it reads settings and checks the AMC status, then a one-second timer
 * compares the clock with two configured "HH:mm" times and starts process() on a match. process()
 * refreshes settings, creates time-stamped Bak and Zip folders, works out whether this month's and
 * week's copies are still due, and then backs up every active module from SQL Server or MS Access
 * files. Zip() packs each backup and hands it to initService, which uploads it or, when offline,
 * parks it in a NetworkError folder for CheckFailureUpload. The steps share state through instance
 * fields: BakFolder, ZipBackUp, the status flags and the upload keys must be set by earlier steps
 * before Zip and initService read them.
 */
using System;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using Microsoft.Win32;
using System.Net.Sockets;
using Newtonsoft.Json;
using System.Security.Cryptography;
using OnlineBackUpE.Class;
using System.Threading.Tasks;
using System.IO.Packaging;
using System.Threading;
using System.Globalization;
using System.ComponentModel;
using System.Diagnostics;
using Amazon.S3.Model;
using System.Data.SqlClient;

namespace OnlineBackUpE
{
    public partial class frmGoogleUpload : Form
    {

        #region Variables
        public string cid;
        public string cSecret;
        /// <summary>
        /// Root directory from DriveSettings.BackupPath. It holds the per-run Bak and Zip folders
        /// and the NetworkError folder.
        /// </summary>
        public string BakUpFolder;
        /// <summary>
        /// Per-run directory created by CreateFolder; Zip writes every package here, so
        /// CreateFolder must run first.
        /// </summary>
        public string ZipBackUp;
        /// <summary>
        /// Per-run directory that receives .bak files and copied .mdb files before they are zipped.
        /// </summary>
        public string BakFolder;
        /// <summary>
        /// Compared as exact "HH:mm" text with the clock in the timer, so a stored value without a
        /// leading zero, such as "9:30", never matches.
        /// </summary>
        public string BackUpTime1;
        public string BackUpTime2;

        
        /// <summary>
        /// Folder-name prefix of the module currently being processed; getFolderIds appends
        /// "Daily", "Weekly" or "Monthly" to it to form the upload keys.
        /// </summary>
        public string DriveFolder = "";
        public string SubFolderId = "";
        public string MessageTOlog = "";
        /// <summary>
        /// Minute at which the last run started. The timer skips its body while the clock still
        /// shows that minute, so one scheduled time starts only one run.
        /// </summary>
        public string prevtime = "";


        SqlConnection con;//GoogleDrive Database connection
        /// <summary>
        /// Helper for the local settings database (queries, Registry table access, Encrypt/Decrypt)
        /// used by every settings read and write here.
        /// </summary>
        DButil Obj = new DButil();
        /// <summary>
        /// Helper that connects to each module's SQL Server database and writes .bak files into
        /// BakFolder.
        /// </summary>
        ClsDataBaseFunctions DBobj = new ClsDataBaseFunctions();

        /// <summary>
        /// Upload keys for the current module, filled in getModuleSettings and read by initService
        /// for the monthly, weekly and daily copies.
        /// </summary>
        public string DriveMonthlyid = "";
        public string DriveWeeklyid = "";
        public string DriveDailyId = "";
        /// <summary>
        /// Register file name inside an Access module folder; with ".mdb" removed it also names
        /// that module's zip ("Register.Zip").
        /// </summary>
        public string AccessDbName = "Register.mdb";
        public string ModuleCode = "";

        /// <summary>
        /// BakUpFolder\NetworkError. It must be set before initService takes its offline branch,
        /// which copies zips here.
        /// </summary>
        public string NetBakPath;
        /// <summary>
        /// exit holds the "HH:mm" one hour after a run starts; the timer closes non-live installs
        /// when the clock reaches it. It starts as "", which never matches.
        /// </summary>
        DateTime exittime;
        string exit = "";
        string TimeToRunTimer2 = DateTime.Now.ToString("dd/MM/yyyy");
        string errorUpload = "";
        /// <summary>
        /// True only when DriveSettings.OnlineBackupStatus is "Y". It gates creating the upload
        /// keys and the upload after zipping; when false, zips stay local.
        /// </summary>
        public bool OnlineBackupStatus;
        /// <summary>
        /// True when MonthlyBackUp has no row for the current year and month. A monthly upload
        /// inserts that row, so later runs in the same month skip the monthly copy.
        /// </summary>
        public bool MonthlyStatus;
        /// <summary>
        /// Same scheme as MonthlyStatus, keyed by week of month, month and year in WeeklyBackUp.
        /// </summary>
        public bool WeeklyStatus;
        public int KeepDailyNo;
        public int keepMonthlyNo;
        public int keepWeeklyNo;
        /// <summary>
        /// Organisation id read encrypted from the Registry table and decrypted; it becomes the
        /// top-level folder name for every upload.
        /// </summary>
        string org_id = "";
        public bool ExpiryFlag;

        /// <summary>
        /// Shape of each element of the JSON array returned by GetAMCDetails. Only the first
        /// element is read: Status "1" marks the module active, and ToDate is parsed as the AMC end
        /// date.
        /// </summary>
        public class AMC
        {
            public string FromDate { get; set; }
            public string ToDate { get; set; }
            public string Status { get; set; }
        }

        private static string ApplicationName = "Drive API .NET Quickstart";
        /// <summary>
        /// Static key names built by getFolderIds, so every instance sees the last values written.
        /// NetFailID is the fixed key used when re-uploading parked zips.
        /// </summary>
        public static string GjBackUpId = "";
        public static string DailyId = "";
        public static string WeeklyId = "";
        public static string MonthlyId = "";
        public static string ManualId = "";
        public static string NetFailID = "";
        AMC[] objAmc;

        /// <summary>
        /// S3 helper shared by every upload; its client is created in the constructor, before any
        /// upload can run.
        /// </summary>
        private clsAWS_S3 clsAmazonS3 = new clsAWS_S3();
        /// <summary>
        /// Folder argument for uploads, set to the trimmed org id by getWebStatus and CreateFolder.
        /// </summary>
        public string createAmazonFolder = "";
        /// <summary>
        /// Key of the last zip made, "&lt;name&gt;.Zip", set by Zip just before it calls
        /// initService.
        /// </summary>
        public string createAmazonFileKey = "";
        /// <summary>
        /// Passed unchanged to every upload call. companyName is set only while accounts companies
        /// are processed.
        /// </summary>
        public string moduleName = "";
        public string companyName = "";
        /// <summary>
        /// Set when the AMC has expired so Load skips the retry of parked uploads. Application.Exit
        /// returns to the caller, so the lines after it still run and set this flag.
        /// </summary>
        public bool FlagExit;
        /// <summary>
        /// AMC end date read back from DriveSettings by GetAmcDate; the timer starts a run only
        /// while today is on or before it.
        /// </summary>
        DateTime ExipreAmcDate;
        #endregion Variables
        /// <summary>
        /// Builds the controls, then creates the S3 client, so every later upload call has a client
        /// ready.
        /// </summary>
        public frmGoogleUpload()
        {
            InitializeComponent();
            clsAmazonS3.getS3Client();
        }
        #region Form Events
        /// <summary>
        /// Startup sequence: open the settings database, check the AMC for non-live installs, hide
        /// the form, verify the local registration, load settings, start the timer, and retry any
        /// parked uploads.
        /// </summary>
        private void frmGoogleUpload_Load(object sender, EventArgs e)
        {
            // The settings connection must be open before getRegistry or any other query below
            // runs.
            Obj.getConnection();
            if (getRegistry("LIVE_SERVER","")!="TRUE")
            {
                getWebStatus();
            }

            // The form is only a host for the timer and progress bar; hiding it and setting zero
            // opacity keeps it invisible while the timer runs.
            this.Visible = false;
            this.Opacity = 0;
            // Any result other than "Success" stops the application before settings are loaded.
            if (Obj.GetRegistry()=="Success")
            {
                // Loads the backup times before the timer starts, because each tick compares the
                // clock against BackUpTime1 and BackUpTime2.
                getDriveSettings();   
                WriteToFile("Settings: BackupPath " + BakUpFolder + ", BackupTime " + BackUpTime1 + " / " + BackUpTime2 + ", OnlineBackup " + OnlineBackupStatus);
                timer1.Enabled = true;
                bool net = checkNetwork();
                if (net == true)
                {
                    // Sets the static keys, including NetFailID, which CheckFailureUpload passes
                    // to the upload. Here DriveFolder is still "", so the keys are just "Daily",
                    // "Weekly" and "Monthly".
                    getFolderIds();
                }
                
                if (FlagExit == false)
                {
                    // Uploads zips left in NetworkError by earlier offline runs.
                    CheckFailureUpload(); 
                }
            }
            else
            {
                MessageBox.Show("Please Contact Software Vendor", "Online BackUp");
                Application.Exit();
            }
        }

        /// <summary>
        /// Returns SValue of the Registry row matching both key and description. If several rows
        /// match, the last one read wins; if none match, it returns "". Callers pass encrypted key
        /// and description for the org id.
        /// </summary>
        private string getRegistry(string Skey, string Description)
        {
            string qry = "";
            string Svalue = "";
            qry = "select SValue from Registry where SKey='" + Skey + "' and Description='" + Description + "'";
            SqlDataReader rdr = Obj.SelectQry(qry);
            while (rdr.Read())
            {
                Svalue = rdr["SValue"].ToString();
            }
            rdr.Close();
            return Svalue;
        }
        #endregion Form events

        #region Main Methods
       /// <summary>
       /// Applies one AMC reply to a module: it sets ActiveStatus from the first element, stores
       /// the AMC end date in the newest DriveSettings row, and stops the application once today is
       /// past that date. An empty or null result throws before any update, and the exception
       /// reaches getWebStatus's catch.
       /// </summary>
       public async Task UpdatingModuleStatus(int id,AMC[] result)
        {
            objAmc = result;
            string type = "";
            //Checking AMC valid or not
            if (objAmc[0].Status == "1")
            {
                type = "Y";
            }
            else
            {
                type = "N";
            }
            string qry = "";
            // getModuleSettings backs up only modules whose ActiveStatus is "Y", so this decides
            // whether the module is included in later runs.
            qry = "UPDATE ModuleSettings SET  ActiveStatus = '" + type + "'  where ModuleId= " + id + "";
            Obj.UpdateQry(qry);
            //AMC expire date 
             DateTime moduleAMCto  = Convert.ToDateTime(objAmc[0].ToDate);
            //Today date
            DateTime TodayDate  = DateTime.Today;
            //get Drive settingid
            int DriveSettingId = 0;
            // Finds the newest settings row so the AMC date is written to one row only; with an
            // empty table the id stays 0 and the update matches nothing.
            qry = "SELECT MAX(DriveSettingId) as ID FROM DriveSettings";
            foreach (DataRow dr in Obj.gettable(qry).Rows)
            {
                DriveSettingId = Convert.ToInt32(dr["ID"].ToString());
            }
            ExpiryFlag=true;
            // The date is written with the current culture's short date format and read back with
            // Convert.ToDateTime under the same culture in GetAmcDate and getWebStatus.
            qry = "UPDATE DriveSettings SET AMCDate = '"+ moduleAMCto.ToShortDateString() + "'  where  DriveSettingId="+ DriveSettingId + "";
            Obj.InsertQry(qry);
            //AMC status update only once when amc end
            //if today  greater than amc date
            if (TodayDate> moduleAMCto )
            {
                ////get Drive settingid
                int DriveSettingId1 = 0;
                qry = "SELECT MAX(DriveSettingId) as ID FROM DriveSettings";
                foreach (DataRow dr in Obj.gettable(qry).Rows)
                {
                    DriveSettingId1 = Convert.ToInt32(dr["ID"].ToString());
                }
                ExpiryFlag = true;
                qry = "UPDATE DriveSettings SET AMCDate = '" + moduleAMCto.ToShortDateString() + "'  where  DriveSettingId=" + DriveSettingId1 + "";
                Obj.InsertQry(qry);
                // Disabling the timer before the message box stops further ticks while the dialog
                // waits for the user.
                timer1.Enabled = false;
                MessageBox.Show("For continuing Automatic backup Please Renew AMC", "Online BackUp", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Application.Exit();
                FlagExit = true;
            }
            else 
            {
                timer1.Enabled = true;
            }

        }
        
        /// <summary>
        /// Loads ExipreAmcDate from the AMCDate column, reusing qry to hold the value; with several
        /// rows, the last row read wins. It has no await, so it completes before the call returns,
        /// and the timer can compare the date right after calling it.
        /// </summary>
        public async Task GetAmcDate()
        {
            //**************code for amc expiry date******************//
            string qry = "";
            DataTable dtgetAmcDate = new DataTable();
            qry = "SELECT * FROM DriveSettings ";
            foreach (DataRow dr in Obj.gettable(qry).Rows)
            {
                 qry = dr["AMCDate"].ToString();
            }
            ExipreAmcDate = Convert.ToDateTime(qry);
            /**************end***********/
        }
        /// <summary>
        /// Checks the AMC. When the network is up, it fetches the status of each module from the
        /// web service and applies it through UpdatingModuleStatus. Offline, it falls back to the
        /// AMCDate stored by an earlier online check. Errors are only logged.
        /// </summary>
        public async Task getWebStatus()
        {
            
            try
            {
                string URL="";
                string ModuleCode = "";
                string ActiveStatus = "";
                int ModuleId1 = 0;
                DataTable tblSettings = new DataTable();
                if (checkNetwork()==true)
                {
                    org_id = "";
                    //**************code for get amc status  from web******************//
                    #region Module selection
                    string quryModule = "SELECT ModuleSettings.ModuleId,ModuleSettings.ActiveStatus, Modules.ModuleName,Modules.ModuleCode FROM ModuleSettings INNER JOIN Modules ON ModuleSettings.ModuleId = Modules.ModuleId";
                    tblSettings = Obj.gettable(quryModule);
                    //get module settings table
                    foreach (DataRow dr in tblSettings.Rows)
                    {
                        ModuleId1 = Convert.ToInt32(dr["ModuleId"].ToString());
                        ActiveStatus = dr["ActiveStatus"].ToString();
                        ModuleCode = dr["ModuleCode"].ToString();
                         // The org id is stored encrypted under an encrypted key and description,
                         // so both lookup values are encrypted and the result is decrypted.
                         org_id = Obj.Decrypt(getRegistry(Obj.Encrypt("ORG_ID"), Obj.Encrypt("ORGANISATION_ID")));
                        URL = getRegistry("URL", "URL");
                        URL = URL.Trim();
                        string URLString = "http://" + URL + "/GetAMCDetails?OrgId=" + org_id + "&ModuleCode=" + ModuleCode + "&featureCode=ONBCK";
                        URLString = URLString.Trim();
                        WebClient wb = new WebClient();

                        // Blocking call; a network or HTTP failure throws and skips the remaining
                        // modules through the outer catch.
                        var json = wb.DownloadString(URLString);
                        wb.Dispose();

                        var results = JsonConvert.DeserializeObject<AMC[]>(json);
                        //for amc status update
                        await UpdatingModuleStatus(ModuleId1, results); 
                        org_id = org_id.Trim();
                        // Also sets the upload folder here, so CheckFailureUpload in Load has it
                        // before any process() run. moduleName keeps the last module of the loop.
                        createAmazonFolder = org_id;
                        moduleName = dr["ModuleName"].ToString();
                    }
                    #endregion Modules
                }
                else
                {
                    string qryAMc = "";
                    DataTable amcDate = new DataTable();
                    // Offline path: as in GetAmcDate, the AMCDate of the last row read is used,
                    // and it must have been stored by an earlier online check.
                    qryAMc = "SELECT * FROM DriveSettings ";
                    foreach (DataRow dr in Obj.gettable(qryAMc).Rows)
                    {
                        qryAMc = dr["AMCDate"].ToString();
                    }
                    DateTime amcDateToFlag = Convert.ToDateTime(qryAMc);
                    DateTime TodayFlag = DateTime.Today;
                    string serverType = getRegistry("LIVE_SERVER", "");
                    // Same strict comparison as the online path: the AMC's last day still allows
                    // backups.
                    if (TodayFlag > amcDateToFlag)
                    {
                        timer1.Enabled = false;
                        MessageBox.Show("For continuing Automatic backup Please Renew AMC", "Online BackUp", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        Application.Exit();
                        FlagExit = true;
                    }
                    else
                    {
                        timer1.Enabled = true;
                    }
                }
            }
            catch (Exception EX)
            {
                WriteToFile(EX.Message  + "**************" + DateTime.Now);
            }
       }
        /// <summary>
        /// One scheduled run. The order matters: CreateFolder needs BakUpFolder from
        /// getDriveSettings, and the monthly and weekly flags must be computed before
        /// getModuleSettings zips and uploads. NetBakPath is set first because initService's
        /// offline branch copies into it.
        /// </summary>
        public async Task process()
        {
            try
            {
                NetBakPath = BakUpFolder + @"\NetworkError";
                Obj.getConnection();
               await getDriveSettings();
               await CreateFolder();
                WriteToFile("process strarted  " + DateTime.Now);
                await MonthlyBackUp();
                await WeeklyBackup();
                await getModuleSettings(); 
            }
            catch (Exception EX)
            {
                WriteToFile(EX.Message  + "**************" + DateTime.Now);
            }
        }

        /// <summary>
        /// Uploads every .Zip in NetworkError under the NetFailID key, then deletes every file in
        /// that folder. Deletion runs only if all uploads return without throwing; an exception
        /// skips it, leaves the files for the next attempt, and is logged.
        /// </summary>
        public void CheckFailureUpload()
        {
            try
            {

                if (checkNetwork() == true)
                {
                    if (Directory.Exists(BakUpFolder))
                    {
                        NetBakPath = BakUpFolder + @"\NetworkError";
                        if (!Directory.Exists(NetBakPath))
                        {
                            Directory.CreateDirectory(NetBakPath);
                        }

                        DirectoryInfo d = new DirectoryInfo(NetBakPath);

                        // The pattern match is case-insensitive on Windows, so ".zip" and ".ZIP"
                        // files are picked up too.
                        FileInfo[] Files = d.GetFiles("*.Zip"); //Getting Zip files
                        if (Files.Length != 0)
                        {
                            //doing for each zip file present inside NewtowrkError folder
                            foreach (FileInfo file in Files)
                            {

                                clsAmazonS3.uploadFilestoAmazonS3(createAmazonFolder, NetFailID, file.FullName,file.Name, "NetworkError", moduleName, companyName);
                            }
                            //This activity is to delete files that are uploaded.
                            foreach (FileInfo files in d.GetFiles())
                            {
                                files.Delete();
                            }
                        }
                    }
                }
            }
            catch (Exception EX)
            {
                WriteToFile("Error at : " + EX.Message);
            }
        }

        /// <summary>
        /// Copies DriveSettings into fields; with several rows, the last one read wins. A
        /// non-numeric Keep value makes Convert.ToInt16 throw, which is logged and leaves
        /// OnlineBackupStatus unchanged. With no rows, UploadStatus stays "" and online backup is
        /// switched off.
        /// </summary>
        public async Task getDriveSettings()
        {
            try
            {

                string qry = "SELECT BackupPath,KeepDailyNo,KeepMonthlyNo,KeepWeeklyNo,BackupTime1,BackupTime2,OnlineBackupStatus FROM DriveSettings";
                DataTable tblSettings = new DataTable();
                tblSettings = Obj.gettable(qry);
                string UploadStatus = "";
                //get Drive settings
                foreach (DataRow dr in tblSettings.Rows)
                {
                    BakUpFolder =  dr["BackupPath"].ToString();
                    BackUpTime1  =  dr["BackupTime1"].ToString();
                    BackUpTime2  =  dr["BackupTime2"].ToString();
                    UploadStatus = dr["OnlineBackupStatus"].ToString();
                    KeepDailyNo = Convert.ToInt16(dr["KeepDailyNo"].ToString());
                    keepMonthlyNo = Convert.ToInt16(dr["KeepMonthlyNo"].ToString());
                    keepWeeklyNo = Convert.ToInt16(dr["KeepWeeklyNo"].ToString());
                }
                //For online backup flag set for
                if (UploadStatus == "Y")
                {
                    OnlineBackupStatus = true;
                }
                else
                {
                    OnlineBackupStatus = false;
                }
            }
            catch (Exception EX)
            {
                WriteToFile(EX.Message  + "**************************in getDriveSettings " + DateTime.Now);
            }
        }

        /// <summary>
        /// Creates the root folder if missing, then the per-run Bak and Zip folders. Each name is
        /// the prefix plus DateTime.Now in the current culture, with ':' mapped to '/' and then '/'
        /// and spaces to '_'. A value shaped "dd/MM/yyyy HH:mm:ss" gives "Bakdd_MM_yyyy_HH_mm_ss".
        /// The seconds part keeps the folders of separate runs apart.
        /// </summary>
        private async Task CreateFolder()
        {
            try
            {
                //If not exist create Backup root folder 
                if (!Directory.Exists(BakUpFolder))
                {
                    Directory.CreateDirectory(BakUpFolder);
                }
                if (Directory.Exists(BakUpFolder))
                {
                    //create bak folder format is Bak00-00
                    org_id = org_id.Trim();
                    string m = BakUpFolder + "\\" + "Bak" + DateTime.Now.ToString().Replace(':', '/');
                    BakFolder = m.Replace('/', '_').Replace(' ', '_');//Bak00_00
                    Directory.CreateDirectory(BakFolder);

                    createAmazonFolder = org_id;

                    //create Zip folder if not exist
                    string Z = BakUpFolder + "\\" + "Zip" + DateTime.Now.ToString().Replace(':', '/');
                    ZipBackUp = Z.Replace('/', '_').Replace(' ', '_');//zip00_00
                    Directory.CreateDirectory(ZipBackUp);

                }
            }
            catch (Exception EX)
            {
                WriteToFile(EX.Message  + "**************************in CreateFolder " + DateTime.Now);
            }
        }

        /// <summary>
        /// Backs up each module row. With network, it refreshes the keys from the module's
        /// DriveFolder and, if online backup is on, sets the daily, monthly and weekly keys. Then
        /// it dispatches to the Access or SQL Server path. The progress bar only jumps between 0
        /// per module and 100 at the end.
        /// </summary>
        private async Task getModuleSettings()
        {
           
            try
            {
                prgrsUpload.Maximum = 100;
                DataTable tblSettings = new DataTable();
                //Get Drive and Module settings for New backup
                string quryModule = "SELECT ModuleSettings.ModuleSettingId, ModuleSettings.ModuleId, ModuleSettings.DriveFolder, ModuleSettings.DBPath, ModuleSettings.SQLServerName, ModuleSettings.ActiveStatus, ModuleSettings.DriveSettingId,Modules.ModuleName FROM ModuleSettings INNER JOIN Modules ON ModuleSettings.ModuleId = Modules.ModuleId";
                tblSettings = Obj.gettable(quryModule);
                //get module settings table
                foreach (DataRow dr in tblSettings.Rows)
                {
                    prgrsUpload.Value = 0;
                    string ModuleName = dr["ModuleName"].ToString();
                    DriveFolder = dr["DriveFolder"].ToString();//google drive folder name
                    string DBpath = dr["DBPath"].ToString();//Ms access database path
                    string SQLServerName = dr["SQLServerName"].ToString();//SQLserver group object name
                    string ActiveStatus = dr["ActiveStatus"].ToString();//active status for module
                    moduleName = dr["ModuleName"].ToString();

                    // Connectivity is checked again for every module. initService checks once more
                    // before uploading, so a module zipped while offline still reaches
                    // NetworkError.
                    bool net = checkNetwork();
                    if (net == true)
                    {
                        
                       await getFolderIds();
                    }
                    //if active
                    if (ActiveStatus == "Y")
                    {
                        if (net == true && OnlineBackupStatus == true)//if there is online backup status and network access 
                        {
                            
                            // CreateDriveFolder returns its argument unchanged, so with
                            // DriveFolder "AccBk" the daily key becomes "AccBkDaily".
                            DriveDailyId = await CreateDriveFolder(DailyId);    //create daily backup folder
                            if (MonthlyStatus == true)                          // if montly status true means creat mthly bak
                            {                                                    //create folder for monthly backup
                                DriveMonthlyid = await CreateDriveFolder(MonthlyId);
                            }
                            if (WeeklyStatus == true)
                            {
                                DriveWeeklyid = await CreateDriveFolder(WeeklyId);
                            }
                        }
                        //Sqa server database
                        if (DBpath != "")//if above path is empty means database from sqlserver
                        {
                            
                           await findSchoolDbAccess(DBpath);
                        }
                        else
                        {
                           await SqlServerConnect(SQLServerName, ModuleName);
                        }
                    }

                }
            }
            catch (Exception EX)
            {
                WriteToFile(EX.Message + "**************************in getModuleSettings " + DateTime.Now);
            }
            finally
            {                                                      
                prgrsUpload.Value = 100;
            }
        }

        /// <summary>
        /// Returns the week of the month, counting weeks that end the day before the culture's
        /// FirstDayOfWeek. It moves the date forward to that week's last day, then divides the days
        /// since the 1st by 7, truncates and adds 1. With Sunday as first day and a month starting
        /// on Monday, the 10th moves to Saturday the 13th: 12 / 7 = 1.71, truncated to 1, plus 1
        /// gives week 2.
        /// </summary>
        public static int GetWeekOfMonth(DateTime date)
        {
            //for get week number in current month
            DateTime beginningOfMonth = new DateTime(date.Year, date.Month, 1);

            while (date.Date.AddDays(1).DayOfWeek != CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)
            {
                date = date.AddDays(1);
            }
            // The forward move can cross into the next month for the last days, which still counts
            // from this month's 1st and gives a larger week number, such as 5.
            return (int)Math.Truncate(date.Subtract(beginningOfMonth).TotalDays / 7f) + 1;
        }
        //Main Process to upload
        //-------------------------------------*********************************----------------------------------------------
        public void initService(string folderName, string fileName, string fileKey)
        {
            //After zip complete
           
            try
            {
                // Uploads one zip, running the loop body once. Online, it sends the daily copy and
                // reports the backup to the web service, then sends the monthly and weekly copies
                // when due and records them. Offline, it parks the zip in NetworkError. The outer
                // catch logs any failure.
                do
                {

                    if (checkNetwork())
                    {
                        //**********s3
                        try
                        {
                            // The daily upload and the report share an inner try, so a failure in
                            // either is logged and the monthly and weekly copies are still
                            // attempted.
                            clsAmazonS3.uploadFilestoAmazonS3(folderName, DriveDailyId, fileName, fileKey,"Daily",moduleName,companyName);
                            string orgID = Obj.Decrypt(getRegistry(Obj.Encrypt("ORG_ID"), Obj.Encrypt("ORGANISATION_ID")));
                            //*******API HIT Request
                            string URL = getRegistry("URL", "URL");
                            URL = URL.Trim();
                            // The date is sent as ddMMyyyy of the current day, and EscapeUriString
                            // percent-encodes characters not allowed in a URI.
                            string Url = "http://" + URL + "/BackUpTaken?OrgId=" + orgID + "&date=" + DateTime.Now.Date.ToString("ddMMyyyy");
                            Url = Uri.EscapeUriString(Url);
                             
                            WebClient wb = new WebClient();
                            var json = wb.DownloadString(Url);
                            WriteToFile(json);
                            wb.Dispose();
                            //*******API HIT Request
                        }
                        catch (Exception ex)
                        {
                            WriteToFile(ex.Message);
                        }
                        //**********s3

                        if (MonthlyStatus == true)
                        {
                            clsAmazonS3.uploadFilestoAmazonS3(folderName, DriveMonthlyid, fileName, fileKey,"Monthly",moduleName, companyName);
                            // This row makes MonthlyBackUp return true in the next run of the same
                            // month, which turns the monthly copy off.
                            string qry = "INSERT INTO MonthlyBackUp(Year, Month) VALUES('" + DateTime.Today.Year + "', " + DateTime.Today.Month + ")";
                            Obj.InsertQry(qry);
                        }
                        if (WeeklyStatus == true)
                        {
                            //Get week number
                            int weekOfMonth = GetWeekOfMonth(DateTime.Today);
                            clsAmazonS3.uploadFilestoAmazonS3(folderName, DriveWeeklyid, fileName, fileKey,"Weekly",moduleName,companyName);

                            string qry = "INSERT INTO WeeklyBackUp(WeekNo,Year,Month) VALUES(" + weekOfMonth + ",'" + DateTime.Today.Year + "', " + DateTime.Today.Month + ")";
                            Obj.InsertQry(qry);
                        }
                    }
                    else
                    {
                        // Offline branch. A zip already in NetworkError with the same file name is
                        // replaced, so only the newest copy of each module's zip waits for upload.
                        MessageTOlog = "No network!";
                        WriteToFile(MessageTOlog + " File Copying to Local Folder.......");
                        if (Directory.Exists(BakUpFolder))//if backupfolder exst
                        {
                            //Create For Error Bkp folder
                            if (!Directory.Exists(NetBakPath))
                            {
                                Directory.CreateDirectory(NetBakPath);
                            }

                            if (Directory.Exists(NetBakPath))
                            {
                                string name = System.IO.Path.GetFileName(fileName);
                                if (File.Exists(NetBakPath + "\\" + name))//if file exist deleted
                                {
                                    File.Delete(NetBakPath + "\\" + name);
                                }
                                //copper zip file to network error folder
                                File.Copy(fileName, NetBakPath + "\\" + name, true);
                            }
                        }
                    }
                } while (false);
            }
            catch (Exception ex)
            {
                WriteToFile("Error in creating service to drive : " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the daily, weekly and monthly keys from the current DriveFolder. Without network
        /// the static keys keep their previous values.
        /// </summary>
        private async Task getFolderIds()
        {
            try
            {
                bool netStatus = checkNetwork();
                WriteToFile("Network Checking:" + netStatus + "");
                if (netStatus == true)
                {
                    DailyId = DriveFolder + "Daily";
                    WeeklyId = DriveFolder + "Weekly"; 
                    MonthlyId = DriveFolder + "Monthly";
                    NetFailID = "NetworkError";

                }
               
            }
            catch (Exception EX)
            {
                WriteToFile(EX.Message  + "**************************in getFolderIds " + DateTime.Now);
            }
        }

        /// <summary>
        /// Performs no remote call; it records the given key in SubFolderId and returns it
        /// unchanged, so the result equals the input.
        /// </summary>
        private async Task<string> CreateDriveFolder(string id)
        {
           
            try
            {
                
                SubFolderId = id;
                return SubFolderId;
               
            }
            catch (Exception ex)
            {
                WriteToFile("Error in drive folder creation : " + ex.Message);
                return "Error";
            }
        }
        /// <summary>
        /// Looks up the extension's "Content Type" value under HKEY_CLASSES_ROOT and falls back to
        /// "application/unknown" when the key or value is absent.
        /// </summary>
        private static string GetMimeType(string fileName)
        {
            string mimeType = "application/unknown";
            string ext = System.IO.Path.GetExtension(fileName).ToLower();
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext);
            if (regKey != null && regKey.GetValue("Content Type") != null)
                mimeType = regKey.GetValue("Content Type").ToString();
            return mimeType;
        }
        /// <summary>
        /// Treats the network as available when a stream to the NetworkCheckURL app setting can be
        /// opened. Any exception, including a missing setting, counts as offline. Each call makes a
        /// request and writes a log line.
        /// </summary>
        public bool checkNetwork()
        {
            try
            {
                using (var client = new WebClient())
                using (client.OpenRead(System.Configuration.ConfigurationManager.AppSettings["NetworkCheckURL"]))
                {
                    WriteToFile("Checking NetWork: True");
                    return true;
                }
            }
            catch
            {
                WriteToFile("Checking NetWork:False");
                return false;
            }
        }

        #endregion Main Methods

        #region Module -BackUp
        //Sqa server database
        private async Task SqlServerConnect(string SQlServerName, string ModuleName)
        {
            // Dispatches on the module name, compared case-insensitively through ToUpper. A name
            // matching none of the branches backs up nothing.
            WriteToFile("Server Connect");
            //if Module Is School
            if (ModuleName.ToUpper() == "SCHOOL")
            {
                // School backs up the Register database first; FindSchoolDB then picks the current
                // academic-year database from Register.
                DBobj.getSqlConnection(SQlServerName, "Register");
                DBobj.Backup(BakFolder, "Register");
                string Yfile = BakFolder + "\\" + "Register.bak";
                await Zip(Yfile, "Register");
                await FindSchoolDB(SQlServerName);
            }
            else if(ModuleName.ToUpper() == "ACCOUNTS")
            {
                await findCompanyDBaccounts(SQlServerName);
            }
            else if (ModuleName.ToUpper()=="STORE")
            {
                await findCompanyDBstore(SQlServerName);
            }
            else if (ModuleName.ToUpper() == "COLLEGE")
            {
                await findCollegeDB(SQlServerName);
            }
            else if (ModuleName.ToUpper() == "LIBRARY")
            {
                await findLibrary(SQlServerName);
            }
            else if (ModuleName.ToUpper() == "PAYROLL")
            {
                await findSalaryDB(SQlServerName);
            }
            else if (ModuleName.ToUpper()== "PRIVATE COLLEGE")
            {
                await FindPrivateCollegeDB(SQlServerName);
            }
        }
        /// <summary>
        /// Sets MonthlyStatus: a row for the current year and month means this month's copy was
        /// already uploaded.
        /// </summary>
        private async Task MonthlyBackUp()
        {
            string qry = "";
            qry = "SELECT Year, Month FROM MonthlyBackUp where Year=" + DateTime.Today.Year + " and Month=" + DateTime.Today.Month + "";
            DataTable tblSettings = new DataTable();
            tblSettings = Obj.gettable(qry);
            if (tblSettings.Rows.Count > 0)
            {
                MonthlyStatus = false;
            }
            else
            {
                MonthlyStatus = true;
            }
        }
        /// <summary>
        /// Sets WeeklyStatus from WeeklyBackUp using GetWeekOfMonth for today, matching how
        /// initService records a weekly upload.
        /// </summary>
        private async Task WeeklyBackup()
        {
            string qry = "";
            string Year = DateTime.Today.Year.ToString();
            string Month = DateTime.Today.Month.ToString();
            int Week = GetWeekOfMonth(DateTime.Today);
            qry = "SELECT WeekNo, Month, Year FROM  WeeklyBackUp where WeekNo=" + Week + " and Month=" + Month + " and Year=" + Year + "";
            DataTable tblSettings = new DataTable();
            tblSettings = Obj.gettable(qry);
            if (tblSettings.Rows.Count > 0)
            {
                WeeklyStatus = false;
            }
            else
            {
                WeeklyStatus = true;
            }
        }
        /// <summary>
        /// Backs up the current school-year database. Its name comes from the newest AcademicYear
        /// description; the name derived from the previous year's description goes to
        /// getPreviousYearSchool before the current backup is zipped.
        /// </summary>
        private async Task FindSchoolDB(string SQlServerName)
        {
            DBobj.getSqlConnection(SQlServerName, "Register");
            string desc = "";
            string qry = "";
            qry = "SELECT Description FROM AcademicYear WHERE AcademicYearID = (SELECT MAX(AcademicYearID) FROM AcademicYear);";
            SqlDataReader rdr = DBobj.SelectQry(qry, SQlServerName, "Register");
            while (rdr.Read())
            {
                desc = rdr["Description"].ToString();//SCHOOL1314.Zip
            }
            rdr.Close();
            // The description must contain '-' and two parts of at least two characters, or the
            // indexing and Remove calls below throw.
            string[] words = desc.Split('-');//13-14
            string DBName = "SCHOOL" ;
            // Drops the first two characters of each part: "2013-2014" gives "13" and "14", so
            // DBName is "SCHOOL1314".
            DBName = DBName + words[0].Remove(0, 2) + words[1].Remove(0, 2);
            DBobj.getSqlConnection(SQlServerName, DBName);
            DBobj.Backup(BakFolder, DBName);
            string schoolDb = BakFolder + "\\" + DBName + ".bak";
            // Reads the row whose id is one below the maximum; if there is none, the loop does not
            // run and only the current year is zipped.
            qry = "SELECT Description FROM AcademicYear WHERE AcademicYearID = (SELECT MAX(AcademicYearID)-1 FROM AcademicYear);";
            SqlDataReader rdr1 = DBobj.SelectQry(qry, SQlServerName, "Register");
            while (rdr1.Read())
            {
                desc = rdr1["Description"].ToString();
                string[] words2 = desc.Split('-');
                string DbName = "SCHOOL" + words2[0].Remove(0, 2) + words2[1].Remove(0, 2) + ".Zip";
                clsAmazonS3.getPreviousYearSchool(DbName);
            }
            rdr1.Close();
            await Zip(schoolDb, DBName);
        }
        /// <summary>
        /// Backs up every company of type 'A': it sets companyName for the uploads, backs up and
        /// zips the company database, then handles its financial-year databases through
        /// findCompanyYear. Any exception ends the remaining companies and is logged.
        /// </summary>
        private async Task findCompanyDBaccounts(string SQlServerName)
        {
            try
            {
                DBobj.getSqlConnection(SQlServerName, "COMPANY");
                string qry = "";
                qry = "SELECT DatabaseName, CompanyType,Name FROM Company WHERE(CompanyType = 'A')";

                DataTable t = DBobj.gettable(qry);
                companyName = "";
                if (t != null)
                {
                    foreach (DataRow dr in t.Rows)
                    {
                        companyName = dr["Name"].ToString();
                        string DBName = dr["DatabaseName"].ToString();
                        DBobj.getSqlConnection(SQlServerName, DBName);
                        DBobj.Backup(BakFolder, DBName);
                        string Yfile = BakFolder + "\\" + DBName + ".bak";
                        await Zip(Yfile, DBName);
                       // Runs after getSqlConnection has switched DBobj to this company's
                       // database, and before the next company is connected.
                       await  findCompanyYear();




                        Task.Delay(100000);
                    }
                }
            }
            catch (Exception EX)
            {
                WriteToFile(EX.Message + "-------- in find companydb");
            }
        }
        /// <summary>
        /// Same flow as the accounts path for companies of type 'STORE'.
        /// </summary>
        private async Task findCompanyDBstore(string SQlServerName)
        {
            try
            {
                DBobj.getSqlConnection(SQlServerName, "COMPANY");
                string qry = "";
                qry = "SELECT DatabaseName, CompanyType FROM Company WHERE(CompanyType = 'STORE')";

                DataTable t = DBobj.gettable(qry);
                if (t != null)
                {
                    foreach (DataRow dr in t.Rows)
                    {
                        string DBName = dr["DatabaseName"].ToString();
                        DBobj.getSqlConnection(SQlServerName, DBName);
                        DBobj.Backup(BakFolder, DBName);
                        string Yfile = BakFolder + "\\" + DBName + ".bak";
                        await Zip(Yfile, DBName);
                        await findCompanyYear();
                        
                        Task.Delay(100000);
                    }
                }
            }
            catch (Exception EX)
            {
                WriteToFile(EX.Message + "-------- in find companydb");
            }
        }
        /// <summary>
        /// Backs up the newest FinancialYear database, passes the previous year's name plus ".Zip"
        /// to getPreviousYear, then zips the current backup.
        /// </summary>
        private async Task findCompanyYear()
        {
            string qry = "";
            qry = "SELECT DatabaseName FROM FinancialYear where DatabaseID= (SELECT MAX(DatabaseID) FROM FinancialYear)";
            DataTable t1 = DBobj.gettable(qry);
            if (t1 != null)
            {
                foreach (DataRow dr in t1.Rows)
                {
                    string DBName = dr["DatabaseName"].ToString();
                    DBobj.Backup(BakFolder, DBName);
                    string Yfile = BakFolder + "\\" + DBName + ".bak";
                    qry = "SELECT DatabaseName FROM FinancialYear where DatabaseID= (SELECT MAX(DatabaseID)-1 FROM FinancialYear)";
                    DataTable tblName = DBobj.gettable(qry);
                    if (tblName != null)
                    {
                        foreach (DataRow dr1 in tblName.Rows)
                        {
                            string DbName = dr1["DatabaseName"].ToString() + ".Zip";
                            clsAmazonS3.getPreviousYear(DbName);
                        }
                    }
                    await Zip(Yfile, DBName);
                    Task.Delay(10000);
                }
            }
        }
        /// <summary>
        /// Fixed database name; Zip reads BakFolder\College.bak, so Backup must write the file
        /// there under that name. Library and SALARY below follow the same pattern.
        /// </summary>
        private async Task findCollegeDB(string SqlServerName)
        {
            DBobj.getSqlConnection(SqlServerName, "College");
            DBobj.Backup(BakFolder, "College");
            string Yfile = BakFolder + "\\" + "College.bak";
            await Zip(Yfile, "College");
        }
        private async Task findLibrary(string SqlServerName)
        {
            DBobj.getSqlConnection(SqlServerName, "Library");
            DBobj.Backup(BakFolder, "Library");
            string Yfile = BakFolder + "\\" + "Library.bak";
            await Zip(Yfile, "Library");
        }
        private async Task findSalaryDB(string SqlServerName)
        {
            DBobj.getSqlConnection(SqlServerName, "SALARY");
            DBobj.Backup(BakFolder, "SALARY");
            string Yfile = BakFolder + "\\" + "SALARY.bak";
            await Zip(Yfile, "SALARY");
        }
        /// <summary>
        /// Backs up and zips the private-college register, then the current academic-year database
        /// named in its DBName column. The previous year's name plus ".Zip" goes to
        /// getPreviousYearPvtCollege before the current backup is zipped.
        /// </summary>
        private async Task FindPrivateCollegeDB(string SQlServerName)
        {
            DBobj.getSqlConnection(SQlServerName, "PRIVATECOLLEGEREGISTER");
            DBobj.Backup(BakFolder, "PRIVATECOLLEGEREGISTER");
            string Yfile = BakFolder + "\\" + "PRIVATECOLLEGEREGISTER.bak";
            await Zip(Yfile, "PRIVATECOLLEGEREGISTER");
            string qry = "";

            string CurrentDbName = "";
            string CurrentDbPath = "";
            string prevDbname = "";
            qry = "SELECT DBName FROM AcademicYear WHERE AcademicYearID = (SELECT MAX(AcademicYearID) FROM AcademicYear);";
            SqlDataReader rdr = DBobj.SelectQry(qry, SQlServerName, "PRIVATECOLLEGEREGISTER");
            while (rdr.Read())
            {
                CurrentDbName = rdr["DBName"].ToString();
            }
            rdr.Close();
            // If AcademicYear has no rows, CurrentDbName stays "".
            DBobj.getSqlConnection(SQlServerName, CurrentDbName);
            DBobj.Backup(BakFolder, CurrentDbName);

            CurrentDbPath = BakFolder + "\\" + CurrentDbName + ".bak";

            qry = "SELECT DBName FROM AcademicYear WHERE AcademicYearID = (SELECT MAX(AcademicYearID)-1 FROM AcademicYear);";

            SqlDataReader rdr1 = DBobj.SelectQry(qry, SQlServerName, "PRIVATECOLLEGEREGISTER");
            while (rdr1.Read())
            {
                prevDbname = rdr1["DBName"].ToString() + ".Zip";
                clsAmazonS3.getPreviousYearPvtCollege(prevDbname);
            }
            rdr1.Close();
            await Zip(CurrentDbPath, CurrentDbName);

        }

        #endregion Module -BackUp

        #region Ms Access
        /// <summary>
        /// Access module: filename is the folder holding Register.mdb and the year file
        /// SCHOOLxxyy.mdb, named from the newest AcademicYear as in FindSchoolDB. Both files are
        /// copied into BakFolder and zipped from there, register first. Errors are logged, and the
        /// connection is closed in finally.
        /// </summary>
        private async Task findSchoolDbAccess(string filename)
        {
            OleDbConnection conn = null;
            try
            {
                conn = Obj.setConnection(filename + "\\" + AccessDbName);
                conn.Open();
                string qry = "SELECT Description FROM AcademicYear WHERE AcademicYearID = (SELECT MAX(AcademicYearID) FROM AcademicYear)";
                OleDbCommand cmd = new OleDbCommand(qry, conn);

                // ExecuteScalar returns the first column of the first row; with an empty table it
                // returns null, and the ToString call throws into the outer catch.
                string currentYear = cmd.ExecuteScalar().ToString();
                string[] words = currentYear.Split('-');//13-14
                string ShortYear = "SCHOOL";
                ShortYear = ShortYear + words[0].Remove(0, 2) + words[1].Remove(0, 2);
                string RegisterPath = "";

                // BakFolder normally exists after CreateFolder; the else branch creates it and
                // then does the same two copies.
                if (Directory.Exists(BakFolder))
                {
                    string name = System.IO.Path.GetFileName(filename + "\\" + AccessDbName);
                    RegisterPath = BakFolder + "\\" + name;
                    File.Copy(filename + "\\" + AccessDbName, BakFolder + "\\" + name, true);
                    //copy company name.mdb
                    name = System.IO.Path.GetFileName(filename + @"\" + ShortYear + ".mdb");
                    File.Copy(filename + @"\" + ShortYear + ".mdb", BakFolder + "\\" + name, true);
                }
                else
                {
                    //create bak folder
                    Directory.CreateDirectory(BakFolder);
                    string name = System.IO.Path.GetFileName(filename + "\\" + AccessDbName);
                    RegisterPath = BakFolder + "\\" + name;
                    File.Copy(filename + "\\" + AccessDbName, BakFolder + "\\" + name, true);
                    //copy company name.mdb
                    name = System.IO.Path.GetFileName(filename + @"\" + ShortYear + ".mdb");
                    File.Copy(filename + @"\" + ShortYear + ".mdb", BakFolder + "\\" + name, true);
                }
                // Zipped as "Register.Zip", from AccessDbName without its extension.
                await Zip(RegisterPath, AccessDbName.Replace(".mdb", ""));

                // The previous-year lookup has its own try with an empty catch, so a missing row
                // or a malformed description skips it and the current year is still zipped.
                try
                {
                    //get previous academic year
                    string qry1 = "SELECT Description FROM AcademicYear WHERE AcademicYearID = (SELECT MAX(AcademicYearID)-1 FROM AcademicYear)";
                    cmd = new OleDbCommand(qry1, conn);
                    string currentYear1 = cmd.ExecuteScalar().ToString();
                    // Closed as soon as the last query is done; the Close in finally has no effect
                    // on a closed connection.
                    conn.Close();
                    string[] words1 = currentYear1.Split('-');//13-14
                    string ShortYear1 = "SCHOOL";
                    ShortYear1 = ShortYear1 + words1[0].Remove(0, 2) + words1[1].Remove(0, 2);

                    string dbName = ShortYear1 + ".Zip";

                    clsAmazonS3.getPreviousYearSchool(dbName);
                }
                catch (Exception)
                {
                }
                // Zips the copy in BakFolder, not the live file in the module folder.
                await Zip(BakFolder + @"\" + ShortYear + ".mdb", ShortYear);

            }
            catch (Exception ex)
            {
                WriteToFile("Error in Access BackUp : " + ex.Message);
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        #endregion Ms Access

        #region ZIP
        //Zip Process
        private async Task Zip(string filePath, string FileName)
        {
            // Wraps one file in a System.IO.Packaging package at ZipBackUp\<FileName>.Zip as a
            // single part named after the file, then uploads it when online backup is on. Any
            // failure is logged and the upload is skipped.
            try
            {
                createAmazonFileKey = FileName + ".Zip";
                string compFilePath = "";

                compFilePath = ZipBackUp + "\\" + FileName + ".Zip";
                // An existing package is deleted first because OpenOrCreate would reopen it and
                // CreatePart would throw on the duplicate part name.
                if (File.Exists(compFilePath))
                {
                    File.Delete(compFilePath);
                }
                //Read the file bytes before the package is opened
                Byte[] bites = System.IO.File.ReadAllBytes(filePath);
                // The package stays open until Close below, which writes the part data and the
                // package's content-types entry to disk.
                Package package = Package.Open(compFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);

                //File String handling
                string fullpath = filePath.Replace(" ", "_");

                // Only the file name becomes the part URI, with spaces replaced first:
                // "C:\B\Bak_x\Register.bak" gives "/Register.bak".
                System.Uri partUriDocument = new Uri("/" + System.IO.Path.GetFileName(fullpath), UriKind.Relative);
                string contentType = "application/zip";//content type generic type also
                //Next, invoke the Package.CreatePart method that creates a new package part
                PackagePart packagePartDocument = package.CreatePart(partUriDocument, contentType, CompressionOption.Normal);
                //Write the file bytes into the new package part
                packagePartDocument.GetStream().Write(bites, 0, bites.Length);
                //Finalluy we need to close the package to free resources
                package.Close();
                // When online backup is off, the zip stays in ZipBackUp and nothing is uploaded or
                // recorded.
                if (OnlineBackupStatus == true)
                {
                    initService(createAmazonFolder, compFilePath, createAmazonFileKey);
                }
            }
            catch (Exception ex)
            {
                WriteToFile("Error in Zipping : " + ex.Message);
            }

        }
        #endregion ZIp


        #region File And Timer Actions 

        #region Write to file
        /// <summary>
        /// Appends one line to a daily log under the application's Logs folder, creating the folder
        /// and file on first use. The file name uses the current culture's short date with '/'
        /// replaced by '_'.
        /// </summary>
        public void WriteToFile(string Message)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "\\Logs";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string filepath = AppDomain.CurrentDomain.BaseDirectory + "\\Logs\\ServiceLog_" + DateTime.Now.Date.ToShortDateString().Replace('/', '_') + ".txt";
            if (!File.Exists(filepath))
            {
                // Create a file to write to.
                using (StreamWriter sw = File.CreateText(filepath))
                {
                    sw.WriteLine(Message);
                }
            }
            else
            {
                using (StreamWriter sw = File.AppendText(filepath))
                {
                    sw.WriteLine(Message);
                }
            }
        }
        #endregion WriteFile

        #region Timer
        /// <summary>
        /// Runs each second (Interval 1000). At a configured minute it checks the AMC, starts a
        /// run, and on live servers retries parked zips. On non-live installs it exits one hour
        /// after the run started. Settings are reloaded on every tick outside the minute of the
        /// last run, so changed times take effect without a restart.
        /// </summary>
        private async void timer1_TickAsync(object sender, EventArgs e)
        {
            try
            {
                string LiveServer = getRegistry("LIVE_SERVER","");
                string timeNow = DateTime.Now.ToString("HH:mm");
                // prevtime is set when a run starts, so later ticks in that same minute skip the
                // whole block.
                if (prevtime != timeNow)
                {
                if (timeNow == BackUpTime1 || timeNow == BackUpTime2)
                {
                    //Get AMC Status
                    if (LiveServer == "TRUE")
                    {
                            // Live servers refresh the AMC status online before each run; others
                            // rely on the check made at load.
                            await getWebStatus();
                    }
                   
                     // GetAmcDate has no await inside, so ExipreAmcDate is already loaded when the
                     // next line compares it.
                     GetAmcDate();
                     // The comparison is inclusive: a run still starts on the AMC end date itself.
                     if (DateTime.Now.Date <= ExipreAmcDate.Date)                 
                     {
                            prevtime = timeNow;
                            exittime = DateTime.Now;
                            // Wraps past midnight: a run started at 23:30 sets exit to "00:30".
                            exit = exittime.AddHours(1).ToString("HH:mm");
                            await process();
                            if (LiveServer == "TRUE")
                            {
                                CheckFailureUpload();
                            }
                    }
                }
                // Only installs where LIVE_SERVER is "FALSE" close here; other values keep the
                // application running for the next scheduled time.
                if (timeNow == exit)
                {
                    if (LiveServer == "FALSE")
                    {
                        Application.Exit();
                    }
                }
                    await getDriveSettings();
                }
            }
            catch (Exception ex)
            {
                WriteToFile("Error in Timer : " + ex.Message);
            }
        }
        #endregion Timer

        #endregion File And Timer Action
    }
}
