using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.IO;
using System.Xml;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace Midalin.MW.Install.Business.UpgradeDatabase
{
	public enum DBProductInitial
	{
		OM
	}

	public static class ScriptUtils
	{
		/// <summary>
		/// The connection must not name the new database.
		/// </summary>
		public static void CreateDatabaseSQL(SqlConnection connection, string dbName)
		{
			SMOExecuteScript(connection, "CREATE DATABASE [" + dbName.Replace("]", "]]") + "]");
		}

		public static void CreateDatabaseCE(string sdfPath)
		{
			using(SqlCeEngine engine = new SqlCeEngine("Data Source=" + sdfPath))
			{
				engine.CreateDatabase();
			}
		}

		/// <summary>
		/// Runs the script's batches, split on GO lines, on the connection.
		/// </summary>
		public static void SMOExecuteScript(SqlConnection connection, string script)
		{
			new Server(new ServerConnection(connection)).ConnectionContext.ExecuteNonQuery(script);
		}

		/// <summary>
		/// Looks the connection string's database up in master's sysdatabases.
		/// </summary>
		public static bool DoesDbExist(string connectionString, out string dbName)
		{
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
			dbName = builder.InitialCatalog;
			builder.InitialCatalog = "master";
			using(SqlConnection connection = new SqlConnection(builder.ConnectionString))
			using(SqlCommand command = new SqlCommand("SELECT COUNT(*) FROM dbo.sysdatabases WHERE name = @name", connection))
			{
				command.Parameters.AddWithValue("@name", dbName);
				connection.Open();
				return Convert.ToInt32(command.ExecuteScalar()) > 0;
			}
		}

		/// <summary>
		/// An xml script file: in each //script node the SQL is the last child's text; a first child
		/// named condition is a scalar query, and the script runs only when it is true. The
		/// connection is switched to dbName when it is on another database.
		/// </summary>
		public static void ExecuteScriptFromXML(SqlConnection connection, string dbName, string path)
		{
			UseDatabase(connection, dbName);
			XmlDocument document = new XmlDocument();
			document.Load(path);
			foreach(XmlNode node in document.SelectNodes("//script"))
			{
				if(node.FirstChild.Name == "condition")
				{
					using(SqlCommand command = new SqlCommand(node.FirstChild.InnerText, connection))
					{
						if(!Convert.ToBoolean(command.ExecuteScalar()))
							continue;
					}
				}
				SMOExecuteScript(connection, node.LastChild.InnerText);
			}
		}

		/// <summary>
		/// Runs a .sql file on dbName, split on GO lines when splitOnGo, else as one batch.
		/// </summary>
		public static void ExecuteScriptFromSQL(SqlConnection connection, string dbName, string path, bool splitOnGo)
		{
			UseDatabase(connection, dbName);
			string script = File.ReadAllText(path);
			if(splitOnGo)
			{
				SMOExecuteScript(connection, script);
				return;
			}
			using(SqlCommand command = new SqlCommand(script, connection))
			{
				command.ExecuteNonQuery();
			}
		}

		private static void UseDatabase(SqlConnection connection, string dbName)
		{
			if(!String.IsNullOrEmpty(dbName) && !String.Equals(connection.Database, dbName, StringComparison.OrdinalIgnoreCase))
				connection.ChangeDatabase(dbName);
		}
	}
}
