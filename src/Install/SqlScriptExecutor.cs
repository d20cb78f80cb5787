using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using LANRITOR.DataAccess.Sql;
using Midalin.MW.Install.Business.UpgradeDatabase;
using Midalin.MW.OM.DataAccess;

namespace Midalin.MW.Install.Business.SqlScript
{
	/// <summary>
	/// Runs the scripts of a SqlScriptList on one database by the list's method and writes what
	/// it did into its log file.
	/// </summary>
	public class SqlScriptExecutor
	{
		private readonly SqlScriptList m_ScriptList;
		private readonly string m_DatabaseName;
		private readonly string m_ConnectionString;
		private readonly DatabaseType m_DatabaseType;

		public SqlScriptExecutor(SqlScriptList scriptList, string databaseName, string connectionString)
			: this(scriptList, databaseName, connectionString, DatabaseType.SQL)
		{
		}

		/// <summary>
		/// The scripts run on databaseName, also when the connection string names none (as when
		/// the database has just been made). A CE connection string names its file already.
		/// </summary>
		internal SqlScriptExecutor(SqlScriptList scriptList, string databaseName, string connectionString, DatabaseType databaseType)
		{
			m_ScriptList = scriptList;
			m_DatabaseName = databaseName;
			m_ConnectionString = connectionString;
			if(databaseType == DatabaseType.SQL)
				m_ConnectionString = new SqlConnectionStringBuilder(connectionString) { InitialCatalog = databaseName }.ConnectionString;
			m_DatabaseType = databaseType;
			LogFile = Path.Combine(Path.GetTempPath(), "SqlScriptExecutor.log");
		}

		public string LogFile { get; set; }

		/// <summary>
		/// Runs the scripts in order, each twice when eachScriptTwice, and stops at the first
		/// error. Only scripts of type sql run; others are logged as skipped. The log file is
		/// written anew, with the title, if any, under its first line. True when no script failed.
		/// </summary>
		public bool ApplySqlScripts(bool eachScriptTwice, string title)
		{
			using(StreamWriter log = new StreamWriter(LogFile, false))
			using(SqlOperations oper = new SqlOperations(m_ConnectionString, m_DatabaseType))
			{
				log.WriteLine("{0} of database {1} by {2}, {3}",
					m_ScriptList.IsUpgrade ? "UPGRADE" : "INSTALL", m_DatabaseName, m_ScriptList.Method, DateTime.Now);
				if(!String.IsNullOrEmpty(title))
					log.WriteLine(title);
				try
				{
					foreach(SqlScriptList.Script script in m_ScriptList.ReadScripts())
					{
						for(int run = 1; run <= (eachScriptTwice ? 2 : 1); run++)
						{
							log.WriteLine("=== {0}{1}", run == 1 ? "" : "Second run: ", script.Path);
							if(!String.Equals(script.Type, "sql", StringComparison.OrdinalIgnoreCase))
							{
								log.WriteLine("skipped: type {0}", script.Type);
								break;
							}
							Execute(oper, File.ReadAllText(script.Path));
							log.WriteLine("OK");
						}
					}
				}
				catch(Exception ex)
				{
					log.WriteLine("ERROR: {0}", ex.Message);
					return false;
				}
			}
			return true;
		}

		private void Execute(SqlOperations oper, string script)
		{
			if(m_ScriptList.Method == SqlExecutionMethod.SMO)
			{
				using(SqlConnection connection = new SqlConnection(m_ConnectionString))
				{
					ScriptUtils.SMOExecuteScript(connection, script);
				}
				return;
			}

			bool inTransaction = m_ScriptList.Method == SqlExecutionMethod.PrmQueryList_InTransaction;
			ParameterizedQueryList queryList = new ParameterizedQueryList();
			foreach(string batch in oper.SplitTextSql(script, ConfigurationManager.AppSettings["GoRegEx"]))
			{
				if(batch.Trim().Length == 0)
					continue;
				if(inTransaction)
					queryList.Add(new ParameterizedQuery(batch));
				else
					SqlHelperGeneric.ExecuteNonQuery(new ParameterizedQuery(batch), -1);
			}
			if(inTransaction)
				queryList.ExecuteInTransaction();
		}
	}
}
