/*
 * Pairs SQL text with its SqlParameters, and collects such queries in the order they are added so
 * that SqlHelperGeneric can run them together.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace LANRITOR.DataAccess.Sql
{
	public class ParameterizedQuery
	{
		public ParameterizedQuery(string sql, params SqlParameter[] parameters)
		{
			Sql = sql;
			// A call with only the SQL text gets an empty array here, not null.
			Parameters = parameters;
		}

		internal string Sql { get; private set; }
		internal SqlParameter[] Parameters { get; private set; }
	}

	public class ParameterizedQueryList
	{
		private readonly List<ParameterizedQuery> m_Queries = new List<ParameterizedQuery>();

		public void Add(ParameterizedQuery query)
		{
			m_Queries.Add(query);
		}

		/// <summary>
		/// Runs the queries in order in one transaction on SqlHelperGeneric's database.
		/// </summary>
		public void ExecuteInTransaction()
		{
			SqlHelperGeneric.ExecuteInTransaction(m_Queries);
		}
	}
}
