/*
 * Drives the SQLPackage dialog through `FormDriver` against the shared server and checks results
 * both in the form and in the database. Each test makes its own database, with a table Item or a
 * name that does not exist yet. Config files are written to a new folder, and the test fills in
 * the dialog and clicks buttons. After the run it compares `driver.Messages`, the log text box and
 * row counts read through the fixture. Expected message texts are matched exactly as the form
 * produces them.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Package.SQLPackage.Tests
{
	[Collection("SqlServer")]
	public class SqlServerTests
	{
		private readonly SqlServerFixture m_Server;

		public SqlServerTests(SqlServerFixture server)
		{
			m_Server = server;
		}

		private static void DropDown(ComboBox comboBox)
		{
			// Calls the protected `OnDropDown` by reflection, so handlers on the `DropDown` event
			// run as if the user had opened the list.
			typeof(ComboBox).GetMethod("OnDropDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(comboBox, new object[] { EventArgs.Empty });
		}

		/// <summary>
		/// A folder with the scripts 1.sql (two batches) and 2.sql (an N'...' literal), each adding
		/// rows to Item, and a config listing them in the //script layout.
		/// </summary>
		private static string ScriptConfig()
		{
			string folder = FormTests.NewFolder();
			// The GO line splits 1.sql into two batches; with 2.sql, the config adds three rows:
			// a, b and c.
			File.WriteAllText(Path.Combine(folder, "1.sql"), "INSERT INTO Item VALUES ('a')\r\nGO\r\nINSERT INTO Item VALUES ('b')\r\n");
			File.WriteAllText(Path.Combine(folder, "2.sql"), "INSERT INTO Item VALUES (N'c')");
			string config = Path.Combine(folder, "config.xml");
			File.WriteAllText(config, "<scripts><script filename=\"1.sql\" /><script filename=\"2.sql\" /></scripts>");
			return config;
		}

		/// <summary>
		/// Leaves the dialog ready for `buttonOK`; callers change options before clicking it.
		/// </summary>
		private void Upgrade(FormDriver driver, string database, string config)
		{
			m_Server.LogIn(driver);
			driver.Get<ComboBox>("comboBoxDatabase").Text = database;
			driver.ChooseFile(config);
			driver.Click("buttonConfig");
		}

		private long Count(string database)
		{
			// The cast needs the server to return COUNT(*) as a boxed Int64.
			return (long)m_Server.Scalar(database, "SELECT COUNT(*) FROM Item");
		}

		/// <summary>
		/// The open connections to the stand-in, once the pools have closed their idle ones.
		/// </summary>
		private int OpenConnections()
		{
			// Clearing the pools closes idle pooled connections, so only connections still held
			// are counted.
			SqlConnection.ClearAllPools();
			int port = int.Parse(m_Server.Server.Split(',')[1]);
			// Counts every established TCP connection on the machine whose remote port is the
			// server's, not just those of this process.
			return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(c => c.RemoteEndPoint.Port == port && c.State == TcpState.Established);
		}

		[Fact]
		public void DatabaseDropDownListsTheServersDatabasesAndShowsAWrongServersError()
		{
			string database = m_Server.NewDatabase("Listed");
			FormDriver driver = FormDriver.Run(d =>
			{
				m_Server.LogIn(d);
				ComboBox databases = d.Get<ComboBox>("comboBoxDatabase");
				DropDown(databases);
				Assert.Contains(database, databases.Items.Cast<string>());
				Assert.Contains("master", databases.Items.Cast<string>());

				// Port 1 serves as a server that does not answer; the second drop-down must yield
				// exactly one message, prefixed "SQLPackage: ".
				d.Get<ComboBox>("comboBoxServer").Text = "127.0.0.1,1";
				DropDown(databases);
			});
			Assert.Single(driver.Messages);
			Assert.StartsWith("SQLPackage: ", driver.Messages[0]);
		}

		[Fact]
		public void ServerDropDownListsTheStandInAndItsDatabasesComeThroughThatName()
		{
			string database = m_Server.NewDatabase("Browsed");
			FormDriver driver = FormDriver.Run(d =>
			{
				m_Server.LogIn(d);
				ComboBox servers = d.Get<ComboBox>("comboBoxServer");
				DropDown(servers);
				// Picks the instance name the server drop-down listed; the database list then has
				// to come through that name.
				servers.SelectedItem = @"localhost\STANDIN";
				Assert.Equal(@"localhost\STANDIN", servers.Text);
				ComboBox databases = d.Get<ComboBox>("comboBoxDatabase");
				DropDown(databases);
				Assert.Contains(database, databases.Items.Cast<string>());
			});
			Assert.Empty(driver.Messages);
		}

		/// <summary>
		/// Makes a database with its config, then upgrades it with another in the same dialog.
		/// </summary>
		[Fact]
		public void MakeADatabaseRunsItsConfigAndASecondRunInTheSameDialogUpgradesIt()
		{
			string database = "Made" + Guid.NewGuid().ToString("N").Substring(0, 8);
			string config = ScriptConfig();
			string folder = Path.GetDirectoryName(config);
			// The database is made empty, so the config is rewritten to create Item first (0.sql)
			// and then run 1.sql for rows a and b.
			File.WriteAllText(Path.Combine(folder, "0.sql"), "CREATE TABLE Item (Name TEXT)");
			File.WriteAllText(config, "<scripts><script filename=\"0.sql\" /><script filename=\"1.sql\" /></scripts>");
			// The second run in the same dialog uses again.xml, which adds row c and brings the
			// total to 3.
			File.WriteAllText(Path.Combine(folder, "again.xml"), "<scripts><script filename=\"2.sql\" /></scripts>");
			FormDriver driver = FormDriver.Run(d =>
			{
				m_Server.LogIn(d);
				d.Get<RadioButton>("radioButtonMakeDatabase").Checked = true;
				d.Get<TextBox>("textBoxNewDatabaseName").Text = database;
				d.ChooseFile(config);
				d.Click("buttonConfig");
				d.Click("buttonOK");
				d.Get<RadioButton>("radioButtonUpgradeDatabase").Checked = true;
				d.Get<ComboBox>("comboBoxDatabase").Text = database;
				d.ChooseFile(Path.Combine(folder, "again.xml"));
				d.Click("buttonConfig");
				d.Click("buttonOK");
				Assert.Contains("UPGRADE of database " + database, d.Get<TextBox>("txtLog").Text);
				Assert.Contains("=== " + Path.Combine(folder, "2.sql"), d.Get<TextBox>("txtLog").Text);
			});
			// Only Success and Failure messages are kept; both texts, spacing included, are
			// compared verbatim and in order.
			Assert.Equal(new[] { "Success: INSTALL of '" + database + "'database succeeded", "Success: UPGRADE of '" + database + "'database succeeded" },
				driver.Messages.Where(m => m.StartsWith("Success") || m.StartsWith("Failure")));
			// Exactly one sysdatabases row proves the database was created once.
			Assert.Equal(1L, m_Server.Scalar("master", "SELECT COUNT(*) FROM sysdatabases WHERE name = '" + database + "'"));
			Assert.Equal(3L, Count(database));
		}

		[Theory]
		[InlineData("rdbSMO")]
		[InlineData("rdbPrmQueryList_InTransaction")]
		[InlineData("rdbPrmQueryList")]
		public void Use83RunsEachScriptTwiceByTheChosenMethodAndShowsItsLog(string method)
		{
			string database = m_Server.NewDatabase("Use83");
			string config = ScriptConfig();
			FormDriver driver = FormDriver.Run(d =>
			{
				Upgrade(d, database, config);
				// `method` names the radio button that picks how scripts are executed.
				d.Get<RadioButton>(method).Checked = true;
				// Running each script twice doubles the three rows to 6.
				d.Get<CheckBox>("chkEachScriptTwice").Checked = true;
				d.Click("buttonOK");
				string log = d.Get<TextBox>("txtLog").Text;
				// The log text must begin with the content of `txtLogFile`.
				Assert.StartsWith(d.Get<TextBox>("txtLogFile").Text, log);
				Assert.Contains("Second run: " + Path.Combine(Path.GetDirectoryName(config), "2.sql"), log);
			});
			Assert.Equal("Success: UPGRADE of '" + database + "'database succeeded", driver.Messages.Last());
			Assert.Equal(6L, Count(database));
		}

		[Fact]
		public void Use83ReadsTheUpgradeFilesLayoutAndSkipsEntriesThatAreNotSql()
		{
			string database = m_Server.NewDatabase("Layout");
			string folder = FormTests.NewFolder("UpgradeFiles");
			File.WriteAllText(Path.Combine(folder, "1.sql"), "INSERT INTO Item VALUES ('a')");
			File.WriteAllText(Path.Combine(folder, "2.xml"), "<scripts />");
			string config = Path.Combine(folder, "config.xml");
			// The root/file layout: the xml entry comes first and is skipped, and only 1.sql runs,
			// giving 1 row.
			File.WriteAllText(config, "<root><file path=\"2.xml\" type=\"xml\" /><file path=\"1.sql\" type=\"sql\" /></root>");
			FormDriver.Run(d =>
			{
				Upgrade(d, database, config);
				d.Click("buttonOK");
				Assert.Contains("skipped: type xml", d.Get<TextBox>("txtLog").Text);
			});
			Assert.Equal(1L, Count(database));
		}

		[Fact]
		public void AFailingScriptInATransactionLeavesNoRowsAndReportsFailure()
		{
			string database = m_Server.NewDatabase("Failing");
			string config = ScriptConfig();
			// The first batch inserts a row and the second fails on a missing table; the run is
			// rolled back, so the count stays 0.
			File.WriteAllText(Path.Combine(Path.GetDirectoryName(config), "1.sql"), "INSERT INTO Item VALUES ('a')\nGO\nINSERT INTO Missing VALUES (1)");
			FormDriver driver = FormDriver.Run(d =>
			{
				Upgrade(d, database, config);
				d.Click("buttonOK");
				Assert.Contains("ERROR: SQLite Error 1: 'no such table: Missing'", d.Get<TextBox>("txtLog").Text);
			});
			Assert.Equal("Failure: UPGRADE of '" + database + "'database faied", driver.Messages.Last());
			Assert.Equal(0L, Count(database));
		}

		[Fact]
		public void GenericPathRunsTheConfigOnAnMWDataDatabase()
		{
			string database = m_Server.NewDatabase("MWData");
			string config = ScriptConfig();
			FormDriver driver = FormDriver.Run(d =>
			{
				Upgrade(d, database, config);
				// With `chkUse83` cleared, the run takes another path, and the form is expected to
				// have checked `chkUseGeneric` by the end.
				d.Get<CheckBox>("chkUse83").Checked = false;
				d.Click("buttonOK");
				Assert.True(d.Get<CheckBox>("chkUseGeneric").Checked);
			});
			Assert.Equal("Success: UPGRADE of '" + database + "'database succeeded", driver.Messages.Last());
			Assert.Equal(3L, Count(database));
		}

		/// <summary>
		/// The //script layout through SMO: a condition file with a parameter applies one entry
		/// and skips the next; a missing condition file stops the run.
		/// </summary>
		[Fact]
		public void InFormPathAppliesConditionsAndReportsAMissingConditionFile()
		{
			string database = m_Server.NewDatabase("InForm");
			string config = ScriptConfig();
			string folder = Path.GetDirectoryName(config);
			// The condition query returns 1 only when @flag is 'yes'.
			File.WriteAllText(Path.Combine(folder, "when.sql"), "SELECT CASE WHEN @flag = 'yes' THEN 1 ELSE 0 END");
			string condition = "<condition applyIf=\"true\" path=\"{0}\"><param name=\"@flag\" value=\"{1}\" /></condition>";
			// The first entry applies (rows a and b), the second is skipped ('no'), and the third
			// names the missing gone.sql, which stops the run: 2 rows.
			File.WriteAllText(config, "<scripts>" +
				"<script filename=\"1.sql\">" + String.Format(condition, "when.sql", "yes") + "</script>" +
				"<script filename=\"2.sql\">" + String.Format(condition, "when.sql", "no") + "</script>" +
				"<script filename=\"2.sql\">" + String.Format(condition, "gone.sql", "yes") + "</script></scripts>");
			FormDriver.Run(d =>
			{
				Upgrade(d, database, config);
				d.Get<CheckBox>("chkUse83").Checked = false;
				// With both boxes cleared, the run stays on the in-form path.
				d.Get<CheckBox>("checkAutoApplyGeneric").Checked = false;
				d.Click("buttonOK");
				Assert.Contains("Failed to find CONDITION file " + Path.Combine(folder, "gone.sql"), d.Get<TextBox>("txtLog").Text);
			});
			Assert.Equal(2L, Count(database));
		}

		/// <summary>
		/// The scripts run through SMO give their connections back: once the pools are cleared,
		/// the run has left no connection to the server open.
		/// </summary>
		[Fact]
		public void InFormPathLeavesNoConnectionOpen()
		{
			string database = m_Server.NewDatabase("Closed");
			string config = ScriptConfig();
			// The count is taken after the setup queries, whose connections are closed because the
			// fixture turns pooling off.
			int before = OpenConnections();
			FormDriver.Run(d =>
			{
				Upgrade(d, database, config);
				d.Get<CheckBox>("chkUse83").Checked = false;
				d.Get<CheckBox>("checkAutoApplyGeneric").Checked = false;
				d.Click("buttonOK");
			});
			Assert.Equal(3L, Count(database));
			Assert.Equal(before, OpenConnections());
		}

		[Fact]
		public void InFormPathNamesADatabaseThatDoesNotExist()
		{
			FormDriver.Run(d =>
			{
				// No database "Absent" is ever created.
				Upgrade(d, "Absent", ScriptConfig());
				d.Get<CheckBox>("chkUse83").Checked = false;
				d.Click("buttonOK");
				Assert.Contains("The requested database [Absent] does not exist. Cannot Update a non-existing database.", d.Get<TextBox>("txtLog").Text);
			});
		}

		[Fact]
		public void PublicCallsCreateADatabaseAndUpgradeItFromXml()
		{
			string database = "Public" + Guid.NewGuid().ToString("N").Substring(0, 8);
			string folder = FormTests.NewFolder("UpgradeFiles");
			File.WriteAllText(Path.Combine(folder, "1.sql"), "CREATE TABLE Item (Name TEXT)\nGO\nINSERT INTO Item VALUES ('a')");
			// The condition counts the row 1.sql inserted; the expected "a,b" shows that the
			// INSERT for 'b' ran.
			File.WriteAllText(Path.Combine(folder, "2.xml"), "<scripts><script><condition>SELECT COUNT(*) FROM Item</condition><sql>INSERT INTO Item VALUES ('b')</sql></script></scripts>");
			string config = Path.Combine(folder, "config.xml");
			File.WriteAllText(config, "<root><file path=\"1.sql\" type=\"sql\" /><file path=\"2.xml\" type=\"xmlconfig\" /></root>");
			string sdf = Path.Combine(FormTests.NewFolder(), "public.sdf");
			FormDriver.Run(d =>
			{
				// Reaches the form's `m_PackageExecutor` field through the driver and sets its
				// connection fields directly, bypassing the dialog.
				PackageExecutor executor = d.Get<PackageExecutor>("m_PackageExecutor");
				executor.ServerName = m_Server.Server;
				executor.UserName = "sa";
				executor.Password = "sa";
				executor.DatabaseName = database;
				// The database must exist before `UpgradeFromXML` runs 1.sql, which creates Item
				// in it.
				d.Form.CreateDatabaseSQL(database);
				d.Get<TextBox>("textConfig").Text = config;
				d.Form.UpgradeFromXML(executor.GetConnectionString(true), database, config, false);
				d.Form.CreateDatabaseCE(sdf);
			});
			Assert.Equal("a,b", m_Server.Scalar(database, "SELECT group_concat(Name) FROM Item"));
			Assert.True(File.Exists(sdf));
		}

		/// <summary>
		/// Lists each PTableName as "name=date", with '-' where FirstDateToKeep is null, joined by
		/// spaces.
		/// </summary>
		private const string UndoTable = "SELECT group_concat(PTableName || '=' || ifnull(FirstDateToKeep, '-'), ' ') FROM DBM_Partition_undo_FirstDateToKeep";

		[Fact]
		public void UpdateCheckedCutOffDatesMakesTheUndoObjectsAndStoresTheCheckedDates()
		{
			string database = m_Server.NewDatabase("Undo");
			FormDriver driver = FormDriver.Run(d =>
			{
				m_Server.LogIn(d);
				d.Get<ComboBox>("comboBoxDatabase").Text = database;
				d.Get<TabControl>("tabLog").SelectedIndex = 1;
				d.Get<CheckBox>("chkSnmpTrap").Checked = true;
				d.Get<DateTimePicker>("dtpSnmpTrapData").Value = new DateTime(2024, 5, 10);
				d.Get<CheckBox>("chkWindowsEvent").Checked = true;
				d.Get<DateTimePicker>("dtpWindowsEvent").Value = new DateTime(2024, 6, 1);
				d.Click("btnSetCheckedDates");
			});
			Assert.Single(driver.Messages);
			// Only the two checked dates are stored; SnmpTrapVarBindingData_Prt gets the day
			// before the SnmpTrap date, and unchecked tables keep '-'.
			Assert.Equal("SnmpMibData_New=- SnmpTrap_Prt=2024-05-10 00:00:00.000 SnmpTrapVarBindingData_Prt=2024-05-09 00:00:00.000" +
				" SyslogData_New=- WindowsEvent_Prt=2024-06-01 00:00:00.000", m_Server.Scalar(database, UndoTable));
		}

		[Fact]
		public void RemovePartitioningRunMakesTheUndoObjectsThroughSMO()
		{
			string database = m_Server.NewDatabase("Departition");
			FormDriver driver = FormDriver.Run(d =>
			{
				m_Server.LogIn(d);
				d.Get<ComboBox>("comboBoxDatabase").Text = database;
				d.Click("buttonOK");
				Assert.Contains("by SMO", d.Get<TextBox>("txtLog").Text);
			}, "RemovePartitioning");
			Assert.Equal("Success: UPGRADE of '" + database + "'database succeeded", driver.Messages.Last());
			// The undo table holds all five names with no date.
			Assert.Equal("SnmpMibData_New=- SnmpTrap_Prt=- SnmpTrapVarBindingData_Prt=- SyslogData_New=- WindowsEvent_Prt=-", m_Server.Scalar(database, UndoTable));
		}

		/// <summary>
		/// The undo script makes the table once and adds the five names once: a second click
		/// changes nothing.
		/// </summary>
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void MakeUndoObjectsMakesTheUndoTableOnceOnTheSMOAndGenericPaths(bool useGeneric)
		{
			string database = m_Server.NewDatabase("UndoObjects");
			FormDriver driver = FormDriver.Run(d =>
			{
				m_Server.LogIn(d);
				d.Get<ComboBox>("comboBoxDatabase").Text = database;
				d.Get<CheckBox>("chkUseGeneric").Checked = useGeneric;
				d.Get<TabControl>("tabLog").SelectedIndex = 1;
				d.Click("btnCreateUndoObjects");
				// The second click must neither fail nor add rows, so the count stays 5.
				d.Click("btnCreateUndoObjects");
				Assert.Contains("092_UndoPrt_010_General.sql", d.Get<TextBox>("txtLog").Text);
			});
			// Each click yields a message starting "SQLPackage" followed by the success message.
			Assert.Equal(new[] { "SQLPackage", "SUCCESS: Finished  CreateUndoPrtObjects()", "SQLPackage", "SUCCESS: Finished  CreateUndoPrtObjects()" },
				driver.Messages.Select(m => m.StartsWith("SQLPackage") ? "SQLPackage" : m));
			Assert.Equal(5L, m_Server.Scalar(database, "SELECT COUNT(*) FROM DBM_Partition_undo_FirstDateToKeep"));
		}

		/// <summary>
		/// The partition queries are T-SQL that the stand-in cannot run: each reaches it and its
		/// error is shown and logged. A drop answered No runs nothing.
		/// </summary>
		[Fact]
		public void PartitionQueriesReachTheServerAndShowItsErrors()
		{
			string database = m_Server.NewDatabase("Partitions");
			FormDriver driver = FormDriver.Run(d =>
			{
				m_Server.LogIn(d);
				d.Get<ComboBox>("comboBoxDatabase").Text = database;
				d.Get<TabControl>("tabLog").SelectedIndex = 1;
				d.Click("btnGetPartitionsInfo");
				d.Click("btnGetCutOffDates");
				// Queues a No for the next question the form asks, so the syslog drop runs no
				// query.
				d.Answers.Enqueue(DialogResult.No);
				d.Click("btnDropSyslogPartitons");
				d.Click("btnDropWindowsEventPartitons");
				Assert.Contains("SqlHelperException", d.Get<TextBox>("txtLog").Text);
			});
			// Each message is cut at its first colon: five errors, two "SQLPackage" messages and
			// one starting "WindowsEvent_Prt".
			Assert.Equal(new[] { "Errors occurred", "Errors occurred", "Errors occurred", "Errors occurred", "Errors occurred", "SQLPackage", "SQLPackage", "WindowsEvent_Prt" },
				driver.Messages.Select(m => m.Substring(0, m.IndexOf(':'))));
			// Every message not starting "SQLPackage" must carry the error text the server
			// reported.
			Assert.All(driver.Messages.Where(m => !m.StartsWith("SQLPackage")), m => Assert.Contains("SQLite Error", m));
		}
	}
}
