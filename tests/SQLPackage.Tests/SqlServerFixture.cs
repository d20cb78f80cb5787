/*
 * Starts a test server as a separate `dotnet run` process and reads its port and process id from
 * the line it prints. It then hands tests the server address, connection strings, one-shot scalar
 * queries, fresh databases and the dialog's login fields. One instance is shared through the
 * "SqlServer" collection, and `Dispose` kills both processes.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace Package.SQLPackage.Tests
{
	/// <summary>
	/// Starts the SQL Server stand-in (stubs/SqlServer) on a free port over a new folder, and
	/// stops it when the tests that need it are done.
	/// </summary>
	public class SqlServerFixture : IDisposable
	{
		private readonly Process m_Process;
		private readonly Process m_Server;

		public SqlServerFixture()
		{
			// Passes 0 and a new empty folder as the program's two arguments after `--`.
			ProcessStartInfo start = new ProcessStartInfo("dotnet",
				String.Format("run --project \"{0}\" -- 0 \"{1}\"", Path.Combine(RepositoryFolder(), "stubs", "SqlServer"), FormTests.NewFolder()));
			// Shell execution must be off, or standard output cannot be redirected.
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			// These three variables stop the build from leaving MSBuild nodes or compiler servers
			// running once the test run ends.
			start.EnvironmentVariables["MSBUILDDISABLENODEREUSE"] = "1";
			start.EnvironmentVariables["DOTNET_CLI_USE_MSBUILD_SERVER"] = "0";
			start.EnvironmentVariables["UseSharedCompilation"] = "false";
			m_Process = Process.Start(start);
			string line;
			// Blocks until the listening line appears; null means the output ended first.
			while((line = m_Process.StandardOutput.ReadLine()) != null && !line.StartsWith("Listening on 127.0.0.1:"))
			{
			}
			if(line == null)
				throw new InvalidOperationException("The SQL Server stand-in did not start");
			Match listening = Regex.Match(line, @":(\d+), process (\d+)");
			Server = "127.0.0.1," + listening.Groups[1].Value;
			// The listening process is kept apart from the `dotnet run` process so that `Dispose`
			// can kill both.
			m_Server = Process.GetProcessById(int.Parse(listening.Groups[2].Value));
		}

		public string Server { get; private set; }

		public string ConnectionString(string database)
		{
			// Pooling is off, so each `Scalar` call closes its physical connection when disposed.
			return String.Format("Data Source={0};Initial Catalog={1};User ID=sa;Password=sa;Pooling=false", Server, database);
		}

		public object Scalar(string database, string sql)
		{
			using(SqlConnection connection = new SqlConnection(ConnectionString(database)))
			using(SqlCommand command = new SqlCommand(sql, connection))
			{
				connection.Open();
				// Returns the first column of the first row; statements with no result set give
				// null.
				return command.ExecuteScalar();
			}
		}

		/// <summary>
		/// A new database holding a table Item (Name).
		/// </summary>
		public string NewDatabase(string prefix)
		{
			// Eight hex characters from a new GUID keep names unique across tests.
			string name = prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
			Scalar("master", "CREATE DATABASE [" + name + "]");
			Scalar(name, "CREATE TABLE Item (Name TEXT)");
			return name;
		}

		/// <summary>
		/// Fills in the dialog's server and SQL Server authentication.
		/// </summary>
		internal void LogIn(FormDriver driver)
		{
			driver.Get<ComboBox>("comboBoxServer").Text = Server;
			driver.Get<RadioButton>("radioButtonSQLServerAuthentication").Checked = true;
			driver.Get<TextBox>("textBoxUserName").Text = "sa";
			driver.Get<TextBox>("textBoxPassword").Text = "sa";
		}

		public void Dispose()
		{
			// Kills the listening process first, then `dotnet run`; an already exited process
			// throws `InvalidOperationException`, which is ignored.
			foreach(Process process in new[] { m_Server, m_Process })
			{
				try
				{
					process.Kill();
				}
				catch(InvalidOperationException)
				{
				}
			}
		}

		private static string RepositoryFolder([CallerFilePath] string path = "")
		{
			// `CallerFilePath` fills in this source file's path at compile time, and two levels up
			// from tests/SQLPackage.Tests is the repository folder.
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", ".."));
		}
	}

	/// <summary>
	/// Test classes marked `[Collection("SqlServer")]` share one fixture, so the server starts once
	/// for all of them.
	/// </summary>
	[CollectionDefinition("SqlServer")]
	public class SqlServerCollection : ICollectionFixture<SqlServerFixture>
	{
	}
}
