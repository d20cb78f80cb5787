/*
 * Drives the program's database dialog end to end through FormDriver. Each test starts Main,
 * optionally with a start argument, then sets controls found by their field names and clicks
 * buttons. It checks what is visible, the log text and the message boxes answered, and for CE runs
 * the rows written into the .sdf, which is read back as a SQLite file. Tests run one at a time
 * because each one looks up its dialog among the application's open forms. NewFolder gives every
 * test its own temp folder.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Package.SQLPackage.Tests
{
	public class FormTests
	{
		/// <summary>
		/// The GUID makes a folder no other test shares; a non-empty child names a subfolder, which
		/// CreateDirectory makes along with its parents and which is returned.
		/// </summary>
		internal static string NewFolder(string child = "")
		{
			string folder = Path.Combine(Path.GetTempPath(), "SQLPackageTests", Guid.NewGuid().ToString("N"), child);
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Opens the file as SQLite and returns the first column of the first row, or null when
		/// there is none; CE tests read their results back through it, and one makes its starting
		/// table with it.
		/// </summary>
		private static object Sqlite(string file, string sql)
		{
			using(SqliteConnection connection = new SqliteConnection("Data Source=" + file))
			using(SqliteCommand command = new SqliteCommand(sql, connection))
			{
				connection.Open();
				return command.ExecuteScalar();
			}
		}

		[Fact]
		public void StartOpensTheDialogForAnUpgrade()
		{
			FormDriver.Run(driver =>
			{
				Assert.Equal("Run Package", driver.Form.Text);
				Assert.True(driver.Get<ComboBox>("comboBoxDatabase").Visible);
				Assert.False(driver.Get<TextBox>("textBoxNewDatabaseName").Visible);
				Assert.StartsWith("This executable will upgrade", driver.Get<TextBox>("textBoxInformation").Text);
			});
		}

		[Fact]
		public void RemovePartitioningStartLoadsTheDepartitionConfigAndHidesTheOptions()
		{
			FormDriver.Run(driver =>
			{
				Assert.Equal("Remove Partitioning", driver.Get<TextBox>("textBoxInformation").Text);
				foreach(string option in new[] { "buttonConfig", "radioButtonMakeDatabase", "chkUse83", "panelOptions83", "chkUseGeneric", "radioButtonSqlCE" })
					Assert.False(driver.Get<Control>(option).Visible, option);
				Assert.True(driver.Get<CheckBox>("chkUse83").Checked);
				Assert.True(driver.Get<RadioButton>("rdbSMO").Checked);

				// The path is fixed beside the program's assembly, so
				// UndoPartitions\DepartitionFiles.xml must be deployed there for this test and the
				// content check to pass.
				string config = driver.Get<TextBox>("textConfig").Text;
				Assert.Equal(Path.Combine(Path.GetDirectoryName(typeof(PackageApplication).Assembly.Location), @"UndoPartitions\DepartitionFiles.xml"), config);
				Assert.Equal(File.ReadAllText(config), driver.Get<TextBox>("textConfigContent").Text);
			}, "RemovePartitioning");
		}

		[Fact]
		public void AuthenticationChoiceEnablesCredentialsAndTheCEButton()
		{
			FormDriver.Run(driver =>
			{
				TextBox userName = driver.Get<TextBox>("textBoxUserName");
				Assert.True(userName.Enabled);
				Assert.False(driver.Get<Button>("btnCE").Visible);

				// Setting Checked raises CheckedChanged just as a click would, so the form's
				// reactions are tested without mouse input.
				driver.Get<RadioButton>("radioButtonWindowsAuthentication").Checked = true;
				Assert.False(userName.Enabled);
				Assert.False(driver.Get<TextBox>("textBoxPassword").Enabled);

				driver.Get<RadioButton>("radioButtonSqlCE").Checked = true;
				Assert.False(userName.Enabled);
				Assert.True(driver.Get<Button>("btnCE").Visible);

				driver.Get<RadioButton>("radioButtonSQLServerAuthentication").Checked = true;
				Assert.True(userName.Enabled);
				Assert.False(driver.Get<Button>("btnCE").Visible);
			});
		}

		[Fact]
		public void MakeOrUpgradeSwapsTheNameControlsAndKeepsTheName()
		{
			FormDriver.Run(driver =>
			{
				driver.Get<RadioButton>("radioButtonMakeDatabase").Checked = true;
				Assert.True(driver.Get<TextBox>("textBoxNewDatabaseName").Visible);
				Assert.False(driver.Get<ComboBox>("comboBoxDatabase").Visible);
				Assert.StartsWith("This executable will create", driver.Get<TextBox>("textBoxInformation").Text);

				// A name typed for a new database carries over into the combo box when switching
				// back to upgrade.
				driver.Get<TextBox>("textBoxNewDatabaseName").Text = "NewOne";
				driver.Get<RadioButton>("radioButtonUpgradeDatabase").Checked = true;
				Assert.Equal("NewOne", driver.Get<ComboBox>("comboBoxDatabase").Text);
			});
		}

		[Fact]
		public void ConfigButtonShowsThePickedFileAndItsContent()
		{
			string config = Path.Combine(NewFolder(), "config.xml");
			File.WriteAllText(config, "<scripts><script filename=\"a.sql\" /></scripts>");
			FormDriver.Run(driver =>
			{
				// ChooseFile must be set before the click, because the file dialog opens modally
				// inside the click and is answered by the driver's timer while the click is still
				// running.
				driver.ChooseFile(config);
				driver.Click("buttonConfig");
				Assert.Equal(config, driver.Get<TextBox>("textConfig").Text);
				Assert.Equal(File.ReadAllText(config), driver.Get<TextBox>("textConfigContent").Text);
			});
		}

		[Fact]
		public void CEButtonPutsThePickedFileIntoTheNameBoxes()
		{
			string sdf = Path.Combine(NewFolder(), "picked.sdf");
			// The file must exist, since an open-file dialog by default refuses a name that does
			// not.
			File.WriteAllText(sdf, "");
			FormDriver.Run(driver =>
			{
				driver.Get<RadioButton>("radioButtonSqlCE").Checked = true;
				driver.ChooseFile(sdf);
				driver.Click("btnCE");
				Assert.Equal(sdf, driver.Get<ComboBox>("comboBoxDatabase").Text);
				Assert.Equal(sdf, driver.Get<TextBox>("textBoxNewDatabaseName").Text);
			});
		}

		[Fact]
		public void RunWarnsWithoutANameOrAnUpgradeConfig()
		{
			FormDriver driver = FormDriver.Run(d =>
			{
				// The first click has no database name: its warning is answered with OK and the
				// log is cleared. The second has a name but no config.
				d.Get<TextBox>("txtLog").Text = "old";
				d.Click("buttonOK");
				Assert.Equal("", d.Get<TextBox>("txtLog").Text);
				d.Get<ComboBox>("comboBoxDatabase").Text = "SomeDb";
				d.Click("buttonOK");
			});
			// Messages holds each box's caption and text joined by ": ", in the order they were
			// answered.
			Assert.Equal(new[] { "SQLPackage: Please enter a database name", "SQLPackage: Please provide Config File" }, driver.Messages);
		}

		[Fact]
		public void MakeACEDatabaseAndRunItsScriptsThroughTheGenericHelper()
		{
			string folder = NewFolder();
			string sdf = Path.Combine(folder, "made.sdf");
			// 1.sql holds two statements split by a GO line; 2.sql holds one.
			File.WriteAllText(Path.Combine(folder, "1.sql"), "CREATE TABLE Item (Name TEXT)\nGO\nINSERT INTO Item VALUES ('a')");
			File.WriteAllText(Path.Combine(folder, "2.sql"), "INSERT INTO Item VALUES ('b')");
			string config = Path.Combine(folder, "config.xml");
			File.WriteAllText(config, "<scripts><script filename=\"1.sql\" /><script filename=\"2.sql\" /></scripts>");

			FormDriver driver = FormDriver.Run(d =>
			{
				d.Get<RadioButton>("radioButtonSqlCE").Checked = true;
				d.Get<RadioButton>("radioButtonMakeDatabase").Checked = true;
				d.Get<TextBox>("textBoxNewDatabaseName").Text = sdf;
				d.Get<CheckBox>("chkUse83").Checked = false;
				d.ChooseFile(config);
				d.Click("buttonConfig");
				d.Click("buttonOK");
				// A CE run sets chkUseGeneric by itself, so the generic helper is the one that ran
				// the scripts.
				Assert.True(d.Get<CheckBox>("chkUseGeneric").Checked);
				// The log names each script it runs with a "=== " prefix and the full path.
				Assert.Contains("=== " + Path.Combine(folder, "2.sql"), d.Get<TextBox>("txtLog").Text);
			});
			Assert.Equal("Success: INSTALL of '" + sdf + "'database succeeded", driver.Messages.Last());
			// Rows from both scripts are in the .sdf, read here as a SQLite file.
			Assert.Equal("a,b", Sqlite(sdf, "SELECT group_concat(Name) FROM Item"));
		}

		/// <summary>
		/// The in-form path's generic branch, which CE takes, in the UpgradeFiles layout: an sql
		/// entry, an xml entry whose conditions pick its scripts, and a missing script file.
		/// </summary>
		[Fact]
		public void InFormPathRunsUpgradeFilesEntriesOnCEAndReportsAMissingScript()
		{
			string folder = NewFolder("UpgradeFiles");
			string sdf = Path.Combine(folder, "site.sdf");
			// The table is made before the run because this test upgrades an existing database
			// rather than making one.
			Sqlite(sdf, "CREATE TABLE Item (Name TEXT)");
			File.WriteAllText(Path.Combine(folder, "1.sql"), "INSERT INTO Item VALUES ('a')\nGO\nINSERT INTO Item VALUES ('b')");
			File.WriteAllText(Path.Combine(folder, "2.xml"), "<scripts>" +
				"<script><condition>SELECT 1</condition><sql>INSERT INTO Item VALUES ('x')</sql></script>" +
				"<script><condition>SELECT 0</condition><sql>INSERT INTO Item VALUES ('never')</sql></script></scripts>");
			string config = Path.Combine(folder, "config.xml");
			// 3.sql is listed but never written, so the run must log a missing script.
			File.WriteAllText(config, "<root><file path=\"1.sql\" type=\"sql\" /><file path=\"2.xml\" type=\"xml\" /><file path=\"3.sql\" type=\"sql\" /></root>");
			FormDriver.Run(d =>
			{
				d.Get<RadioButton>("radioButtonSqlCE").Checked = true;
				d.Get<ComboBox>("comboBoxDatabase").Text = sdf;
				d.Get<CheckBox>("chkUse83").Checked = false;
				d.Get<CheckBox>("checkAutoApplyGeneric").Checked = false;
				d.ChooseFile(config);
				d.Click("buttonConfig");
				d.Click("buttonOK");
				Assert.Contains("Failed to find script file " + Path.Combine(folder, "3.sql"), d.Get<TextBox>("txtLog").Text);
			});
			// "x" is there because its condition SELECT 1 is true, and "never" is left out because
			// its condition gives 0. The missing 3.sql, listed last, leaves the earlier rows in
			// place.
			Assert.Equal("a,b,x", Sqlite(sdf, "SELECT group_concat(Name) FROM Item"));
		}

		[Fact]
		public void RegExButtonFillsTheSplitPatternFromTheSettings()
		{
			FormDriver.Run(driver =>
			{
				driver.Click("btnRegEx");
				// The expected value comes from the test host's own app settings, so GoRegEx must
				// be in the test configuration too.
				Assert.Equal(ConfigurationManager.AppSettings["GoRegEx"], driver.Get<TextBox>("txtSplitPattern").Text);
			});
		}

		[Fact]
		public void UseGenericIsSetForCEAndForUpgradesOfMWDataDatabases()
		{
			FormDriver.Run(driver =>
			{
				CheckBox useGeneric = driver.Get<CheckBox>("chkUseGeneric");
				// MWData_Site turns the box on in upgrade mode and SCData_Site turns it off; with
				// CE chosen, it is on again.
				driver.Get<ComboBox>("comboBoxDatabase").Text = "MWData_Site";
				driver.Click("btnSetUseGeneric");
				Assert.True(useGeneric.Checked);

				driver.Get<ComboBox>("comboBoxDatabase").Text = "SCData_Site";
				driver.Click("btnSetUseGeneric");
				Assert.False(useGeneric.Checked);

				driver.Get<RadioButton>("radioButtonSqlCE").Checked = true;
				driver.Click("btnSetUseGeneric");
				Assert.True(useGeneric.Checked);
			});
		}

		[Fact]
		public void SmnpValueTypeListsTheMatchesOfEachTemplate()
		{
			string folder = NewFolder();
			// Each template has two SnmpMib rows; only the one with SnmpDataType 1 is to be
			// listed, which the check for 9.9 confirms.
			string template = "<TemplateDataSet xmlns=\"http://tempuri.org/TemplateDataSet.xsd\"><Template><Name>{0}</Name></Template>" +
				"<SnmpMib><SnmpDataType>1</SnmpDataType><SnmpMibOID>{1}</SnmpMibOID></SnmpMib>" +
				"<SnmpMib><SnmpDataType>2</SnmpDataType><SnmpMibOID>9.9</SnmpMibOID></SnmpMib></TemplateDataSet>";
			File.WriteAllText(Path.Combine(folder, "a.xml"), string.Format(template, "Alpha", "1.3.6.1"));
			File.WriteAllText(Path.Combine(folder, "b.xml"), string.Format(template, "Beta", "1.3.6.2"));
			FormDriver.Run(driver =>
			{
				// Only a.xml is named, yet the log must list b.xml too, so the button reads every
				// template in that folder.
				driver.Get<TextBox>("textConfig").Text = Path.Combine(folder, "a.xml");
				driver.Click("btmSmnpValueType");
				string log = driver.Get<TextBox>("txtLog").Text;
				Assert.Contains("<!-- Alpha     " + Path.Combine(folder, "a.xml") + " -->", log);
				Assert.Contains("<!-- Beta     " + Path.Combine(folder, "b.xml") + " -->", log);
				Assert.Contains("<ValueTypeOID>1.3.6.1</ValueTypeOID>", log);
				Assert.Contains("<ValueTypeOID>1.3.6.2</ValueTypeOID>", log);
				Assert.DoesNotContain("9.9", log);
			});
		}

		[Fact]
		public void LocalButtonPutsTheModesLogFileBesideTheProgram()
		{
			FormDriver.Run(driver =>
			{
				driver.Click("btnLocalLogFile");
				string folder = Path.GetDirectoryName(typeof(PackageApplication).Assembly.Location);
				Assert.Equal(Path.Combine(folder, "SQLPackage_Unassigned.log"), driver.Get<TextBox>("txtLogFile").Text);
			});
		}

		[Fact]
		public void CleanNowEmptiesTheLogAndCancelAndEscapeClose()
		{
			FormDriver.Run(driver =>
			{
				driver.Get<TextBox>("txtLog").Text = "old";
				driver.Get<TextBox>("txtLogFile").Text = "old.log";
				driver.Click("buttonCleanLog");
				Assert.Equal("", driver.Get<TextBox>("txtLog").Text);
				Assert.Equal("", driver.Get<TextBox>("txtLogFile").Text);

				driver.Click("buttonCancel");
				Assert.Equal(DialogResult.Cancel, driver.Form.DialogResult);
				Assert.False(driver.Form.Visible);
			});
			// A second run is needed because Cancel has already hidden the first dialog.
			FormDriver.Run(driver =>
			{
				// ProcessDialogKey is protected, so it is reached by reflection; true means the
				// form handled Escape itself.
				MethodInfo processDialogKey = typeof(FormSelectDatabase).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance);
				Assert.True((bool)processDialogKey.Invoke(driver.Form, new object[] { Keys.Escape }));
				Assert.False(driver.Form.Visible);
			});
		}

		[Fact]
		public void SetAllDatesGoesBackTheTypedDaysAndTakesDigitsOnly()
		{
			FormDriver.Run(driver =>
			{
				driver.Get<TabControl>("tabLog").SelectedIndex = 1;
				TextBox daysBack = driver.Get<TextBox>("txtDaysBack");
				// OnKeyPress is protected on Control, so it is called by reflection. The form's
				// handler marks non-digits as handled, which drops them from the box.
				MethodInfo onKeyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
				KeyPressEventArgs letter = new KeyPressEventArgs('x');
				KeyPressEventArgs digit = new KeyPressEventArgs('7');
				onKeyPress.Invoke(daysBack, new object[] { letter });
				onKeyPress.Invoke(daysBack, new object[] { digit });
				Assert.True(letter.Handled);
				Assert.False(digit.Handled);

				daysBack.Text = "10";
				driver.Click("btnSetAllDates");
				Assert.Equal(DateTime.Now.AddDays(-10).Date, driver.Get<DateTimePicker>("dtpWindowsEvent").Value.Date);
				Assert.Equal(DateTime.Now.AddDays(-10).Date, driver.Get<DateTimePicker>("dtpSnmpMibData").Value.Date);

				// An empty days box falls back to 400 days back.
				daysBack.Text = "";
				driver.Click("btnSetAllDates");
				Assert.Equal(DateTime.Now.AddDays(-400).Date, driver.Get<DateTimePicker>("dtpSyslogData").Value.Date);
			});
		}
	}
}
