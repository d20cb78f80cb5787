using System;
using System.Text.RegularExpressions;
using LANRITOR.DataAccess.Sql;

namespace Midalin.MW.OM.DataAccess
{
	/// <summary>
	/// Makes its database the one that SqlHelperGeneric works on, until it is disposed.
	/// </summary>
	public class SqlOperations : IDisposable
	{
		private readonly string m_ConnectionString;

		public SqlOperations(string connectionString, DatabaseType databaseType)
		{
			m_ConnectionString = connectionString;
			SqlHelperGeneric.s_ConnectionString = connectionString;
			SqlHelperGeneric.s_DatabaseType = databaseType;
		}

		/// <summary>
		/// Splits a script into batches on the pattern: a regular expression matched per line,
		/// case-insensitive.
		/// </summary>
		public string[] SplitTextSql(string sql, string pattern)
		{
			return Regex.Split(sql, pattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
		}

		public void Dispose()
		{
			if(SqlHelperGeneric.s_ConnectionString == m_ConnectionString)
				SqlHelperGeneric.s_ConnectionString = null;
		}
	}
}
