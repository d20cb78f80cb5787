using System;
using System.Data.SqlClient;

namespace Package.SQLPackage
{
	internal enum ExecutionMode
	{
		Unassigned,
		RemovePartitioning
	}

	/// <summary>
	/// Holds the server, credentials and database that the dialog works on.
	/// </summary>
	internal class PackageExecutor
	{
		public string ServerName { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public bool IntegratedSecurity { get; set; }
		public bool Quiet { get; set; }
		public string DatabaseName { get; set; }

		/// <summary>
		/// A SQL Server connection string: user id and password, or integrated security. The
		/// database is named only when withDatabaseName is true.
		/// </summary>
		public string GetConnectionString(bool withDatabaseName)
		{
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
			builder.DataSource = ServerName ?? String.Empty;
			if(withDatabaseName)
				builder.InitialCatalog = DatabaseName ?? String.Empty;
			if(IntegratedSecurity)
			{
				builder.IntegratedSecurity = true;
			}
			else
			{
				builder.UserID = UserName ?? String.Empty;
				builder.Password = Password ?? String.Empty;
			}
			return builder.ConnectionString;
		}
	}
}
