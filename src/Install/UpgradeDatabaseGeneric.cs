using System;
using System.IO;
using LANRITOR.DataAccess.Sql;
using Midalin.MW.Install.Business.SqlScript;
using Midalin.MW.Install.Business.UpgradeDatabase;

namespace Midalin.MW.OMInstall.Business.UpgradeDatabase
{
	/// <summary>
	/// Runs a config's scripts through SqlHelperGeneric, on SQL Server or SQL CE, each script in
	/// one transaction.
	/// </summary>
	public class UpgradeDatabaseGeneric
	{
		private readonly string m_DbName;
		private readonly DBProductInitial m_Product;
		private readonly string m_ConnectionString;
		private readonly DatabaseType m_DatabaseType;
		private readonly bool m_RunTwice;

		/// <summary>
		/// An empty logFile gives a log file for the product in the temp folder.
		/// </summary>
		public UpgradeDatabaseGeneric(string dbName, DBProductInitial product, string connectionString, string logFile,
			DatabaseType databaseType, bool runTwice)
		{
			m_DbName = dbName;
			m_Product = product;
			m_ConnectionString = connectionString;
			m_DatabaseType = databaseType;
			m_RunTwice = runTwice;
			LogFile = String.IsNullOrEmpty(logFile)
				? Path.Combine(Path.GetTempPath(), m_Product + "_UpgradeDatabaseGeneric.log")
				: logFile;
		}

		public string LogFile { get; private set; }

		/// <summary>
		/// useConfigFile: the run must have a config file; without it an empty configPath means
		/// that there are no scripts to run.
		/// </summary>
		public bool UpgradeOM(string configPath, bool isUpgrade, bool useConfigFile)
		{
			if(useConfigFile && String.IsNullOrEmpty(configPath))
				throw new ArgumentException("No config file given", "configPath");

			SqlScriptExecutor executor = new SqlScriptExecutor(
				new SqlScriptList(configPath, isUpgrade, m_DbName, SqlExecutionMethod.PrmQueryList_InTransaction),
				m_DbName, m_ConnectionString, m_DatabaseType);
			executor.LogFile = LogFile;
			return executor.ApplySqlScripts(m_RunTwice, m_Product + " database");
		}
	}
}

namespace Midalin.MW.SCInstall.Business.UpgradeDatabase
{
	// The form imports this namespace; nothing that it calls lives here.
}
