/*
 * A Windows Forms dialog that gathers a SQL Server target (or a SQL CE file) and its credentials,
 * then creates or upgrades that database by running the scripts listed in an XML configuration
 * file; it also manages table partitions. User choices reach the shared PackageExecutor through
 * GetDialogDetails and the database-name handlers. Synchronize keeps the visibility and enabled
 * state of the controls consistent, and isNonUiChanges guards it against re-entry. RunUpgrade
 * picks SqlScriptExecutor when Use 83 is ticked, UpgradeDatabaseGeneric when the generic helper is
 * ticked, and otherwise the in-form ApplyScripts path, which splits scripts itself. The Manage
 * Partitions tab reads partition statistics and cut-off dates, stores new cut-off dates in undo
 * tables and calls a stored procedure to drop older partitions, and each flow that issues
 * SqlHelperGeneric calls runs SetOper beforehand to rebuild the shared SqlOperations.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Configuration;
using System.ComponentModel;
using System.Collections.Generic;
using Midalin.MW.OM.DataAccess;
using System.Xml;
using Microsoft.ApplicationBlocks.Data;
using System.Data.SqlClient;
using Midalin.MW.Install.Business.SqlScript;
using Midalin.MW.Install.Business.UpgradeDatabase;
using Midalin.MW.OMInstall.Business.UpgradeDatabase;
using Midalin.MW.SCInstall.Business.UpgradeDatabase;
using LANRITOR.DataAccess.Sql;

namespace Package.SQLPackage
{
	/// <summary>
	/// Dialog that drives database creation, upgrade and partition maintenance against the target
	/// held in a PackageExecutor. It is constructed with that executor, an execution mode and an
	/// optional log file path.
	/// </summary>
	internal class FormSelectDatabase : Form
	{
		#region class Utils
		/// <summary>
		/// Static helpers that talk to the server directly: ODBC browsing for server names, and
		/// ADO.NET queries against master for database and collation names. The connection strings
		/// here set pooling=false, so each call opens and closes its own physical connection.
		/// </summary>
		private class Utils
		{
			/// <summary>
			/// ODBC return code meaning the browse call wants more connection attributes.
			/// GetAvailableServers treats it like success because the reply still carries the list
			/// of candidate servers.
			/// </summary>
			private const int SQL_NEED_DATA = 99;
			private const int SQL_SUCCESS = 0;

			/// <summary>
			/// ODBC driver-manager imports used only by GetAvailableServers. Of their return codes,
			/// only SQLBrowseConnect's is examined.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("odbc32.dll", SetLastError = true)]
			static extern short SQLAllocConnect(int hEnv, ref int phdbc);
			[System.Runtime.InteropServices.DllImport("odbc32.dll", SetLastError = true)]
			static extern short SQLAllocEnv(ref int phenv);
			[System.Runtime.InteropServices.DllImport("odbc32.dll", SetLastError = true)]
			static extern short SQLBrowseConnect(int hdbc, string inConnectionString, short stringLength1,
				System.Text.StringBuilder outConnectionString, short stringLength2, ref short stringLengt2hPtr);
			[System.Runtime.InteropServices.DllImport("odbc32.dll", SetLastError = true)]
			static extern short SQLDisconnect(int hdbc);
			[System.Runtime.InteropServices.DllImport("odbc32.dll", SetLastError = true)]
			static extern short SQLFreeEnv(int henv);
			[System.Runtime.InteropServices.DllImport("odbc32.dll", SetLastError = true)]
			static extern short SQLFreeConnect(int hdbc);

			/// <summary>
			/// Asks the ODBC driver manager which SQL Server instances it can browse and returns
			/// them as an array, or null when none are reported. The browse reply is a string of
			/// attribute requests; the server list sits in braces after the server key and is split
			/// on commas. Example: a reply containing SERVER:Server={SRV1,SRV2\INST}; yields
			/// ["SRV1", "SRV2\INST"].
			/// </summary>
			public static string[] GetAvailableServers()
			{
				string[] items = null;

				short rtc;
				int henv = 0;
				int hdbc = 0;

				SQLAllocEnv(ref henv);
				SQLAllocConnect(henv, ref hdbc);

				// Only the driver keyword is supplied, so the driver answers by asking for the
				// server attribute and listing candidate values for it.
				string instr = "DRIVER=SQL Server";
				// Reply buffer of 10000 characters. A longer reply would be cut short and could
				// lose the closing brace, in which case items stays null.
				System.Text.StringBuilder outString = new System.Text.StringBuilder(10000);
				short ret = 0;
				rtc = SQLBrowseConnect(hdbc, instr, (short)(instr.Length), outString, (short)(outString.Capacity + 1), ref ret);

				if((rtc == SQL_SUCCESS) || (rtc == SQL_NEED_DATA))
				{
					string tmpStr = outString.ToString();
					// The search runs on a lowered copy, and ToLower maps char by char, so the
					// positions match the original string. The +8 skips the text server={. When
					// the key is missing, IndexOf returns -1 and start becomes 7, which the next
					// check rejects.
					int start = tmpStr.ToLower().IndexOf("server={") + 8;
					int end = tmpStr.IndexOf('}', start);
					// Requires both the key and a closing brace after it. An empty list such as
					// Server={} gives start == end, so the array holds a single empty string.
					if(start >= 8 && end >= start)
						items = tmpStr.Substring(start, end - start).Split(',');
				}

				// Handles are released in reverse order of allocation. items stays null when the
				// browse call fails or its reply holds no server list, and the caller checks for that.
				SQLDisconnect(hdbc);
				SQLFreeConnect(hdbc);
				SQLFreeEnv(henv);

				return items;
			}

			/// <summary>
			/// Lists every database name in dbo.sysdatabases on the server, ordered by name.
			/// Connection and query exceptions are not caught here; comboBoxDatabase_DropDown
			/// reports them. With integrated security the connection uses SSPI and ignores the user
			/// name and password.
			/// </summary>
			public static string[] GetDatabases(
				string serverName, bool integratedSecurity, string userName, string password)
			{
				string connectionString =
					"initial catalog=master; Data Source=" + serverName + ";" +
					(integratedSecurity ? "integrated security=SSPI;" : "user id=" + userName + "; password=" + password + ";") +
					"pooling=false";

				SqlDataAdapter dataAdapter = new SqlDataAdapter("SELECT name FROM dbo.sysdatabases ORDER BY name", connectionString);
				DataTable dt = new DataTable();
				// Fill opens and closes the connection itself, because the adapter was given a
				// connection string rather than an open connection.
				dataAdapter.Fill(dt);

				int cnt = dt.Rows.Count;
				string[] items = new string[cnt];

				for(int i = 0; i < cnt; i++)
				{
					items[i] = (string)dt.Rows[i]["name"];
				}

				dt.Dispose();
				dataAdapter.Dispose();

				return items;
			}

			/// <summary>
			/// Uses the same connection rules as GetDatabases but reads the server's collation
			/// names through fn_helpcollations. Any failure is swallowed and null is returned, so
			/// callers must test for null instead of catching an exception. A query with no rows
			/// gives an empty array.
			/// </summary>
			public static string[] GetCollations(
				string serverName, bool integratedSecurity, string userName, string password)
			{
				string[] items = null;

				try
				{
					string connectionString =
						"initial catalog=master; Data Source=" + serverName + ";" +
						(integratedSecurity ? "integrated security=SSPI;" : "user id=" + userName + "; password=" + password + ";") +
						"pooling=false";

					using(SqlDataAdapter dataAdapter = new SqlDataAdapter( "select name From ::fn_helpcollations() order by name", connectionString ))
					{
						using(DataTable dt = new DataTable())
						{
							dataAdapter.Fill(dt);

							int cnt = dt.Rows.Count;
							items = new string[cnt];

							for(int i = 0; i < cnt; i++)
							{
								items[i] = (string)dt.Rows[i]["name"];
							}
						}
					}
				}
				catch
				{
				}

				return items;
			}
		}
		#endregion

		#region class Constants
		private class Constants
		{
			public const string SnmpMibData_New  = "SnmpMibData_New";
			public const string SnmpTrap_Prt     = "SnmpTrap_Prt";
			public const string SnmpTrapVarBindingData_Prt
                                                 = "SnmpTrapVarBindingData_Prt";
			public const string SyslogData_New   = "SyslogData_New";
			public const string WindowsEvent_Prt = "WindowsEvent_Prt";
		}
		#endregion



		private System.Windows.Forms.Button buttonOK;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.GroupBox groupBoxSelectDatabase;
		private System.Windows.Forms.TextBox textBoxInformation;
		private System.Windows.Forms.RadioButton radioButtonMakeDatabase;
		private System.Windows.Forms.RadioButton radioButtonUpgradeDatabase;
		private System.Windows.Forms.ComboBox comboBoxDatabase;
		private System.Windows.Forms.Label labelDatabase;
		private System.Windows.Forms.TextBox textBoxNewDatabaseName;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.TextBox textBoxUserName;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.Label labelUserName;
		private System.Windows.Forms.RadioButton radioButtonSQLServerAuthentication;
		private System.Windows.Forms.RadioButton radioButtonWindowsAuthentication;
		private System.Windows.Forms.ComboBox comboBoxServer;
		private System.Windows.Forms.Label labelServer;
		private System.Windows.Forms.Panel panelAuthentication;
		private System.Windows.Forms.Panel panelDatabase;
		private System.Windows.Forms.TextBox textConfig;
		private System.Windows.Forms.Label labelConfig;
		private System.Windows.Forms.Button buttonConfig;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.TextBox txtLog;
		private Label labelError;
		private CheckBox checkRunTwice;
		private CheckBox checkCleanError;
		private Button buttonCleanLog;
		private TextBox textConfigContent;
        /// <summary>
        /// Mode the dialog was opened in. RemovePartitioning makes Synchronize hide the upgrade
        /// options and makes the constructor preload the departition file.
        /// </summary>
        private ExecutionMode m_execMode = ExecutionMode.Unassigned;
        /// <summary>
        /// Optional log file path. When it is not empty, the Use 83 path hands it to
        /// SqlScriptExecutor; the Local button can replace it.
        /// </summary>
        private string m_LogFile = String.Empty;
		private Button btnCE;
		private OpenFileDialog openCE;
		/// <summary>
		/// Shared SqlOperations instance, rebuilt by SetOper before each database action.
		/// ExecScript and ExecScript_GenericInTransaction use it to split script text into batches.
		/// </summary>
		private SqlOperations oper;
		private RadioButton radioButtonSqlCE;
		private TextBox txtSplitPattern;
		private Button btnRegEx;
		private CheckBox chkUseGeneric;
		/// <summary>
		/// Re-entry guard for Synchronize. While it is true, Synchronize returns at once, so
		/// control changes made by code do not start another round of event-driven synchronisation.
		/// </summary>
		private bool isNonUiChanges;
		private Button btnSetUseGeneric;
		private TextBox txtLogFile;
		private CheckBox checkAutoApplyGeneric;
		private Button btmSmnpValueType;
		private CheckBox chkUse83;
        private CheckBox chkEachScriptTwice;
        private Panel panelOptions83;
        private RadioButton rdbPrmQueryList_InTransaction;
        private RadioButton rdbSMO;
        private RadioButton rdbPrmQueryList;
        /// <summary>
        /// State shared between the dialog and its caller. Server, credentials, database name and
        /// the integrated-security flag are read from it at start and written back by
        /// GetDialogDetails and the database-name handlers.
        /// </summary>
        private PackageExecutor m_PackageExecutor;
        private Label lblLogFile;
        private Button btnLocalLogFile;
        private TabControl tabLog;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private DateTimePicker dtpWindowsEvent;
        private DateTimePicker dtpSyslogData;
        private DateTimePicker dtpSnmpTrapData;
        private DateTimePicker dtpSnmpMibData;
        private DataGridView dgvPartitionInfo;
        private Button btnGetPartitionsInfo;
        private GroupBox groupBoxDates;
        private Label label8;
        private Label label7;
        private Label label6;
        private Button btnSetAllDates;
        private TextBox txtDaysBack;
        private CheckBox chkWindowsEvent;
        private CheckBox chkSyslog;
        private CheckBox chkSnmpTrap;
        private CheckBox chkSnmpMib;
        private Button btnDropSnmpTrapPartitons;
        private Button btnDropSnmpMibPartitons;
        private ToolTip toolTipCutOffCheckBoxes;
        private Button btnDropWindowsEventPartitons;
        private Button btnDropSyslogPartitons;
        private Label label1;
        private Button btnGetCutOffDates;
        private Button btnSetCheckedDates;
        private Button btnCreateUndoObjects;


        /// <summary>
        /// Fills the controls from the executor, then runs Synchronize once to set visibility.
        /// Order matters: InitializeComponent raises CheckedChanged events while m_PackageExecutor
        /// is still null, so the guard must be set before it and cleared only just before the
        /// explicit Synchronize call.
        /// </summary>
        public FormSelectDatabase( PackageExecutor packageExecutor, ExecutionMode execMode, String logFile )
		{
            this.m_execMode = execMode;
            this.m_LogFile  = logFile;
            isNonUiChanges = true; //this call will only do UI changes
			InitializeComponent();
            // Custom format with a four-digit year, abbreviated month name and two-digit day. The
            // designer already set the pickers to Custom format, and this string supplies the
            // pattern.
            string dateFormat = @"yyyy-MMM-dd";
            dtpSnmpMibData  .CustomFormat = dateFormat;
            dtpSnmpTrapData .CustomFormat = dateFormat;
            dtpSyslogData   .CustomFormat = dateFormat;
            dtpWindowsEvent .CustomFormat = dateFormat;
			this.m_PackageExecutor = packageExecutor;

			// The new-name text box is laid exactly over the database combo. Synchronize shows one
			// or the other depending on the Make/Upgrade choice.
			textBoxNewDatabaseName.Size = comboBoxDatabase.Size;
			textBoxNewDatabaseName.Location = comboBoxDatabase.Location;

			comboBoxServer.Text = m_PackageExecutor.ServerName;
			textBoxUserName.Text = m_PackageExecutor.UserName;
			textBoxPassword.Text = m_PackageExecutor.Password;
			// Setting the radio buttons below raises CheckedChanged, but Synchronize still returns
			// early because the guard flag is set.
			textBoxUserName.Enabled = !m_PackageExecutor.IntegratedSecurity;

			radioButtonSQLServerAuthentication.Checked = !m_PackageExecutor.IntegratedSecurity;
			radioButtonWindowsAuthentication.Checked = m_PackageExecutor.IntegratedSecurity;

			txtLogFile.Text =  m_LogFile;
			// Starting folder for picking SQL CE files comes from an app setting. btnCE_Click
			// replaces it with the current directory before showing the picker.
			openCE.InitialDirectory = ConfigurationManager.AppSettings["MWData_CE_DefaultFolder"];

			isNonUiChanges = false;
			this.Synchronize();


			// In RemovePartitioning mode the departition script list is loaded straight into the
			// config boxes, so Run works without choosing a file.
			if(m_execMode == ExecutionMode.RemovePartitioning)
				LoadRemovePartitioning();
		}
		private void LoadRemovePartitioning()
		{
			string filename = UndoPartitions_FilePath( "DepartitionFiles.xml" );
			ShowUpgradeFile( filename );
		}
		/// <summary>
		/// Builds the path of a file in the UndoPartitions folder beside the running assembly.
		/// Assembly.Location is the file's path, so di.Parent is the folder that holds it; for
		/// example, an assembly at X\bin\Pkg.exe gives X\bin\UndoPartitions\name.
		/// </summary>
		private string UndoPartitions_FilePath( string fileName )
		{
			DirectoryInfo di = new DirectoryInfo( System.Reflection.Assembly.GetExecutingAssembly().Location );
			return System.IO.Path.Combine(
				di.Parent.FullName, 
				String.Format(@"UndoPartitions\{0}", fileName ));
		}
		/// <summary>
		/// Disposes the designer's component container, which holds the tooltip, together with the
		/// form.
		/// </summary>
		protected override void Dispose(bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSelectDatabase));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxSelectDatabase = new System.Windows.Forms.GroupBox();
            this.panelOptions83 = new System.Windows.Forms.Panel();
            this.rdbPrmQueryList_InTransaction = new System.Windows.Forms.RadioButton();
            this.rdbSMO = new System.Windows.Forms.RadioButton();
            this.rdbPrmQueryList = new System.Windows.Forms.RadioButton();
            this.chkEachScriptTwice = new System.Windows.Forms.CheckBox();
            this.chkUse83 = new System.Windows.Forms.CheckBox();
            this.checkAutoApplyGeneric = new System.Windows.Forms.CheckBox();
            this.btnSetUseGeneric = new System.Windows.Forms.Button();
            this.btnRegEx = new System.Windows.Forms.Button();
            this.chkUseGeneric = new System.Windows.Forms.CheckBox();
            this.txtSplitPattern = new System.Windows.Forms.TextBox();
            this.btnCE = new System.Windows.Forms.Button();
            this.textConfigContent = new System.Windows.Forms.TextBox();
            this.buttonConfig = new System.Windows.Forms.Button();
            this.textConfig = new System.Windows.Forms.TextBox();
            this.labelConfig = new System.Windows.Forms.Label();
            this.panelDatabase = new System.Windows.Forms.Panel();
            this.radioButtonUpgradeDatabase = new System.Windows.Forms.RadioButton();
            this.radioButtonMakeDatabase = new System.Windows.Forms.RadioButton();
            this.panelAuthentication = new System.Windows.Forms.Panel();
            this.radioButtonSqlCE = new System.Windows.Forms.RadioButton();
            this.radioButtonWindowsAuthentication = new System.Windows.Forms.RadioButton();
            this.radioButtonSQLServerAuthentication = new System.Windows.Forms.RadioButton();
            this.labelPassword = new System.Windows.Forms.Label();
            this.labelUserName = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.textBoxUserName = new System.Windows.Forms.TextBox();
            this.textBoxNewDatabaseName = new System.Windows.Forms.TextBox();
            this.labelDatabase = new System.Windows.Forms.Label();
            this.comboBoxDatabase = new System.Windows.Forms.ComboBox();
            this.labelServer = new System.Windows.Forms.Label();
            this.comboBoxServer = new System.Windows.Forms.ComboBox();
            this.checkRunTwice = new System.Windows.Forms.CheckBox();
            this.textBoxInformation = new System.Windows.Forms.TextBox();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.labelError = new System.Windows.Forms.Label();
            this.checkCleanError = new System.Windows.Forms.CheckBox();
            this.buttonCleanLog = new System.Windows.Forms.Button();
            this.openCE = new System.Windows.Forms.OpenFileDialog();
            this.txtLogFile = new System.Windows.Forms.TextBox();
            this.btmSmnpValueType = new System.Windows.Forms.Button();
            this.lblLogFile = new System.Windows.Forms.Label();
            this.btnLocalLogFile = new System.Windows.Forms.Button();
            this.tabLog = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBoxDates = new System.Windows.Forms.GroupBox();
            this.btnCreateUndoObjects = new System.Windows.Forms.Button();
            this.btnSetCheckedDates = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btnDropWindowsEventPartitons = new System.Windows.Forms.Button();
            this.btnDropSyslogPartitons = new System.Windows.Forms.Button();
            this.btnDropSnmpTrapPartitons = new System.Windows.Forms.Button();
            this.btnDropSnmpMibPartitons = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.btnSetAllDates = new System.Windows.Forms.Button();
            this.txtDaysBack = new System.Windows.Forms.TextBox();
            this.chkWindowsEvent = new System.Windows.Forms.CheckBox();
            this.chkSyslog = new System.Windows.Forms.CheckBox();
            this.chkSnmpTrap = new System.Windows.Forms.CheckBox();
            this.chkSnmpMib = new System.Windows.Forms.CheckBox();
            this.dtpSnmpTrapData = new System.Windows.Forms.DateTimePicker();
            this.dtpSnmpMibData = new System.Windows.Forms.DateTimePicker();
            this.dtpWindowsEvent = new System.Windows.Forms.DateTimePicker();
            this.dtpSyslogData = new System.Windows.Forms.DateTimePicker();
            this.btnGetCutOffDates = new System.Windows.Forms.Button();
            this.btnGetPartitionsInfo = new System.Windows.Forms.Button();
            this.dgvPartitionInfo = new System.Windows.Forms.DataGridView();
            this.toolTipCutOffCheckBoxes = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxSelectDatabase.SuspendLayout();
            this.panelOptions83.SuspendLayout();
            this.panelDatabase.SuspendLayout();
            this.panelAuthentication.SuspendLayout();
            this.tabLog.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBoxDates.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPartitionInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(842, 320);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "&Run";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(930, 320);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupBoxSelectDatabase
            // 
            this.groupBoxSelectDatabase.Controls.Add(this.panelOptions83);
            this.groupBoxSelectDatabase.Controls.Add(this.chkEachScriptTwice);
            this.groupBoxSelectDatabase.Controls.Add(this.chkUse83);
            this.groupBoxSelectDatabase.Controls.Add(this.checkAutoApplyGeneric);
            this.groupBoxSelectDatabase.Controls.Add(this.btnSetUseGeneric);
            this.groupBoxSelectDatabase.Controls.Add(this.btnRegEx);
            this.groupBoxSelectDatabase.Controls.Add(this.chkUseGeneric);
            this.groupBoxSelectDatabase.Controls.Add(this.txtSplitPattern);
            this.groupBoxSelectDatabase.Controls.Add(this.btnCE);
            this.groupBoxSelectDatabase.Controls.Add(this.textConfigContent);
            this.groupBoxSelectDatabase.Controls.Add(this.buttonConfig);
            this.groupBoxSelectDatabase.Controls.Add(this.buttonCancel);
            this.groupBoxSelectDatabase.Controls.Add(this.buttonOK);
            this.groupBoxSelectDatabase.Controls.Add(this.textConfig);
            this.groupBoxSelectDatabase.Controls.Add(this.labelConfig);
            this.groupBoxSelectDatabase.Controls.Add(this.panelDatabase);
            this.groupBoxSelectDatabase.Controls.Add(this.panelAuthentication);
            this.groupBoxSelectDatabase.Controls.Add(this.labelPassword);
            this.groupBoxSelectDatabase.Controls.Add(this.labelUserName);
            this.groupBoxSelectDatabase.Controls.Add(this.textBoxPassword);
            this.groupBoxSelectDatabase.Controls.Add(this.textBoxUserName);
            this.groupBoxSelectDatabase.Controls.Add(this.textBoxNewDatabaseName);
            this.groupBoxSelectDatabase.Controls.Add(this.labelDatabase);
            this.groupBoxSelectDatabase.Controls.Add(this.comboBoxDatabase);
            this.groupBoxSelectDatabase.Controls.Add(this.labelServer);
            this.groupBoxSelectDatabase.Controls.Add(this.comboBoxServer);
            this.groupBoxSelectDatabase.Location = new System.Drawing.Point(16, 42);
            this.groupBoxSelectDatabase.Name = "groupBoxSelectDatabase";
            this.groupBoxSelectDatabase.Size = new System.Drawing.Size(1027, 359);
            this.groupBoxSelectDatabase.TabIndex = 3;
            this.groupBoxSelectDatabase.TabStop = false;
            this.groupBoxSelectDatabase.Text = "Select Database";
            // 
            // panelOptions83
            // 
            this.panelOptions83.Controls.Add(this.rdbPrmQueryList_InTransaction);
            this.panelOptions83.Controls.Add(this.rdbSMO);
            this.panelOptions83.Controls.Add(this.rdbPrmQueryList);
            this.panelOptions83.Location = new System.Drawing.Point(368, 292);
            this.panelOptions83.Name = "panelOptions83";
            this.panelOptions83.Size = new System.Drawing.Size(198, 61);
            this.panelOptions83.TabIndex = 28;
            // 
            // rdbPrmQueryList_InTransaction
            // 
            this.rdbPrmQueryList_InTransaction.Checked = true;
            this.rdbPrmQueryList_InTransaction.Location = new System.Drawing.Point(16, 22);
            this.rdbPrmQueryList_InTransaction.Name = "rdbPrmQueryList_InTransaction";
            this.rdbPrmQueryList_InTransaction.Size = new System.Drawing.Size(181, 16);
            this.rdbPrmQueryList_InTransaction.TabIndex = 2;
            this.rdbPrmQueryList_InTransaction.TabStop = true;
            this.rdbPrmQueryList_InTransaction.Text = "PrmQueryList_InTransaction=1";
            // 
            // rdbSMO
            // 
            this.rdbSMO.Location = new System.Drawing.Point(15, 7);
            this.rdbSMO.Name = "rdbSMO";
            this.rdbSMO.Size = new System.Drawing.Size(172, 16);
            this.rdbSMO.TabIndex = 0;
            this.rdbSMO.Text = "SMO=0";
            // 
            // rdbPrmQueryList
            // 
            this.rdbPrmQueryList.Location = new System.Drawing.Point(16, 36);
            this.rdbPrmQueryList.Name = "rdbPrmQueryList";
            this.rdbPrmQueryList.Size = new System.Drawing.Size(112, 16);
            this.rdbPrmQueryList.TabIndex = 1;
            this.rdbPrmQueryList.Text = "PrmQueryList=2";
            // 
            // chkEachScriptTwice
            // 
            this.chkEachScriptTwice.AutoSize = true;
            this.chkEachScriptTwice.Location = new System.Drawing.Point(253, 313);
            this.chkEachScriptTwice.Name = "chkEachScriptTwice";
            this.chkEachScriptTwice.Size = new System.Drawing.Size(109, 17);
            this.chkEachScriptTwice.TabIndex = 27;
            this.chkEachScriptTwice.Text = "Each Script Twice";
            this.chkEachScriptTwice.UseVisualStyleBackColor = true;
            // 
            // chkUse83
            // 
            this.chkUse83.AutoSize = true;
            this.chkUse83.Checked = true;
            this.chkUse83.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUse83.Location = new System.Drawing.Point(253, 336);
            this.chkUse83.Name = "chkUse83";
            this.chkUse83.Size = new System.Drawing.Size(59, 17);
            this.chkUse83.TabIndex = 26;
            this.chkUse83.Text = "Use 83";
            this.chkUse83.UseVisualStyleBackColor = true;
            // 
            // checkAutoApplyGeneric
            // 
            this.checkAutoApplyGeneric.AutoSize = true;
            this.checkAutoApplyGeneric.Checked = true;
            this.checkAutoApplyGeneric.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkAutoApplyGeneric.Location = new System.Drawing.Point(630, 322);
            this.checkAutoApplyGeneric.Name = "checkAutoApplyGeneric";
            this.checkAutoApplyGeneric.Size = new System.Drawing.Size(184, 17);
            this.checkAutoApplyGeneric.TabIndex = 25;
            this.checkAutoApplyGeneric.Text = "Auto Apply Use SqlHelperGeneric";
            this.checkAutoApplyGeneric.UseVisualStyleBackColor = true;
            // 
            // btnSetUseGeneric
            // 
            this.btnSetUseGeneric.Location = new System.Drawing.Point(762, 294);
            this.btnSetUseGeneric.Name = "btnSetUseGeneric";
            this.btnSetUseGeneric.Size = new System.Drawing.Size(35, 23);
            this.btnSetUseGeneric.TabIndex = 24;
            this.btnSetUseGeneric.Text = "..?";
            this.btnSetUseGeneric.Click += new System.EventHandler(this.btnSetUseGeneric_Click);
            // 
            // btnRegEx
            // 
            this.btnRegEx.Location = new System.Drawing.Point(22, 316);
            this.btnRegEx.Name = "btnRegEx";
            this.btnRegEx.Size = new System.Drawing.Size(58, 23);
            this.btnRegEx.TabIndex = 22;
            this.btnRegEx.Text = "RegEx";
            this.btnRegEx.UseVisualStyleBackColor = true;
            this.btnRegEx.Click += new System.EventHandler(this.btnRegEx_Click);
            // 
            // chkUseGeneric
            // 
            this.chkUseGeneric.AutoSize = true;
            this.chkUseGeneric.Location = new System.Drawing.Point(630, 298);
            this.chkUseGeneric.Name = "chkUseGeneric";
            this.chkUseGeneric.Size = new System.Drawing.Size(128, 17);
            this.chkUseGeneric.TabIndex = 23;
            this.chkUseGeneric.Text = "Use SqlHelperGeneric";
            this.chkUseGeneric.UseVisualStyleBackColor = true;
            // 
            // txtSplitPattern
            // 
            this.txtSplitPattern.Location = new System.Drawing.Point(100, 318);
            this.txtSplitPattern.Name = "txtSplitPattern";
            this.txtSplitPattern.Size = new System.Drawing.Size(112, 21);
            this.txtSplitPattern.TabIndex = 21;
            // 
            // btnCE
            // 
            this.btnCE.Location = new System.Drawing.Point(959, 235);
            this.btnCE.Name = "btnCE";
            this.btnCE.Size = new System.Drawing.Size(51, 23);
            this.btnCE.TabIndex = 17;
            this.btnCE.Text = "... CE";
            this.btnCE.UseVisualStyleBackColor = true;
            this.btnCE.Visible = false;
            this.btnCE.Click += new System.EventHandler(this.btnCE_Click);
            // 
            // textConfigContent
            // 
            this.textConfigContent.AcceptsTab = true;
            this.textConfigContent.HideSelection = false;
            this.textConfigContent.Location = new System.Drawing.Point(487, 26);
            this.textConfigContent.Multiline = true;
            this.textConfigContent.Name = "textConfigContent";
            this.textConfigContent.Size = new System.Drawing.Size(523, 200);
            this.textConfigContent.TabIndex = 14;
            // 
            // buttonConfig
            // 
            this.buttonConfig.Location = new System.Drawing.Point(959, 263);
            this.buttonConfig.Name = "buttonConfig";
            this.buttonConfig.Size = new System.Drawing.Size(51, 23);
            this.buttonConfig.TabIndex = 8;
            this.buttonConfig.Text = "...";
            this.buttonConfig.UseVisualStyleBackColor = true;
            this.buttonConfig.Click += new System.EventHandler(this.buttonConfig_Click);
            // 
            // textConfig
            // 
            this.textConfig.Location = new System.Drawing.Point(100, 265);
            this.textConfig.MaxLength = 256;
            this.textConfig.Name = "textConfig";
            this.textConfig.Size = new System.Drawing.Size(843, 21);
            this.textConfig.TabIndex = 7;
            // 
            // labelConfig
            // 
            this.labelConfig.Location = new System.Drawing.Point(21, 268);
            this.labelConfig.Name = "labelConfig";
            this.labelConfig.Size = new System.Drawing.Size(64, 16);
            this.labelConfig.TabIndex = 6;
            this.labelConfig.Text = "&Config file";
            // 
            // panelDatabase
            // 
            this.panelDatabase.Controls.Add(this.radioButtonUpgradeDatabase);
            this.panelDatabase.Controls.Add(this.radioButtonMakeDatabase);
            this.panelDatabase.Location = new System.Drawing.Point(84, 171);
            this.panelDatabase.Name = "panelDatabase";
            this.panelDatabase.Size = new System.Drawing.Size(383, 55);
            this.panelDatabase.TabIndex = 4;
            // 
            // radioButtonUpgradeDatabase
            // 
            this.radioButtonUpgradeDatabase.Checked = true;
            this.radioButtonUpgradeDatabase.Location = new System.Drawing.Point(15, 16);
            this.radioButtonUpgradeDatabase.Name = "radioButtonUpgradeDatabase";
            this.radioButtonUpgradeDatabase.Size = new System.Drawing.Size(172, 16);
            this.radioButtonUpgradeDatabase.TabIndex = 0;
            this.radioButtonUpgradeDatabase.TabStop = true;
            this.radioButtonUpgradeDatabase.Text = "Up&grade an existing database";
            this.radioButtonUpgradeDatabase.CheckedChanged += new System.EventHandler(this.radioButtonUpgradeDatabase_CheckedChanged);
            // 
            // radioButtonMakeDatabase
            // 
            this.radioButtonMakeDatabase.Location = new System.Drawing.Point(16, 36);
            this.radioButtonMakeDatabase.Name = "radioButtonMakeDatabase";
            this.radioButtonMakeDatabase.Size = new System.Drawing.Size(112, 16);
            this.radioButtonMakeDatabase.TabIndex = 1;
            this.radioButtonMakeDatabase.Text = "&Make a database";
            this.radioButtonMakeDatabase.CheckedChanged += new System.EventHandler(this.radioButtonMakeDatabase_CheckedChanged);
            // 
            // panelAuthentication
            // 
            this.panelAuthentication.Controls.Add(this.radioButtonSqlCE);
            this.panelAuthentication.Controls.Add(this.radioButtonWindowsAuthentication);
            this.panelAuthentication.Controls.Add(this.radioButtonSQLServerAuthentication);
            this.panelAuthentication.Location = new System.Drawing.Point(84, 60);
            this.panelAuthentication.Name = "panelAuthentication";
            this.panelAuthentication.Size = new System.Drawing.Size(369, 48);
            this.panelAuthentication.TabIndex = 1;
            // 
            // radioButtonSqlCE
            // 
            this.radioButtonSqlCE.Location = new System.Drawing.Point(178, 17);
            this.radioButtonSqlCE.Name = "radioButtonSqlCE";
            this.radioButtonSqlCE.Size = new System.Drawing.Size(172, 16);
            this.radioButtonSqlCE.TabIndex = 2;
            this.radioButtonSqlCE.Text = "&SQL &CE";
            this.radioButtonSqlCE.CheckedChanged += new System.EventHandler(this.radioButtonSqlCE_CheckedChanged);
            // 
            // radioButtonWindowsAuthentication
            // 
            this.radioButtonWindowsAuthentication.Location = new System.Drawing.Point(12, 4);
            this.radioButtonWindowsAuthentication.Name = "radioButtonWindowsAuthentication";
            this.radioButtonWindowsAuthentication.Size = new System.Drawing.Size(172, 16);
            this.radioButtonWindowsAuthentication.TabIndex = 0;
            this.radioButtonWindowsAuthentication.Text = "&Windows authentication";
            this.radioButtonWindowsAuthentication.CheckedChanged += new System.EventHandler(this.radioButtonWindowsAuthentication_CheckedChanged);
            // 
            // radioButtonSQLServerAuthentication
            // 
            this.radioButtonSQLServerAuthentication.Checked = true;
            this.radioButtonSQLServerAuthentication.Location = new System.Drawing.Point(12, 28);
            this.radioButtonSQLServerAuthentication.Name = "radioButtonSQLServerAuthentication";
            this.radioButtonSQLServerAuthentication.Size = new System.Drawing.Size(172, 16);
            this.radioButtonSQLServerAuthentication.TabIndex = 1;
            this.radioButtonSQLServerAuthentication.TabStop = true;
            this.radioButtonSQLServerAuthentication.Text = "SQL Server &authentication";
            this.radioButtonSQLServerAuthentication.CheckedChanged += new System.EventHandler(this.radioButtonSQLServerAuthentication_CheckedChanged);
            // 
            // labelPassword
            // 
            this.labelPassword.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelPassword.Location = new System.Drawing.Point(16, 152);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(64, 16);
            this.labelPassword.TabIndex = 3;
            this.labelPassword.Text = "&Password";
            // 
            // labelUserName
            // 
            this.labelUserName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelUserName.Location = new System.Drawing.Point(16, 120);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Size = new System.Drawing.Size(64, 16);
            this.labelUserName.TabIndex = 2;
            this.labelUserName.Text = "&User name";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(100, 144);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(357, 21);
            this.textBoxPassword.TabIndex = 3;
            // 
            // textBoxUserName
            // 
            this.textBoxUserName.Location = new System.Drawing.Point(100, 116);
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.Size = new System.Drawing.Size(357, 21);
            this.textBoxUserName.TabIndex = 2;
            // 
            // textBoxNewDatabaseName
            // 
            this.textBoxNewDatabaseName.Location = new System.Drawing.Point(19, 212);
            this.textBoxNewDatabaseName.Name = "textBoxNewDatabaseName";
            this.textBoxNewDatabaseName.Size = new System.Drawing.Size(44, 21);
            this.textBoxNewDatabaseName.TabIndex = 5;
            this.textBoxNewDatabaseName.Visible = false;
            this.textBoxNewDatabaseName.TextChanged += new System.EventHandler(this.textBoxNewDatabaseName_TextChanged);
            // 
            // labelDatabase
            // 
            this.labelDatabase.Location = new System.Drawing.Point(16, 236);
            this.labelDatabase.Name = "labelDatabase";
            this.labelDatabase.Size = new System.Drawing.Size(64, 16);
            this.labelDatabase.TabIndex = 5;
            this.labelDatabase.Text = "&Database";
            // 
            // comboBoxDatabase
            // 
            this.comboBoxDatabase.Location = new System.Drawing.Point(100, 236);
            this.comboBoxDatabase.Name = "comboBoxDatabase";
            this.comboBoxDatabase.Size = new System.Drawing.Size(843, 21);
            this.comboBoxDatabase.TabIndex = 5;
            this.comboBoxDatabase.Text = "SCData_Default";
            this.comboBoxDatabase.DropDown += new System.EventHandler(this.comboBoxDatabase_DropDown);
            this.comboBoxDatabase.SelectedIndexChanged += new System.EventHandler(this.comboBoxDatabase_SelectedIndexChanged);
            this.comboBoxDatabase.TextChanged += new System.EventHandler(this.comboBoxDatabase_TextChanged);
            // 
            // labelServer
            // 
            this.labelServer.Location = new System.Drawing.Point(16, 36);
            this.labelServer.Name = "labelServer";
            this.labelServer.Size = new System.Drawing.Size(64, 16);
            this.labelServer.TabIndex = 0;
            this.labelServer.Text = "&Server";
            // 
            // comboBoxServer
            // 
            this.comboBoxServer.Location = new System.Drawing.Point(96, 32);
            this.comboBoxServer.Name = "comboBoxServer";
            this.comboBoxServer.Size = new System.Drawing.Size(357, 21);
            this.comboBoxServer.TabIndex = 0;
            this.comboBoxServer.Text = "DBHOST-SRV\\SQLINSTANCE";
            this.comboBoxServer.DropDown += new System.EventHandler(this.comboBoxServer_DropDown);
            // 
            // checkRunTwice
            // 
            this.checkRunTwice.AutoSize = true;
            this.checkRunTwice.Location = new System.Drawing.Point(967, 12);
            this.checkRunTwice.Name = "checkRunTwice";
            this.checkRunTwice.Size = new System.Drawing.Size(75, 17);
            this.checkRunTwice.TabIndex = 10;
            this.checkRunTwice.Text = "Run Twice";
            this.checkRunTwice.UseVisualStyleBackColor = true;
            this.checkRunTwice.Visible = false;
            // 
            // textBoxInformation
            // 
            this.textBoxInformation.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxInformation.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxInformation.Location = new System.Drawing.Point(16, 12);
            this.textBoxInformation.Multiline = true;
            this.textBoxInformation.Name = "textBoxInformation";
            this.textBoxInformation.ReadOnly = true;
            this.textBoxInformation.Size = new System.Drawing.Size(969, 23);
            this.textBoxInformation.TabIndex = 12;
            this.textBoxInformation.TabStop = false;
            this.textBoxInformation.Text = "This executable will upgrade an existing database or create a new database. Plea" +
                "se choose the server and database you would like to upgrade or create.";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "XML files|*.xml|Config|*.config|All files|*.*";
            // 
            // txtLog
            // 
            this.txtLog.AcceptsTab = true;
            this.txtLog.HideSelection = false;
            this.txtLog.Location = new System.Drawing.Point(6, 35);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.Size = new System.Drawing.Size(1006, 248);
            this.txtLog.TabIndex = 13;
            // 
            // labelError
            // 
            this.labelError.AutoSize = true;
            this.labelError.Location = new System.Drawing.Point(10, 13);
            this.labelError.Name = "labelError";
            this.labelError.Size = new System.Drawing.Size(52, 13);
            this.labelError.TabIndex = 14;
            this.labelError.Text = "Error/Log";
            // 
            // checkCleanError
            // 
            this.checkCleanError.AutoSize = true;
            this.checkCleanError.Checked = true;
            this.checkCleanError.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkCleanError.Location = new System.Drawing.Point(66, 12);
            this.checkCleanError.Name = "checkCleanError";
            this.checkCleanError.Size = new System.Drawing.Size(155, 17);
            this.checkCleanError.TabIndex = 15;
            this.checkCleanError.Text = "Clean log before execution";
            this.checkCleanError.UseVisualStyleBackColor = true;
            // 
            // buttonCleanLog
            // 
            this.buttonCleanLog.Location = new System.Drawing.Point(269, 8);
            this.buttonCleanLog.Name = "buttonCleanLog";
            this.buttonCleanLog.Size = new System.Drawing.Size(75, 23);
            this.buttonCleanLog.TabIndex = 16;
            this.buttonCleanLog.Text = "Clean Now";
            this.buttonCleanLog.UseVisualStyleBackColor = true;
            this.buttonCleanLog.Click += new System.EventHandler(this.buttonCleanLog_Click);
            // 
            // openCE
            // 
            this.openCE.Filter = "SQL CE database|*.sdf";
            // 
            // txtLogFile
            // 
            this.txtLogFile.Location = new System.Drawing.Point(16, 730);
            this.txtLogFile.MaxLength = 256;
            this.txtLogFile.Name = "txtLogFile";
            this.txtLogFile.Size = new System.Drawing.Size(922, 21);
            this.txtLogFile.TabIndex = 17;
            // 
            // btmSmnpValueType
            // 
            this.btmSmnpValueType.Location = new System.Drawing.Point(853, 13);
            this.btmSmnpValueType.Name = "btmSmnpValueType";
            this.btmSmnpValueType.Size = new System.Drawing.Size(106, 23);
            this.btmSmnpValueType.TabIndex = 19;
            this.btmSmnpValueType.Text = "SmnpValueType";
            this.btmSmnpValueType.Click += new System.EventHandler(this.btmSmnpValueType_Click);
            // 
            // lblLogFile
            // 
            this.lblLogFile.Location = new System.Drawing.Point(949, 733);
            this.lblLogFile.Name = "lblLogFile";
            this.lblLogFile.Size = new System.Drawing.Size(64, 19);
            this.lblLogFile.TabIndex = 26;
            this.lblLogFile.Text = "Log File";
            // 
            // btnLocalLogFile
            // 
            this.btnLocalLogFile.Location = new System.Drawing.Point(1004, 728);
            this.btnLocalLogFile.Name = "btnLocalLogFile";
            this.btnLocalLogFile.Size = new System.Drawing.Size(43, 23);
            this.btnLocalLogFile.TabIndex = 27;
            this.btnLocalLogFile.Text = "Local";
            this.btnLocalLogFile.Click += new System.EventHandler(this.btnLocalLogFile_Click);
            // 
            // tabLog
            // 
            this.tabLog.Controls.Add(this.tabPage1);
            this.tabLog.Controls.Add(this.tabPage2);
            this.tabLog.Location = new System.Drawing.Point(16, 407);
            this.tabLog.Name = "tabLog";
            this.tabLog.SelectedIndex = 0;
            this.tabLog.Size = new System.Drawing.Size(1026, 315);
            this.tabLog.TabIndex = 28;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.labelError);
            this.tabPage1.Controls.Add(this.txtLog);
            this.tabPage1.Controls.Add(this.checkCleanError);
            this.tabPage1.Controls.Add(this.buttonCleanLog);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(1018, 289);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Log";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.groupBoxDates);
            this.tabPage2.Controls.Add(this.btnGetCutOffDates);
            this.tabPage2.Controls.Add(this.btnGetPartitionsInfo);
            this.tabPage2.Controls.Add(this.dgvPartitionInfo);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(1018, 289);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Manage Partitions";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBoxDates
            // 
            this.groupBoxDates.Controls.Add(this.btnCreateUndoObjects);
            this.groupBoxDates.Controls.Add(this.btnSetCheckedDates);
            this.groupBoxDates.Controls.Add(this.label1);
            this.groupBoxDates.Controls.Add(this.btnDropWindowsEventPartitons);
            this.groupBoxDates.Controls.Add(this.btnDropSyslogPartitons);
            this.groupBoxDates.Controls.Add(this.btnDropSnmpTrapPartitons);
            this.groupBoxDates.Controls.Add(this.btnDropSnmpMibPartitons);
            this.groupBoxDates.Controls.Add(this.label8);
            this.groupBoxDates.Controls.Add(this.label7);
            this.groupBoxDates.Controls.Add(this.label6);
            this.groupBoxDates.Controls.Add(this.btnSetAllDates);
            this.groupBoxDates.Controls.Add(this.txtDaysBack);
            this.groupBoxDates.Controls.Add(this.chkWindowsEvent);
            this.groupBoxDates.Controls.Add(this.chkSyslog);
            this.groupBoxDates.Controls.Add(this.chkSnmpTrap);
            this.groupBoxDates.Controls.Add(this.chkSnmpMib);
            this.groupBoxDates.Controls.Add(this.dtpSnmpTrapData);
            this.groupBoxDates.Controls.Add(this.dtpSnmpMibData);
            this.groupBoxDates.Controls.Add(this.dtpWindowsEvent);
            this.groupBoxDates.Controls.Add(this.dtpSyslogData);
            this.groupBoxDates.Location = new System.Drawing.Point(795, 35);
            this.groupBoxDates.Name = "groupBoxDates";
            this.groupBoxDates.Size = new System.Drawing.Size(218, 248);
            this.groupBoxDates.TabIndex = 39;
            this.groupBoxDates.TabStop = false;
            this.groupBoxDates.Text = "Cut Off Dates";
            // 
            // btnCreateUndoObjects
            // 
            this.btnCreateUndoObjects.Location = new System.Drawing.Point(102, 44);
            this.btnCreateUndoObjects.Name = "btnCreateUndoObjects";
            this.btnCreateUndoObjects.Size = new System.Drawing.Size(111, 21);
            this.btnCreateUndoObjects.TabIndex = 56;
            this.btnCreateUndoObjects.Text = "Make Undo Objects";
            this.btnCreateUndoObjects.UseVisualStyleBackColor = true;
            this.btnCreateUndoObjects.Click += new System.EventHandler(this.btnCreateUndoObjects_Click);
            // 
            // btnSetCheckedDates
            // 
            this.btnSetCheckedDates.ForeColor = System.Drawing.Color.Blue;
            this.btnSetCheckedDates.Location = new System.Drawing.Point(6, 223);
            this.btnSetCheckedDates.Name = "btnSetCheckedDates";
            this.btnSetCheckedDates.Size = new System.Drawing.Size(205, 21);
            this.btnSetCheckedDates.TabIndex = 55;
            this.btnSetCheckedDates.Text = "Update CHECKED Cut Off Dates (UTC)";
            this.btnSetCheckedDates.UseVisualStyleBackColor = true;
            this.btnSetCheckedDates.Click += new System.EventHandler(this.btnSetCheckedDates_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(111, 68);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(23, 12);
            this.label1.TabIndex = 54;
            this.label1.Text = "OR";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnDropWindowsEventPartitons
            // 
            this.btnDropWindowsEventPartitons.ForeColor = System.Drawing.Color.Red;
            this.btnDropWindowsEventPartitons.Location = new System.Drawing.Point(126, 194);
            this.btnDropWindowsEventPartitons.Name = "btnDropWindowsEventPartitons";
            this.btnDropWindowsEventPartitons.Size = new System.Drawing.Size(87, 21);
            this.btnDropWindowsEventPartitons.TabIndex = 52;
            this.btnDropWindowsEventPartitons.Text = "WindowsEvent";
            this.btnDropWindowsEventPartitons.UseVisualStyleBackColor = true;
            this.btnDropWindowsEventPartitons.Click += new System.EventHandler(this.btnDropWindowsEventPartitons_Click);
            // 
            // btnDropSyslogPartitons
            // 
            this.btnDropSyslogPartitons.ForeColor = System.Drawing.Color.Red;
            this.btnDropSyslogPartitons.Location = new System.Drawing.Point(127, 168);
            this.btnDropSyslogPartitons.Name = "btnDropSyslogPartitons";
            this.btnDropSyslogPartitons.Size = new System.Drawing.Size(87, 21);
            this.btnDropSyslogPartitons.TabIndex = 51;
            this.btnDropSyslogPartitons.Text = "Syslog";
            this.btnDropSyslogPartitons.UseVisualStyleBackColor = true;
            this.btnDropSyslogPartitons.Click += new System.EventHandler(this.btnDropSyslogPartitons_Click);
            // 
            // btnDropSnmpTrapPartitons
            // 
            this.btnDropSnmpTrapPartitons.ForeColor = System.Drawing.Color.Red;
            this.btnDropSnmpTrapPartitons.Location = new System.Drawing.Point(126, 140);
            this.btnDropSnmpTrapPartitons.Name = "btnDropSnmpTrapPartitons";
            this.btnDropSnmpTrapPartitons.Size = new System.Drawing.Size(87, 21);
            this.btnDropSnmpTrapPartitons.TabIndex = 50;
            this.btnDropSnmpTrapPartitons.Text = "SnmpTrap";
            this.btnDropSnmpTrapPartitons.UseVisualStyleBackColor = true;
            this.btnDropSnmpTrapPartitons.Click += new System.EventHandler(this.btnDropSnmpTrapPartitons_Click);
            // 
            // btnDropSnmpMibPartitons
            // 
            this.btnDropSnmpMibPartitons.ForeColor = System.Drawing.Color.Red;
            this.btnDropSnmpMibPartitons.Location = new System.Drawing.Point(126, 113);
            this.btnDropSnmpMibPartitons.Name = "btnDropSnmpMibPartitons";
            this.btnDropSnmpMibPartitons.Size = new System.Drawing.Size(87, 21);
            this.btnDropSnmpMibPartitons.TabIndex = 49;
            this.btnDropSnmpMibPartitons.Text = "SnmpMib";
            this.btnDropSnmpMibPartitons.UseVisualStyleBackColor = true;
            this.btnDropSnmpMibPartitons.Click += new System.EventHandler(this.btnDropSnmpMibPartitons_Click);
            // 
            // label8
            // 
            this.label8.ForeColor = System.Drawing.Color.Red;
            this.label8.Location = new System.Drawing.Point(135, 73);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(80, 31);
            this.label8.TabIndex = 48;
            this.label8.Text = "Drop older partitions NOW";
            this.label8.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // label7
            // 
            this.label7.ForeColor = System.Drawing.Color.Blue;
            this.label7.Location = new System.Drawing.Point(4, 50);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(116, 56);
            this.label7.TabIndex = 47;
            this.label7.Text = "CHECKED tables\' dates will be used to drop older partitions before de-partitioni" +
                "ng";
            this.label7.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // label6
            // 
            this.label6.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label6.Location = new System.Drawing.Point(139, 20);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(57, 16);
            this.label6.TabIndex = 46;
            this.label6.Text = "days back";
            // 
            // btnSetAllDates
            // 
            this.btnSetAllDates.Location = new System.Drawing.Point(8, 18);
            this.btnSetAllDates.Name = "btnSetAllDates";
            this.btnSetAllDates.Size = new System.Drawing.Size(73, 21);
            this.btnSetAllDates.TabIndex = 44;
            this.btnSetAllDates.Text = "Set all to";
            this.btnSetAllDates.UseVisualStyleBackColor = true;
            this.btnSetAllDates.Click += new System.EventHandler(this.btnSetAllDates_Click);
            // 
            // txtDaysBack
            // 
            this.txtDaysBack.Location = new System.Drawing.Point(87, 17);
            this.txtDaysBack.MaxLength = 5;
            this.txtDaysBack.Name = "txtDaysBack";
            this.txtDaysBack.Size = new System.Drawing.Size(42, 21);
            this.txtDaysBack.TabIndex = 43;
            this.txtDaysBack.Text = "400";
            this.txtDaysBack.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtDaysBack.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtDaysBack_KeyPress);
            // 
            // chkWindowsEvent
            // 
            this.chkWindowsEvent.AutoSize = true;
            this.chkWindowsEvent.Location = new System.Drawing.Point(8, 199);
            this.chkWindowsEvent.Name = "chkWindowsEvent";
            this.chkWindowsEvent.Size = new System.Drawing.Size(15, 14);
            this.chkWindowsEvent.TabIndex = 42;
            this.chkWindowsEvent.UseVisualStyleBackColor = true;
            // 
            // chkSyslog
            // 
            this.chkSyslog.AutoSize = true;
            this.chkSyslog.Location = new System.Drawing.Point(8, 172);
            this.chkSyslog.Name = "chkSyslog";
            this.chkSyslog.Size = new System.Drawing.Size(15, 14);
            this.chkSyslog.TabIndex = 41;
            this.chkSyslog.UseVisualStyleBackColor = true;
            // 
            // chkSnmpTrap
            // 
            this.chkSnmpTrap.AutoSize = true;
            this.chkSnmpTrap.Location = new System.Drawing.Point(8, 145);
            this.chkSnmpTrap.Name = "chkSnmpTrap";
            this.chkSnmpTrap.Size = new System.Drawing.Size(15, 14);
            this.chkSnmpTrap.TabIndex = 40;
            this.chkSnmpTrap.UseVisualStyleBackColor = true;
            // 
            // chkSnmpMib
            // 
            this.chkSnmpMib.AutoSize = true;
            this.chkSnmpMib.Location = new System.Drawing.Point(7, 118);
            this.chkSnmpMib.Name = "chkSnmpMib";
            this.chkSnmpMib.Size = new System.Drawing.Size(15, 14);
            this.chkSnmpMib.TabIndex = 39;
            this.chkSnmpMib.UseVisualStyleBackColor = true;
            // 
            // dtpSnmpTrapData
            // 
            this.dtpSnmpTrapData.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpSnmpTrapData.Location = new System.Drawing.Point(32, 141);
            this.dtpSnmpTrapData.Name = "dtpSnmpTrapData";
            this.dtpSnmpTrapData.Size = new System.Drawing.Size(88, 21);
            this.dtpSnmpTrapData.TabIndex = 30;
            this.dtpSnmpTrapData.Value = new System.DateTime(1999, 1, 1, 0, 0, 0, 0);
            // 
            // dtpSnmpMibData
            // 
            this.dtpSnmpMibData.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpSnmpMibData.Location = new System.Drawing.Point(32, 114);
            this.dtpSnmpMibData.Name = "dtpSnmpMibData";
            this.dtpSnmpMibData.Size = new System.Drawing.Size(88, 21);
            this.dtpSnmpMibData.TabIndex = 28;
            this.dtpSnmpMibData.Value = new System.DateTime(1999, 1, 1, 0, 0, 0, 0);
            // 
            // dtpWindowsEvent
            // 
            this.dtpWindowsEvent.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpWindowsEvent.Location = new System.Drawing.Point(32, 196);
            this.dtpWindowsEvent.Name = "dtpWindowsEvent";
            this.dtpWindowsEvent.Size = new System.Drawing.Size(88, 21);
            this.dtpWindowsEvent.TabIndex = 34;
            this.dtpWindowsEvent.Value = new System.DateTime(1999, 1, 1, 0, 0, 0, 0);
            // 
            // dtpSyslogData
            // 
            this.dtpSyslogData.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpSyslogData.Location = new System.Drawing.Point(32, 168);
            this.dtpSyslogData.Name = "dtpSyslogData";
            this.dtpSyslogData.Size = new System.Drawing.Size(88, 21);
            this.dtpSyslogData.TabIndex = 32;
            this.dtpSyslogData.Value = new System.DateTime(1999, 1, 1, 0, 0, 0, 0);
            // 
            // btnGetCutOffDates
            // 
            this.btnGetCutOffDates.Location = new System.Drawing.Point(907, 8);
            this.btnGetCutOffDates.Name = "btnGetCutOffDates";
            this.btnGetCutOffDates.Size = new System.Drawing.Size(105, 21);
            this.btnGetCutOffDates.TabIndex = 53;
            this.btnGetCutOffDates.Text = "Get Cut Off Dates";
            this.btnGetCutOffDates.UseVisualStyleBackColor = true;
            this.btnGetCutOffDates.Click += new System.EventHandler(this.btnGetCutOffDates_Click);
            // 
            // btnGetPartitionsInfo
            // 
            this.btnGetPartitionsInfo.Location = new System.Drawing.Point(794, 8);
            this.btnGetPartitionsInfo.Name = "btnGetPartitionsInfo";
            this.btnGetPartitionsInfo.Size = new System.Drawing.Size(107, 21);
            this.btnGetPartitionsInfo.TabIndex = 37;
            this.btnGetPartitionsInfo.Text = "Get Partitions Info";
            this.btnGetPartitionsInfo.UseVisualStyleBackColor = true;
            this.btnGetPartitionsInfo.Click += new System.EventHandler(this.btnGetPartitionsInfo_Click);
            // 
            // dgvPartitionInfo
            // 
            this.dgvPartitionInfo.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvPartitionInfo.Location = new System.Drawing.Point(6, 0);
            this.dgvPartitionInfo.Name = "dgvPartitionInfo";
            this.dgvPartitionInfo.ReadOnly = true;
            this.dgvPartitionInfo.Size = new System.Drawing.Size(782, 283);
            this.dgvPartitionInfo.TabIndex = 36;
            // 
            // FormSelectDatabase
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(1061, 761);
            this.Controls.Add(this.tabLog);
            this.Controls.Add(this.btnLocalLogFile);
            this.Controls.Add(this.lblLogFile);
            this.Controls.Add(this.btmSmnpValueType);
            this.Controls.Add(this.txtLogFile);
            this.Controls.Add(this.checkRunTwice);
            this.Controls.Add(this.textBoxInformation);
            this.Controls.Add(this.groupBoxSelectDatabase);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSelectDatabase";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Run Package";
            this.groupBoxSelectDatabase.ResumeLayout(false);
            this.groupBoxSelectDatabase.PerformLayout();
            this.panelOptions83.ResumeLayout(false);
            this.panelDatabase.ResumeLayout(false);
            this.panelAuthentication.ResumeLayout(false);
            this.tabLog.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.groupBoxDates.ResumeLayout(false);
            this.groupBoxDates.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPartitionInfo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#region event handlers
		private void radioButtonSQLServerAuthentication_CheckedChanged(object sender, System.EventArgs e)
		{
			Synchronize();
		}
		/// <summary>
		/// Brings the controls in line with the current mode, authentication choice and
		/// Make/Upgrade choice, and shows the database name held by the executor. Setting the combo
		/// and text box text raises their TextChanged handlers, which call back into Synchronize;
		/// the guard flag makes those nested calls return at once.
		/// </summary>
		private void Synchronize()
		{
			if(isNonUiChanges)
				return;

			isNonUiChanges = true;

			comboBoxDatabase.Text = m_PackageExecutor.DatabaseName;
			textBoxNewDatabaseName.Text = m_PackageExecutor.DatabaseName;

			// Despite its name, this flag is true when Windows authentication is chosen, which is
			// when the credential fields are disabled. SQL CE disables them too, and
			// comboBoxDatabase_DropDown and GetDialogDetails then treat the connection as
			// integrated security.
			bool enableCredentials = radioButtonWindowsAuthentication.Checked;

			textBoxUserName.Enabled = !enableCredentials && !IsCE;
			textBoxPassword.Enabled = !enableCredentials && !IsCE;
			labelUserName.Enabled = !enableCredentials && !IsCE;
			labelPassword.Enabled = !enableCredentials && !IsCE;
			btnCE.Visible = IsCE;

			bool makeDatabase = radioButtonMakeDatabase.Checked;

			// Only one of the two name controls is visible at a time: the free-text box for a new
			// database, or the combo of existing ones.
			textBoxNewDatabaseName.Visible = makeDatabase;
			comboBoxDatabase.Visible = !makeDatabase;

			if(!makeDatabase)
			{
				this.textBoxInformation.Text =
					"This executable will upgrade an existing database. " +
					"Please choose the server and database you would like to upgrade.";
			}
			else
			{
				this.textBoxInformation.Text =
					"This executable will create a new database. " +
					"Please choose the server and provide a new database name.";
			}

			// Remove-partitioning mode overrides the text above and forces a fixed setup: Use 83
			// on, the SMO method, the generic helper and run-twice off, and SQL CE unchecked.
			// These controls are hidden so the user cannot change them.
			if(IsRemovePartitionMode)
			{
				this.textBoxInformation.Text	= "Remove Partitioning";

				buttonConfig.Visible				= false;
				radioButtonUpgradeDatabase.Visible	= false;
				radioButtonMakeDatabase.Visible		= false;
				chkEachScriptTwice.Visible			= false;
				panelOptions83.Visible				= false;

				chkUse83.Visible					= false;
				chkUse83.Checked					= true;
				rdbSMO.Checked						= true;
				checkAutoApplyGeneric.Visible		= false;
				checkAutoApplyGeneric.Checked		= false;
				chkUseGeneric.Visible				= false;
				chkUseGeneric.Checked				= false;
				btnRegEx.Visible					= false;
				txtSplitPattern.Visible				= false;
				btmSmnpValueType.Visible			= false;
				btnSetUseGeneric.Visible			= false;
				checkRunTwice.Checked				= false;
				checkRunTwice.Visible				= false;
				radioButtonSqlCE.Checked			= false;
				radioButtonSqlCE.Visible			= false;
			}


			isNonUiChanges = false;
		}
		/// <summary>
		/// Derives the generic-helper checkbox: it is on for SQL CE, or when upgrading a database
		/// whose name starts with MWData, and off otherwise. The log file box and its Local button
		/// show only when a path that writes a log file (generic or Use 83) is active.
		/// </summary>
		private void SetUseGeneric()
		{
			string pattern = "MWData";
			chkUseGeneric.Checked = IsCE ||
                (IsUpgrade ? comboBoxDatabase.Text.StartsWith(pattern) : false);
			txtLogFile.Visible = chkUseGeneric.Checked || Use83;
			btnLocalLogFile.Visible = txtLogFile.Visible;
		}

		private void radioButtonWindowsAuthentication_CheckedChanged(object sender, System.EventArgs e)
		{
			Synchronize();
		}
		/// <summary>
		/// Reloads the database list from the server on every drop-down, using the credentials
		/// currently in the dialog. Integrated security is read from the disabled user-name box,
		/// which Synchronize disables for both Windows authentication and SQL CE.
		/// </summary>
		private void comboBoxDatabase_DropDown(object sender, System.EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				comboBoxDatabase.Items.Clear();

				string serverName = comboBoxServer.Text;
				string userName = textBoxUserName.Text;
				string password = textBoxPassword.Text;
				bool parentIntegratedSecurity = !textBoxUserName.Enabled;

				string[] databaseNames = Utils.GetDatabases(
					serverName, parentIntegratedSecurity, userName, password);
				foreach(string databaseName in databaseNames)
				{
					comboBoxDatabase.Items.Add(databaseName);
				}
			}
			catch(Exception ex)
			{
				PackageUtils.ShowMsg(ex);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Maps the execution-method radio buttons to SqlExecutionMethod. The in-transaction option
		/// wins, then PrmQueryList; SMO is the fallback when neither of those is checked.
		/// </summary>
		private SqlExecutionMethod SelectedSqlExecutionMethod
		{
			get {
				if( rdbPrmQueryList_InTransaction.Checked ) return SqlExecutionMethod.PrmQueryList_InTransaction;
				if( rdbPrmQueryList          .Checked ) return SqlExecutionMethod.PrmQueryList;
				else                                    return SqlExecutionMethod.SMO;
			}
		}

		/// <summary>
		/// Runs the chosen install or upgrade after validation and a Yes/No confirmation whose
		/// default is No. Connection details are copied into the executor first. The connection
		/// string names the database only for upgrades, because on install the database does not
		/// exist yet. Use 83 wins over the generic helper, and with neither ticked ApplyScripts
		/// runs the file. Errors are appended to the log box, and a final message box reports
		/// success or failure.
		/// </summary>
		private void RunUpgrade()
		{
			string operation = "INSTALL";
			if( IsUpgrade )
				operation = "UPGRADE";
			string upgradeXmlFilePath;
			string logFile = null;
			bool success = false;
			upgradeXmlFilePath = textConfig.Text;

			if(string.IsNullOrEmpty(m_PackageExecutor.DatabaseName))
			{
				MessageBox.Show("Please enter a database name", PackageUtils.GetPackageName(), MessageBoxIcon.Warning);
				return;
			}

			// A config file is required only for upgrades. An install may go on with an empty
			// path, which GetDriveFileName shows as NULL in the prompt.
			if(IsUpgrade && string.IsNullOrEmpty(upgradeXmlFilePath))
			{
				MessageBox.Show("Please provide Config File", PackageUtils.GetPackageName(), MessageBoxIcon.Warning);
				return;
			}


			string configFileName = GetDriveFileName();
			if(
				System.Windows.Forms.MessageBox.Show(
				$"You are about to {operation} database '{GetMessageDatabaseName()}' \r\nusing file \r\n\r\n{configFileName}. \r\n\r\nAre you sure you want to continue?",
				PackageUtils.GetPackageName(),
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button2
				) == DialogResult.Yes)
			{
				// Copies server and credentials into the executor before any connection string is
				// built from it.
				GetDialogDetails();

				try
				{
					string connectionStringS;
					if(IsCE)
					{
						// For SQL CE the database name is the .sdf file path picked with btnCE, so
						// it becomes the data source directly.
						connectionStringS = $"Data Source={m_PackageExecutor.DatabaseName}";
					}
					else
					{
						bool withDbName = IsUpgrade;
						connectionStringS = m_PackageExecutor.GetConnectionString(withDbName);
					}

					// Install creates the empty database first; the scripts below then run against
					// it.
					if(!IsUpgrade)
					{
						if(IsCE)
						{
							SetOper(
								connectionStringS, 
								IsCE ? DatabaseType.OLEDB : DatabaseType.SQL, 
								true);

							ScriptUtils.CreateDatabaseCE(m_PackageExecutor.DatabaseName);
						}
						else
						{
							using( SqlConnection sqlcon = new SqlConnection( connectionStringS ))
							{
								ScriptUtils.CreateDatabaseSQL( sqlcon, m_PackageExecutor.DatabaseName);
							}
						}

					}
					if(UseGeneric || Use83)
					{
						if( this.Use83 )
						{
							// The script list is registered under a fixed key, and any earlier
							// list under that key is removed first. After the run the key is
							// removed and the dictionary instance disposed, so the next run starts
							// from an empty registry.
							string key = "";
							SqlScriptListDictionary.Instance.Remove(key);
							SqlScriptListDictionary.Instance.Add(
								new SqlScriptList(upgradeXmlFilePath, IsUpgrade, key, SelectedSqlExecutionMethod));

							SqlScriptExecutor sqlScriptExecutor = new SqlScriptExecutor(
								SqlScriptListDictionary.Instance[key], 
								m_PackageExecutor.DatabaseName,
								connectionStringS
								);
							// The dialog's log path, when set, overrides the executor's default.
							// The path actually used is kept so the finally block can load it into
							// the log box.
							if(!(String.IsNullOrEmpty( this.m_LogFile ))) sqlScriptExecutor.LogFile = this.m_LogFile;

							logFile = sqlScriptExecutor.LogFile;

							success =
								sqlScriptExecutor.ApplySqlScripts(chkEachScriptTwice.Checked, "");
							SqlScriptListDictionary.Instance.Remove(key);
							SqlScriptListDictionary.Instance.Dispose();
						}
						else if(UseGeneric)
						{
							// Rebuilds the shared SqlOperations before UpgradeDatabaseGeneric
							// runs, as the other generic paths do.
							SetOper(
								connectionStringS, 
								IsCE ? DatabaseType.OLEDB : DatabaseType.SQL, 
								true);

							UpgradeDatabaseGeneric upgradeDatabaseGeneric = new UpgradeDatabaseGeneric(
								m_PackageExecutor.DatabaseName,
								DBProductInitial.OM,
								connectionStringS,
								"", 
								IsCE ? DatabaseType.OLEDB : DatabaseType.SQL,
								checkRunTwice.Checked
								);

							logFile = upgradeDatabaseGeneric.LogFile;
							success = upgradeDatabaseGeneric.UpgradeOM( upgradeXmlFilePath, IsUpgrade, false /*useConfigFile*/ );
						}
					}
					else
					{
						// ApplyScripts runs conditions and generic scripts through SqlHelperGeneric, on
						// the database itself, as its SMO scripts do.
						SetOper( IsCE ? connectionStringS : m_PackageExecutor.GetConnectionString(true), IsCE ? DatabaseType.OLEDB : DatabaseType.SQL, true );
						ApplyScripts( upgradeXmlFilePath );
						// ApplyScripts reports its own missing-file and script failures in the log
						// box and returns without throwing, so success is true here unless an
						// exception escapes from it.
						success = true;
					}
				}
				catch(Exception ex)
				{
					success = false;
					txtLog.Text += Environment.NewLine + "== ERROR ========================= " 
                        + Environment.NewLine + ex.Message 
                        + Environment.NewLine + "---- Inner Exception ---------------------------- "
                        + (ex.InnerException==null? String.Empty : Environment.NewLine+ex.InnerException.ToString())
                        + Environment.NewLine + "---- CALL STACK ---------------------------- " 
                        + Environment.NewLine + ex.StackTrace;
				}
				finally
				{
					// For the Use 83 and generic paths, the engine's log file is read back. When a
					// path is known, the log box is replaced by that path and the file's contents,
					// which also replaces any exception text appended in the catch block.
					if(UseGeneric || Use83)
					{
						if(string.IsNullOrEmpty(logFile))
						{
							txtLog.Text += Environment.NewLine + Environment.NewLine + "logFile is not assigned";
							txtLogFile.Text = "";
						}
						else
						{
							FileInfo fi = new FileInfo( logFile );
							string txtFromTextFile;
							using(StreamReader logReader = fi.OpenText()) txtFromTextFile = logReader.ReadToEnd();
							txtLog.Text = logFile + Environment.NewLine + Environment.NewLine + txtFromTextFile;
							txtLogFile.Text = logFile;
						}
					}
					string mbTitle = string.Format(
						"{0} of '{1}'database {2}",
						operation,
						GetMessageDatabaseName(),
						success ? "succeeded" : "faied");

					if(success)
						MessageBox.Show( mbTitle, "Success", MessageBoxIcon.Information);
					else
						MessageBox.Show( mbTitle, "Failure", MessageBoxIcon.Error);

				}
			}



		}
		private bool Use83
		{
			get { return chkUse83.Checked; }
		}
		private string GetMessageDatabaseName()
		{
			return m_PackageExecutor.DatabaseName;
		}
		/// <summary>
		/// Returns only the file-name part of the config path, for the confirmation prompt, or the
		/// literal NULL when the path box is empty.
		/// </summary>
		private string GetDriveFileName()
		{
			string fileName = "NULL";
			string upgradeXmlFilePath = textConfig.Text;

			if(!string.IsNullOrEmpty(upgradeXmlFilePath))
			{
				fileName = new FileInfo( upgradeXmlFilePath ).Name;
			}

			return fileName ;
		}
		/// <summary>
		/// Order matters: the generic flag is derived first so that Synchronize and RunUpgrade see
		/// it, and the log is cleared before the run when that option is ticked.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			if(checkAutoApplyGeneric.Checked)
				SetUseGeneric();

			Synchronize();
			if(checkCleanError.Checked)
			{
				txtLog.Text = string.Empty;
			}
			RunUpgrade();
        }
        /// <summary>
        /// Decides whether a file entry runs, using an optional condition child. An entry without
        /// children always runs. Otherwise the first child gives applyIf, a script path relative to
        /// the config folder and name/value parameter children; the script's scalar result,
        /// converted to bool, must equal applyIf. Example: applyIf="false" with a result of 0 gives
        /// false == false, so the entry runs. A missing condition script returns false with its
        /// path in the out value.
        /// </summary>
        private bool CheckCondition(System.Xml.XmlNode fileNode, string upgradeDir, out string cinditionFileNotFound)
		{
			cinditionFileNotFound = null;
			if (!fileNode.HasChildNodes)
				return true;

			XmlNode conditionNode = fileNode.FirstChild;
			bool applyIf = Convert.ToBoolean(conditionNode.Attributes["applyIf"].Value);

			List<SqlParameter> sqlParams = new List<SqlParameter>();
			IEnumerator orderEnumerator = conditionNode.ChildNodes.GetEnumerator();
			while (orderEnumerator.MoveNext())
			{
				XmlNode param = (XmlNode)orderEnumerator.Current;
				string name = param.Attributes["name"].Value;
				string value = param.Attributes["value"].Value;
				// Each value is bound as a string, because the XML attribute text is passed
				// directly as the parameter value.
				SqlParameter sqlParam = new SqlParameter(name, value);

				sqlParams.Add(sqlParam);
			}

			string scriptPath = Path.Combine(upgradeDir, conditionNode.Attributes["path"].Value);

			if (!new FileInfo( scriptPath).Exists )
			{
				cinditionFileNotFound = scriptPath;
				return false;
			}

			string strSqlScript = null;
			using (StreamReader strmReader = new StreamReader(scriptPath))
			{
				strSqlScript = strmReader.ReadToEnd();

			}
			// Convert.ToBoolean accepts a bit or numeric result (non-zero is true) or the text
			// True/False.
			bool conditionResult = Convert.ToBoolean(SqlHelperGeneric.ExecuteScalar(new ParameterizedQuery(strSqlScript, sqlParams.ToArray())));

			return conditionResult == applyIf;
		}

		/// <summary>
		/// Executes the listed scripts in document order against the database prepared by SetOper.
		/// The XML is parsed from the editor box text, not from disk, so edits made in the box take
		/// effect. The file path only supplies the folder for relative script paths and the
		/// existence check. Upgrade-style configs list file entries with path and type; others list
		/// script entries with filename. A missing condition or script file, or a failed generic
		/// run, stops the loop with a message in the log.
		/// </summary>
		private void ApplyScripts( string strUpgradeXmlFilePath )
		{
			if( checkCleanError.Checked )
				txtLog.Text = string.Empty;

			FileInfo fileInfo = new FileInfo(strUpgradeXmlFilePath);
			string upgradeDir = fileInfo.DirectoryName;

			if (!fileInfo.Exists)
			{
				txtLog.Text += "\n\nFailed to find configuration file " + strUpgradeXmlFilePath;
				return;
			}

			XmlDocument upgradeXmlDoc = new XmlDocument();
			using (XmlReader reader = XmlReader.Create(new StringReader(textConfigContent.Text), new XmlReaderSettings()))
			{
				upgradeXmlDoc.Load(reader);
			}

			string nodesQuery = null;

			// The schema is chosen by whether the config path contains UpgradeFiles.
			if (IsUpgradeFile)
			{
				nodesQuery = "//root/file";
			}
			else
			{
				nodesQuery = "//script";
			}

			XmlNodeList scriptNodeList = upgradeXmlDoc.SelectNodes(nodesQuery);
			bool success = true;
			foreach (XmlNode fileNode in scriptNodeList)
			{
				// success is tested at the top of the next iteration, so a failed script stops
				// every later file from running.
				if (!success)
					return;

				string conditionFilePath;
				if (!CheckCondition(fileNode, upgradeDir, out conditionFilePath))
				{
					// False with no path means only that the condition did not hold, so just this
					// entry is skipped.
					if (string.IsNullOrEmpty(conditionFilePath))
						continue;
					else
					{
						txtLog.Text += "\n\nFailed to find CONDITION file " + conditionFilePath;
						return;
					}
				}
				string type = "sql";
				string pathFilename = "";
				if (IsUpgradeFile)
				{
					pathFilename = fileNode.Attributes["path"].Value;
					type = fileNode.Attributes["type"].Value;
				}
				else
				{
					pathFilename = fileNode.Attributes["filename"].Value;
				}

				// Script paths in the config are relative to the config file's folder.
				pathFilename = Path.Combine(upgradeDir, pathFilename);

				if (!new FileInfo(pathFilename).Exists)
				{
					txtLog.Text += "\n\nFailed to find script file " + pathFilename;
					return;
				}

				string strScript = null;

				using (StreamReader strmReader = new StreamReader(pathFilename))
				{
					strScript = strmReader.ReadToEnd();
					// Generic or CE runs send type sql through the transactional batch runner and
					// type xml through ExecScriptFromXml; other type values run nothing. Without
					// the generic helper every file goes through SMO whatever its type, and its
					// result does not change success.
					if (UseGeneric || IsCE)
					{
						if (type == "sql")
						{
							success = ExecScript_GenericInTransaction(strScript, pathFilename, checkRunTwice.Checked);
							continue;
						}
						else
							if (type == "xml")
						{
							success = ExecScriptFromXml(strScript, pathFilename, checkRunTwice.Checked);
							continue;
						}

					}
					else
					{
						ExecuteScript_SMO(strScript, pathFilename, checkRunTwice.Checked);
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Logs the script label, then runs the whole text through SMO on a fresh connection that
		/// is disposed right after. runTwice triggers one recursive second run, labelled as such,
		/// which passes false so the recursion ends there.
		/// </summary>
		private void ExecuteScript_SMO(string scriptContent, string pathToLog, bool runTwice)
		{
			AppendLog_AnyText(pathToLog);
			using(SqlConnection sqlcon = GetSqlConnection())
				ScriptUtils.SMOExecuteScript( sqlcon, scriptContent);
			if (runTwice)
				ExecuteScript_SMO(scriptContent, string.Format("Second run: {0}", pathToLog), false);
		}
		/// <summary>
		/// Runs an XML script file. In each script element, the last child holds SQL, and a first
		/// child named condition holds a scalar query whose bool result decides whether that SQL
		/// runs. Each SQL block goes through ExecScript, so it is split into batches. The loop
		/// stops at the first failing block, and a second pass runs only when requested and the
		/// first pass fully succeeded.
		/// </summary>
		private bool ExecScriptFromXml(string xmlCode, string pathToLog, bool runTwice)
		{
			AppendLog_AnyText(pathToLog);
            bool success = true;
            XmlReaderSettings xmlReaderSetting = new XmlReaderSettings();
    	    xmlReaderSetting.IgnoreWhitespace = false;
			XmlDocument xmlDoc = new XmlDocument();
			using (XmlReader reader = XmlReader.Create(new StringReader(xmlCode), xmlReaderSetting))
			{
				xmlDoc.Load(reader);
			}
			foreach (XmlNode node in xmlDoc.SelectNodes("//script"))
			{
				if (!success)
					break;

				bool runit = true;
				if (node.FirstChild.Name == "condition")
				{
					runit = false;
					runit = Convert.ToBoolean(SqlHelperGeneric.ExecuteScalar(new ParameterizedQuery(node.FirstChild.InnerText)));
				}
				if (runit)
				{
					string sqlScript = node.LastChild.InnerText;
					// The empty label makes AppendLog_AnyText skip the per-block line, so only the
					// file label appears in the log.
					success = ExecScript(sqlScript, "" /*scriptFilename*/, false);
				}
			}
			if (runTwice & success)
			{
				return ExecScriptFromXml(xmlCode, string.Format("Second run: {0}", pathToLog), false);
			}
			return success;
		}

		/// <summary>
		/// Returns the batch-split pattern. When the box is blank it is first filled from the
		/// GoRegEx app setting, so the value in use stays visible to the user.
		/// </summary>
		private string SplitPattern()
		{
			if (txtSplitPattern.Text.Trim() == string.Empty)
				txtSplitPattern.Text = Convert.ToString(ConfigurationManager.AppSettings["GoRegEx"]);
			return txtSplitPattern.Text;
		}

		/// <summary>
		/// Splits the SQL with the shared SqlOperations and runs each non-blank batch. Generic or
		/// CE mode uses SqlHelperGeneric; otherwise each batch runs through SMO on its own new
		/// connection. Only SqlHelperException is caught, turned into a log entry and a false
		/// result; other exceptions reach the caller.
		/// </summary>
		private bool ExecScript(string sqlCode, string strScriptPath, bool runTwice)
		{
			AppendLog_AnyText(strScriptPath);
			string[] retval = oper.SplitTextSql(sqlCode, SplitPattern());
			try
			{
				foreach (string s in retval)
				{
					if (!string.IsNullOrEmpty( s) && s.Trim().Length > 0)
					{
						if (UseGeneric || IsCE)
						{
							SqlHelperGeneric.ExecuteNonQuery(new ParameterizedQuery(s), -1);
						}
						else
						{
							using(SqlConnection sqlcon = GetSqlConnection())
								ScriptUtils.SMOExecuteScript( sqlcon, s);
						}
					}
				}
			}
			catch (SqlHelperException ex)
			{
				AppendLog_AnyText(String.Format(@"\tSQL EXCEPTION:\n\r{0}", ex.Message));
				return false;
			}
			if (runTwice)
				return ExecScript(sqlCode, @"Second run: " + strScriptPath, false);
			return true;
		}
        /// <summary>
        /// Like ExecScript, but collects every non-blank batch into one ParameterizedQueryList and
        /// executes them in a single transaction, so any failing batch makes the whole call return
        /// false. The split is inside the try, so a SqlHelperException raised while splitting is
        /// also logged and returns false.
        /// </summary>
        private bool ExecScript_GenericInTransaction( string sqlCode, string strScriptPath, bool runTwice )
		{
			AppendLog_AnyText(strScriptPath);

			try
        	{
                string[] retval = oper.SplitTextSql( sqlCode, SplitPattern() );
                ParameterizedQueryList queryList = new ParameterizedQueryList();
                foreach (string s in retval)
                {
                    if (!string.IsNullOrEmpty(s) && s.Trim().Length > 0)
                    {
                        ParameterizedQuery q = new ParameterizedQuery(s);
                        queryList.Add( q );
                    }
                }
                queryList.ExecuteInTransaction();
            }
			catch (SqlHelperException ex)
			{
				AppendLog_AnyText(String.Format(@"\tSQL EXCEPTION:\n\r{0}", ex.ToString()));
                return false;
			}
            if(runTwice)
                return ExecScript_GenericInTransaction(sqlCode, @"Second run: " + strScriptPath, false);
            return true;
		}
		/// <summary>
		/// Creates a database using a connection string without a database name, since the target
		/// does not exist yet.
		/// </summary>
		public void CreateDatabaseSQL( string dbName )
		{
			using(SqlConnection sqlcon = new SqlConnection( m_PackageExecutor.GetConnectionString( false ) ))
			{
				ScriptUtils.CreateDatabaseSQL( sqlcon, dbName);
			}
		}
		public void CreateDatabaseCE( string connectStr )
		{
			ScriptUtils.CreateDatabaseCE( connectStr);
		}
		/// <summary>
		/// Another runner: it opens one SqlConnection to the target database and hands each listed
		/// file to ScriptUtils. Upgrade-style entries run only for type xmlconfig or sql, compared
		/// case-insensitively, and optionally run twice; entries from other configs always run as
		/// SQL. The connection is reopened before a file whenever it is found closed.
		/// </summary>
		public void UpgradeFromXML( string strVarConnectionString, string strVarDBName, string strUpgradeXmlFilePath, bool runTwice )
		{

			SqlConnection connection = null;

			FileInfo fileInfo = new FileInfo(strUpgradeXmlFilePath);
			string upgradeDir = fileInfo.DirectoryName;

			if (!fileInfo.Exists)
			{
				txtLog.Text += "\n\nFailed to find configuration file " + strUpgradeXmlFilePath;
				return;
			}

			using (connection = new SqlConnection(m_PackageExecutor.GetConnectionString(true)))
			{
				XmlDocument upgradeXmlDoc = new XmlDocument();
				upgradeXmlDoc.Load(strUpgradeXmlFilePath);

				SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(strVarConnectionString);
				builder.Pooling = false;

				string nodesQuery = null;

				if (IsUpgradeFile)
				{
					nodesQuery = "//root/file";
				}
				else
				{
					nodesQuery = "//script";
				}

				foreach (XmlNode fileNode in upgradeXmlDoc.SelectNodes(nodesQuery))
				{
					// Discards every pooled connection in the process before each file.
					SqlConnection.ClearAllPools();

					if (connection.State == ConnectionState.Closed)
						connection.Open();

					string pathFilename = "";
					if (IsUpgradeFile)
					{
						pathFilename = fileNode.Attributes["path"].Value;
					}
					else
					{
						pathFilename = fileNode.Attributes["filename"].Value;
					}

					pathFilename = Path.Combine(upgradeDir, pathFilename);

					txtLog.Text += Environment.NewLine + "=== Executing " + pathFilename;


					if (IsUpgradeFile)
					{
						if (fileNode.Attributes["type"].Value.ToLower() == "xmlconfig")
						{
							ScriptUtils.ExecuteScriptFromXML( connection, strVarDBName, pathFilename);
							if (runTwice)	//<== run it twice for Testing purpose
							{
								txtLog.Text += Environment.NewLine + "= = = TEST mode re-executing " + pathFilename;
								ScriptUtils.ExecuteScriptFromXML(connection, strVarDBName, pathFilename);
							}
						}
						else
						{
							if (fileNode.Attributes["type"].Value.ToLower() == "sql")
							{
								ScriptUtils.ExecuteScriptFromSQL( connection, strVarDBName, pathFilename, true);
								if (runTwice)	//<== run it twice for Testing purpose
								{
									txtLog.Text += Environment.NewLine + "= = = TEST mode re-executing " + pathFilename;
									ScriptUtils.ExecuteScriptFromSQL( connection, strVarDBName, pathFilename, true);
								}
							}
						}

					}
					else
					{
						ScriptUtils.ExecuteScriptFromSQL(connection, strVarDBName, pathFilename, true);
					}
				}
			}
		}

        /// <summary>
        /// Appends a line to the log box. Null or empty text adds nothing.
        /// </summary>
        private void AppendLog_AnyText( string text )
        {
            if( String.IsNullOrEmpty( text ) ) return;
            txtLog.Text += Environment.NewLine + text;
        }


        private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Enumerates servers only while the list is empty, so later drop-downs reuse the first
		/// result. If a (local) entry is listed, it becomes the selected text and replaces what the
		/// user typed.
		/// </summary>
		private void comboBoxServer_DropDown(object sender, System.EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				if(comboBoxServer.Items.Count == 0)
				{
					string[] serverNames = Utils.GetAvailableServers();
					if(serverNames != null && serverNames.Length > 0)
					{
						foreach(string serverName in serverNames)
						{
							comboBoxServer.Items.Add(serverName);
						}

						int index = comboBoxServer.FindStringExact("(local)");
						if(index >= 0)
						{
							comboBoxServer.Text = (string)comboBoxServer.Items[index];
						}
					}
				}
			}
			catch(Exception ex)
			{
				PackageUtils.ShowMsg(ex);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void radioButtonUpgradeDatabase_CheckedChanged(object sender, System.EventArgs e)
		{
			Synchronize();
		}

		private void radioButtonMakeDatabase_CheckedChanged(object sender, System.EventArgs e)
		{
			Synchronize();
		}
		/// <summary>
		/// Copies server and credentials from the controls into the shared executor. Integrated
		/// security comes from the disabled user-name box rather than the radio button, so CE mode
		/// also counts as integrated. RunUpgrade and the partition actions call this before
		/// building a connection string.
		/// </summary>
		private void GetDialogDetails()
		{
			m_PackageExecutor.ServerName = comboBoxServer.Text;
			m_PackageExecutor.UserName = textBoxUserName.Text;
			m_PackageExecutor.Password = textBoxPassword.Text;
			m_PackageExecutor.IntegratedSecurity = !textBoxUserName.Enabled;
			m_PackageExecutor.Quiet = false;
		}
		/// <summary>
		/// Escape closes the dialog with a Cancel result; all other keys get the normal dialog-key
		/// handling.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if(keyData == Keys.Escape)
			{
				this.DialogResult = DialogResult.Cancel;
				Close();
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		#endregion

		/// <summary>
		/// Shows the config path and loads its text into the editor box, which ApplyScripts later
		/// parses. On any read error the path box shows the exception message and the editor stays
		/// empty.
		/// </summary>
		private void ShowUpgradeFile( string filename )
		{
			textConfigContent.Text = String.Empty;
			textConfig.Text = String.Empty;

			if(!String.IsNullOrEmpty(filename))
			{
				textConfig.Text = filename;
			}
			try
			{
				System.IO.TextReader reader = null;
				reader = System.IO.File.OpenText(filename);
				textConfigContent.Text = reader.ReadToEnd();
				reader.Close();
			}
			catch(Exception ex)
			{
				textConfig.Text = ex.Message;
			}
		}

		/// <summary>
		/// Picks the file dialog's starting folder from the app setting named by the database-name
		/// prefix plus _DefaultFolder. Example: SCData_Default gives SCData_DefaultFolder, an
		/// unknown name Foo gives Foo_DefaultFolder, and CE always uses MWData_DefaultFolder. A
		/// missing setting leaves the folder unset. The dialog's file name is shown and loaded
		/// whatever the dialog result.
		/// </summary>
		private void buttonConfig_Click(object sender, EventArgs e)
		{
			
			string initDirKey;
			if (IsCE) { initDirKey = "MWData"; }
			else
			{
				string comboBoxDatabaseSeletedText = comboBoxDatabase.Text;
				if (comboBoxDatabaseSeletedText.StartsWith("MWData")) { initDirKey = "MWData"; }
				else if (comboBoxDatabaseSeletedText.StartsWith("SCData")) { initDirKey = "SCData"; }
				else if (comboBoxDatabaseSeletedText.StartsWith("SCMaster")) { initDirKey = "SCMaster"; }
				else { initDirKey = comboBoxDatabaseSeletedText; };
			}
			string keyWord = initDirKey + "_DefaultFolder";
			string initDir = ConfigurationManager.AppSettings[keyWord];
			openFileDialog1.InitialDirectory = initDir;
			openFileDialog1.ShowDialog();
			string filename = openFileDialog1.FileName;

			ShowUpgradeFile( filename );
		}

		private void buttonCleanLog_Click(object sender, EventArgs e)
		{
			CleanLog();
		}

		private void CleanLog()
		{
			txtLog.Text = string.Empty;
			txtLogFile.Text = string.Empty;
		}

		public bool IsUpgrade
		{
			get
			{
				return radioButtonUpgradeDatabase.Checked;
			}
		}
		/// <summary>
		/// True when the config path contains UpgradeFiles, which selects the file/path/type
		/// schema; other paths use the script/filename schema. A blank path throws an
		/// ApplicationException.
		/// </summary>
		public bool IsUpgradeFile
		{
			get
			{
				if (textConfig.Text.Trim().Length > 0)
					return textConfig.Text.Contains("UpgradeFiles");
				else
					throw new ApplicationException("Select Configuration file first");
			}
		}

		public bool IsCE
		{
			get { return radioButtonSqlCE.Checked; }
		}

        public bool IsRemovePartitionMode
        {
            get { return this.m_execMode == ExecutionMode.RemovePartitioning; }
        }

		public bool UseGeneric
		{
			get { return chkUseGeneric.Checked; }
		}

		/// <summary>
		/// Lets the user pick a .sdf file and puts its full path into both name controls; their
		/// TextChanged handlers store it in the executor as the database name. The picker starts in
		/// the process's current directory.
		/// </summary>
		private void btnCE_Click(object sender, EventArgs e)
		{
			openCE.InitialDirectory = Environment.CurrentDirectory;
			openCE.ShowDialog();
			string filename = openCE.FileName;
			comboBoxDatabase.Text = filename;
			textBoxNewDatabaseName.Text = filename;
			Synchronize();
		}

		private void radioButtonSqlCE_CheckedChanged(object sender, EventArgs e)
		{
			Synchronize();
		}

		/// <summary>
		/// Blank or whitespace-only text leaves the executor's name unchanged, so clearing the box
		/// does not erase it.
		/// </summary>
		private void textBoxNewDatabaseName_TextChanged(object sender, EventArgs e)
		{
			if(textBoxNewDatabaseName.Text.Trim().Length > 0)
				m_PackageExecutor.DatabaseName = textBoxNewDatabaseName.Text;
			Synchronize();

		}

		/// <summary>
		/// Copies the combo text to the executor, even when blank, then resynchronises; Synchronize
		/// writes the same value back, so the text does not change.
		/// </summary>
		private void comboBoxDatabase_SelectedIndexChanged(object sender, EventArgs e)
		{
			m_PackageExecutor.DatabaseName = comboBoxDatabase.Text;
			Synchronize();
		}

		private void comboBoxDatabase_TextChanged(object sender, EventArgs e)
		{
			m_PackageExecutor.DatabaseName = comboBoxDatabase.Text;
			Synchronize();
		}

		/// <summary>
		/// Replaces the shared SqlOperations with one built for the given connection string and
		/// database type. With reset true the previous instance is disposed first; with reset false
		/// it is overwritten without being disposed. Every call in this form passes true.
		/// </summary>
		private void SetOper(string cnnStr, DatabaseType dbType, bool reset)
		{
			if (reset && oper != null)
			{
				oper.Dispose();
				oper = null;
			}
			oper = new SqlOperations(cnnStr, dbType );
		}
		/// <summary>
		/// Opens and returns a connection to the target database, which the caller owns and must
		/// dispose. If opening fails and ScriptUtils reports the database missing, an
		/// ApplicationException naming it replaces the SqlException, with an extra note for
		/// upgrades. Any other failure is rethrown as it was.
		/// </summary>
		private SqlConnection GetSqlConnection()
		{
			string cnnstr = m_PackageExecutor.GetConnectionString(true);
			SqlConnection cnn = new SqlConnection(cnnstr);
			try
			{
				if (cnn.State != ConnectionState.Open)
					cnn.Open();
			}
			catch (SqlException er)
			{
				string dbName = "";
				if (!ScriptUtils.DoesDbExist(cnnstr, out dbName))
				{
					string errMsg = String.Format("The requested database [{0}] does not exist.", dbName);
					if (IsUpgrade)
						errMsg += " Cannot Update a non-existing database.";
					throw new ApplicationException(errMsg, er);
				}
				throw;
			}
			return cnn;
		}

		/// <summary>
		/// Resets the split pattern from the GoRegEx setting; any error while reading configuration
		/// is ignored.
		/// </summary>
		private void btnRegEx_Click(object sender, EventArgs e)
		{
			try
			{
				txtSplitPattern.Text = Convert.ToString(ConfigurationManager.AppSettings["GoRegEx"]);
			}
			catch { }
		}

		private void btnSetUseGeneric_Click(object sender, EventArgs e)
		{
			this.SetUseGeneric();
		}

		/// <summary>
		/// Fills default values into empty boxes, clears the log and writes a report. Here the
		/// config box is read as any file in a folder of template files and the split-pattern box
		/// as an XPath, not in their usual roles.
		/// </summary>
		private void btmSmnpValueType_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(textConfig.Text))
			{
				textConfig.Text = @"C:\Managed Workplace\71-AutoMonitoring\UserComponents\Templates\Adaptec_Snap_Server_520.xml";
			}
			if (string.IsNullOrEmpty(txtSplitPattern.Text))
			{
				txtSplitPattern.Text = @"//a:SnmpMib[a:SnmpDataType=1]/a:SnmpMibOID";
			}
			CleanLog();
			GenerateXML();
		}


		/// <summary>
		/// For each .xml file in the config file's folder (not its subfolders), writes an XML
		/// comment line with the template name, when found, and the file path. It then writes one
		/// ValueTypeOID line per node that the XPath in the pattern box matches. The template
		/// namespace is bound to prefix a so the XPath can address its elements, and a file that
		/// fails to load ends the loop with an exception.
		/// </summary>
		private void GenerateXML()
		{
			string xmlNameSpace = @"http://tempuri.org/TemplateDataSet.xsd";

			FileInfo fi = new FileInfo(textConfig.Text);
			DirectoryInfo dirSource = fi.Directory;
			string xpathStr = txtSplitPattern.Text;

			foreach (FileInfo file in dirSource.GetFiles("*.xml", SearchOption.TopDirectoryOnly))
			{
				XmlDocument xmlDocOneFile = new XmlDocument();
				xmlDocOneFile.Load(file.FullName);
				XmlNamespaceManager xmlNmspManager = new XmlNamespaceManager(xmlDocOneFile.NameTable);
				xmlNmspManager.AddNamespace(string.Empty, xmlNameSpace);
				xmlNmspManager.AddNamespace("a", xmlNameSpace);
				XmlNode nameNode = xmlDocOneFile.SelectSingleNode(@"/a:TemplateDataSet/a:Template/a:Name", xmlNmspManager);
				if (nameNode != null)
				{
					string templName = nameNode.InnerText;
					txtLog.AppendText(string.Concat(Environment.NewLine, string.Format(@"<!-- {0}     {1} -->", templName, file.FullName)));
				}
				else
				{
					txtLog.AppendText(string.Concat(Environment.NewLine, string.Format(@"<!--         {0} -->", file.FullName)));
				}
				foreach (XmlNode node in xmlDocOneFile.DocumentElement.SelectNodes(xpathStr, xmlNmspManager))
				{
					txtLog.AppendText(string.Concat(Environment.NewLine, string.Format(@"        <ValueTypeOID>{0}</ValueTypeOID>", node.InnerText)));
				}
			}
		}

		private void buttonCompare_Click(object sender, EventArgs e)
		{
		}

		private void btnOpenLog_Click(object sender, EventArgs e)
		{
		}

		private void btnLocalLogFile_Click(object sender, EventArgs e)
		{
			// Replaces the dialog's log path with the local one for the current mode; RunUpgrade
			// passes it to SqlScriptExecutor on the Use 83 path.
			this.m_LogFile = PackageApplication.LocalLogFile(this.m_execMode);
			txtLogFile.Text = this.m_LogFile;
		}

        #region Partitioning-related
        private void btnGetPartitionsInfo_Click( object sender, EventArgs e )
        {
            this.FIllPrtGrid();

        }
        /// <summary>
        /// Loads per-partition statistics for the target database into the grid. The query sums
        /// page counts per object and partition from sys.dm_db_partition_stats and pairs each
        /// partition with the next boundary from the partition view to get an exclusive right
        /// boundary. Page counts become MB at 8 KB per page, e.g. 1280 pages * 8 / 1024 = 10.00 MB.
        /// Errors show a message box and append the full exception to the log.
        /// </summary>
        private void FIllPrtGrid()
        {
            // Detaching the old data source first leaves the grid empty if the query then fails.
            dgvPartitionInfo.DataSource = null;
            System.Data.DataSet tableDS = new System.Data.DataSet();
            #region query
            // PrtRole rules: no left boundary gives Left-Empty, no right boundary Right-Empty, now
            // within [left, right) Current, a left boundary in the future Buffer, and anything
            // else Past. Rows are ordered by table, with the highest partition number first.
            ParameterizedQuery query = new ParameterizedQuery(@"
with Size_BASE  as
(
    SELECT 
	        reservedpages = SUM (reserved_page_count),
	        usedpages     = SUM (used_page_count),
	        data_pages         = SUM (
		        CASE
			        WHEN (index_id < 2) THEN (in_row_data_page_count + lob_used_page_count + row_overflow_used_page_count)
			        ELSE lob_used_page_count + row_overflow_used_page_count
		        END
		        ),
	        [rowCount] = SUM (
		        CASE
			        WHEN (index_id < 2) THEN row_count
			        ELSE 0
		        END
		        )
		  --  ,index_id
		    ,PS.partition_number
		    ,object_name(PS.object_id) as object
		    ,PS.object_id
		    
        FROM sys.dm_db_partition_stats           PS with (nolock)
          group
          by 
		     PS.object_id
		    ,partition_number
         --   ,PS.index_id
)
,Size as 
(
select    
        object              as [Table]
       ,partition_number
       ,Size_BASE.[rowCount]
       --,Size_MB         = cast(((usedpages + reservedpages) * 8.) / 1012  as decimal(9,2))
       ,DataSize_MB     = cast(((data_pages) * 8.) / 1024  as decimal(9,2))
       ,TotalSize_MB    = cast((usedpages                   * 8.) / 1024  as decimal(9,2))
       ,Reserved_MB     = cast((reservedpages               * 8.) / 1024  as decimal(9,2))
       ,object_id
   from 
        Size_BASE    
)
, BASE as
(
    select CRNT.*
          ,RightBoundaryExclusive = NXT.LeftBoundary   
     from [dbo].[vw_DBM_Prt_PartitionInfoWithRows] CRNT
     left
     join [dbo].[vw_DBM_Prt_PartitionInfoWithRows] NXT  
                                                        on isnull(CRNT.boundary_id,0) + 1  = NXT.boundary_id
                                                       and CRNT.object_id = NXT.object_id
)
select    
        v.partition_number       as [Prt #]
       ,v.PTableName            as [Table]
       ,v.rows                  as [Rows]
       ,v.data_compression_desc as Compression
      , ps.TotalSize_MB          as [TotalSize MB]
      , ps.DataSize_MB            as [DataSize MB]
       ,convert(varchar(10), v.LeftBoundary, 121) as [Left Boundary] 
       ,convert(varchar(10), v.RightBoundaryExclusive, 121) as [Right Boundary Exclusive] 
         ,PrtRole = 
                case 
                     when v.LeftBoundary                      is null then 'Left-Empty'
                     when v.RightBoundaryExclusive            is null then 'Right-Empty'
                     when getdate() >= v.LeftBoundary 
                             and getdate() < v.RightBoundaryExclusive then 'Current'
                     when v.LeftBoundary > getdate()                  then 'Buffer'
                     else                                                  'Past'   
                end
     from 
          BASE  v
      join
          Size  ps                     on v.object_id        = ps.object_id
                                      and v.partition_number = ps.partition_number

 order 
    by v.PTableName
     , v.partition_number desc
");
            #endregion

            try
            {
                dgvPartitionInfo.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
				GetDialogDetails();
				string cnnStr = m_PackageExecutor.GetConnectionString(true);
                SetOper( cnnStr, DatabaseType.SQL, true );
                tableDS = SqlHelperGeneric.ExecuteDataSet(query);
                dgvPartitionInfo.DataSource = tableDS.Tables[0];
                dgvPartitionInfo.AutoResizeColumns();
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, @"Errors occurred", MessageBoxIcon.Error);
				txtLog.Text += Environment.NewLine + e.ToString();
            }
        }

        /// <summary>
        /// Loads the cut-off date of each of the four tables into its picker. Each lookup handles
        /// its own errors, so a failure for one table shows its own message and leaves that picker
        /// at the fallback date.
        /// </summary>
        private void FillPrtCuttOffDate_All()
        {
            dtpSnmpMibData  .Value = this.FillPrtCuttOffDate( Constants.SnmpMibData_New );
            dtpSnmpTrapData .Value = this.FillPrtCuttOffDate( Constants.SnmpTrap_Prt    );
            dtpSyslogData   .Value = this.FillPrtCuttOffDate( Constants.SyslogData_New  );
            dtpWindowsEvent .Value = this.FillPrtCuttOffDate( Constants.WindowsEvent_Prt);
        }
        /// <summary>
        /// Returns the first date to keep for a table. When the undo config table exists, it uses
        /// the stored value, or the first partition boundary when that value is null; otherwise it
        /// uses the first boundary. The fixed default set at the top is returned when the query
        /// yields no value or fails.
        /// </summary>
        private DateTime FillPrtCuttOffDate( string pTableName )
        {
            DateTime dt = new DateTime(1999,1,1);
            #region query
            string sqlCode = @"
if object_id('DBM_Partition_undo_FirstDateToKeep') is not null -- undo-prt objects have been created
    select 
        FirstDateToKeep = isnull(config.FirstDateToKeep,ca.FirstBoundaryDate )
    from  
         dbo.DBM_Partition_undo_FirstDateToKeep  config
        cross
        apply (
                select fn.FirstBoundaryDate
                  from dbo.udf_DBM_Prt_PartitionInfoWithLastBoundary(config.PTableName) fn
              ) ca
    where 
        PTableName = @tablename
else                                                         -- no undo-prt objects
    select FirstDateToKeep = fn.FirstBoundaryDate
        from dbo.udf_DBM_Prt_PartitionInfoWithLastBoundary(@tablename) fn

";
            #endregion
            SqlParameter pnam1 = new SqlParameter("@tablename", pTableName);
            ParameterizedQuery query = new ParameterizedQuery(sqlCode, pnam1);
            try
            {
				GetDialogDetails();
				string cnnStr = m_PackageExecutor.GetConnectionString(true);
                SetOper( cnnStr, DatabaseType.SQL, true );
                object tmpResult = SqlHelperGeneric.ExecuteScalar(query);
                if(tmpResult != null )
                    dt = Convert.ToDateTime( tmpResult );
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, @"Errors occurred", MessageBoxIcon.Error);
				txtLog.Text += Environment.NewLine + e.ToString();
            }
            return dt;
        }
        /// <summary>
        /// Accepts only digits and backspace (char 8). Pasted text is not filtered, and
        /// btnSetAllDates falls back to its default when the text is not a number.
        /// </summary>
        private void txtDaysBack_KeyPress( object sender, KeyPressEventArgs e )
        {
            if (!Char.IsDigit( e.KeyChar) && e.KeyChar != 8)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Sets every picker to now minus the days in the box, keeping the current time of day; for
        /// example 400 gives the moment 400 days ago. Unparsable or empty text falls back to 400.
        /// </summary>
        private void btnSetAllDates_Click(object sender, EventArgs e)
        {
            int daysBackPar = 400;
            Int32 daysBackTxt;
            if (Int32.TryParse( this.txtDaysBack.Text, out daysBackTxt ))
                daysBackPar = daysBackTxt;
            DateTime newDate = DateTime.Now.AddDays(-daysBackPar);
            dtpSnmpMibData  .Value = newDate;
            dtpSnmpTrapData .Value = newDate;
            dtpSyslogData   .Value = newDate;
            dtpWindowsEvent .Value = newDate;
        }
        private void btnGetCutOffDates_Click(object sender, EventArgs e)
        {
            this.FillPrtCuttOffDate_All();
        }
        /// <summary>
        /// After confirmation, makes sure the undo-partition objects exist, without an extra
        /// message, then writes the dates of the checked tables only. The trap var-binding table
        /// gets the trap date minus one day, the same offset the trap drop button uses. Each update
        /// handles its own errors, so one failure does not stop the rest.
        /// </summary>
        private void btnSetCheckedDates_Click(object sender, EventArgs e)
        {
            string dialogTitle =
                "First this will create and modify databse objects nesessary for undo-partitioning: tables, stored procedures, views.";
            if(!ContinueAfterWarning( dialogTitle )) return;
            this.CreateUndoPrtObjects( false );
            if (chkSnmpMib   .Checked       ) UpdateCuttOffDate( Constants.SnmpMibData_New, dtpSnmpMibData   .Value );
            if (chkSnmpTrap  .Checked)
            {
                DateTime tmpDate = dtpSnmpTrapData.Value;
                UpdateCuttOffDate(Constants.SnmpTrap_Prt,                           tmpDate               );
                UpdateCuttOffDate(Constants.SnmpTrapVarBindingData_Prt,             tmpDate.AddDays(-1)   );
            }
            if (chkSyslog    .Checked       ) UpdateCuttOffDate( Constants.SyslogData_New,  dtpSyslogData    .Value );
            if (chkWindowsEvent.Checked     ) UpdateCuttOffDate( Constants.WindowsEvent_Prt,dtpWindowsEvent  .Value );
        }
        /// <summary>
        /// Runs the general undo-partition script from the UndoPartitions folder against the target
        /// database, through the transactional generic runner or through SMO. A generic failure is
        /// turned into an exception so the catch shows it. All errors are shown and logged, and the
        /// finish box appears only when showMessage is true.
        /// </summary>
        private void CreateUndoPrtObjects(bool showMessage)
        {
            string strScriptPath = UndoPartitions_FilePath(@"092_UndoPrt_010_General.sql");
            string sqlCode;
            bool success = false;
            try
            {
                GetDialogDetails();
                SetOper( m_PackageExecutor.GetConnectionString(true), DatabaseType.SQL, true );
                using (StreamReader strmReader = new StreamReader(strScriptPath))
                {
                    sqlCode = strmReader.ReadToEnd();
                    if (this.UseGeneric )
                    {
                        success = ExecScript_GenericInTransaction(sqlCode, strScriptPath, false);
                        if(!success) 
                            throw new ApplicationException(String.Format("ExecScript_GenericInTransaction failed strScriptPath={0}", strScriptPath));
                    }
                    else
                    {
                        ExecuteScript_SMO(          sqlCode, strScriptPath, false);
                        success = true;
                    }
                }
                if (showMessage) 
                    MessageBox.Show("Finished  CreateUndoPrtObjects()", 
                    success ? "SUCCESS" : "FAILURE",
                    success ? MessageBoxIcon.Information : MessageBoxIcon.Error   );
                }
            catch(Exception e)
            {
                MessageBox.Show(e.Message, @"CreateUndoPrtObjects()", MessageBoxIcon.Error);
				txtLog.Text += Environment.NewLine + e.ToString();
                MessageBox.Show("Check the Log tab for error details", @"CreateUndoPrtObjects()", MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Stores the cut-off date for one table in the undo config table. A table with no row
        /// there is left unchanged, since the update matches zero rows.
        /// </summary>
        private void UpdateCuttOffDate( string pTableName, DateTime cutOffDate )
        {
            #region query
            string sqlCode = @"
update dbo.DBM_Partition_undo_FirstDateToKeep  
  set  FirstDateToKeep = @cutOffDate   
where 
      PTableName = @tablename
";
            #endregion
            List<SqlParameter> sqlParams = new List<SqlParameter>();
            sqlParams.Add(new SqlParameter("@cutOffDate",   cutOffDate));
            sqlParams.Add(new SqlParameter("@tablename",    pTableName));
            ParameterizedQuery query = new ParameterizedQuery(sqlCode, sqlParams.ToArray());
            try
            {
				GetDialogDetails();
				string cnnStr = m_PackageExecutor.GetConnectionString(true);
                SetOper( cnnStr, DatabaseType.SQL, true );
                SqlHelperGeneric.ExecuteNonQuery(query, -1);
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, pTableName, MessageBoxIcon.Error);
				txtLog.Text += Environment.NewLine + e.ToString();
            }
        }

        private void btnDropSnmpMibPartitons_Click(object sender, EventArgs e)
        {
            string dialogText = String.Format("Drop Partitions on the table {0} older than {1}", Constants.SnmpMibData_New, dtpSnmpMibData.Value);
            if (!ContinueAfterWarning(dialogText)) return;
            DropPartitions(Constants.SnmpMibData_New, dtpSnmpMibData.Value);
        }

        /// <summary>
        /// Calls the partition maintenance procedure with removeExpired set, for one table and its
        /// first date to keep, then reports completion and reloads the grid. The parameters are
        /// typed explicitly: NVarChar(200) for the table name and DateTime for the date.
        /// </summary>
        private void DropPartitions(string pTableName, DateTime firstDateToKeep)
        {
            #region query
            string sqlCode = @"
			exec [dbo].[DBM_Partition_maintainWindow]
					   @Operation               = 'SQLPackage DropPartitions()' 
					  ,@PTableName              = @PTableName
					  ,@PColumnName             = NULL
					  ,@removeExpired           = 1
					  ----------------------------------
					  ,@FirstDateToKeep         = @FirstDateToKeep
					  ,@debug                   = 0
";
            #endregion

            List<SqlParameter> sqlParams = new List<SqlParameter>();
            sqlParams.Add(new SqlParameter("@PTableName",           System.Data.SqlDbType.NVarChar, 200));  sqlParams[0].Value = pTableName;
            sqlParams.Add(new SqlParameter("@FirstDateToKeep",      System.Data.SqlDbType.DateTime     ));   sqlParams[1].Value = firstDateToKeep;
            ParameterizedQuery query = new ParameterizedQuery(sqlCode, sqlParams.ToArray());
            try
            {
				GetDialogDetails();
				string cnnStr = m_PackageExecutor.GetConnectionString(true);
                SetOper( cnnStr, DatabaseType.SQL, true );
                SqlHelperGeneric.ExecuteNonQuery(query, -1);
                MessageBox.Show(
                    String.Format(
                        "Finished  exec [dbo].[DBM_Partition_maintainWindow]    @PTableName={0}, @FirstDateToKeep={1}",
                        pTableName != null? pTableName : "null", firstDateToKeep
                        ),
                    "DropPartitions()", 
                    MessageBoxIcon.Information);
                this.FIllPrtGrid();
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, pTableName, MessageBoxIcon.Error);
				txtLog.Text += Environment.NewLine + e.ToString();
            }
        }
        private void btnCreateUndoObjects_Click(object sender, EventArgs e)
        {
            string dialogText = "Create Undo-Partitiniong Database Objects";
            if (!ContinueAfterWarning(dialogText)) return;
            this.CreateUndoPrtObjects(true);
        }

        /// <summary>
        /// Yes/No confirmation naming the action and the target database. No is the default button,
        /// so pressing Enter declines.
        /// </summary>
        private bool ContinueAfterWarning(string actionToConfirm)
        {
            if (
                        System.Windows.Forms.MessageBox.Show(
                        $"You are about to \r\n\r\n{actionToConfirm}\r\non Database '{GetMessageDatabaseName()}'. " +
                        "\r\n\r\nAre you sure you want to continue?",
                        PackageUtils.GetPackageName(),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2
                        ) == DialogResult.Yes)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// After one confirmation, drops partitions on the trap table at the picked date and then
        /// on its var-binding table at one day earlier. Each drop shows its own result.
        /// </summary>
        private void btnDropSnmpTrapPartitons_Click(object sender, EventArgs e)
        {
            string dialogText = String.Format(
                "Drop Partitions on tables {0} and {1} older than {2}",
                Constants.SnmpTrap_Prt, Constants.SnmpTrapVarBindingData_Prt, dtpSnmpTrapData.Value);
            if (!ContinueAfterWarning(dialogText)) return;
            this.DropPartitions(Constants.SnmpTrap_Prt, dtpSnmpTrapData.Value);
            this.DropPartitions(Constants.SnmpTrapVarBindingData_Prt, dtpSnmpTrapData.Value.AddDays(-1));
        }

        private void btnDropSyslogPartitons_Click(object sender, EventArgs e)
        {
            string dialogText = String.Format("Drop Partitions on the table {0}  older than {1}", Constants.SyslogData_New, dtpSyslogData.Value);
            if (!ContinueAfterWarning(dialogText)) return;
            DropPartitions(Constants.SyslogData_New, dtpSyslogData.Value);
        }

        private void btnDropWindowsEventPartitons_Click(object sender, EventArgs e)
        {
            string dialogText = String.Format("Drop Partitions on the table {0} older than {1}", Constants.WindowsEvent_Prt, dtpWindowsEvent.Value);
            if (!ContinueAfterWarning(dialogText)) return;
            DropPartitions(Constants.WindowsEvent_Prt, dtpWindowsEvent.Value);
        }

        #endregion
    }
}
