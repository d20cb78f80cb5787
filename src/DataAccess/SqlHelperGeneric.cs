using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using Microsoft.ApplicationBlocks.Data;

namespace LANRITOR.DataAccess.Sql
{
	/// <summary>
	/// OLEDB is a SQL Server CE database.
	/// </summary>
	public enum DatabaseType
	{
		SQL,
		OLEDB
	}

	public class SqlHelperException : Exception
	{
		public SqlHelperException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Runs queries on the database that the last SqlOperations named: SQL Server through
	/// SqlHelper, SQL CE through SqlServerCe. A database error comes out as SqlHelperException.
	/// </summary>
	public static class SqlHelperGeneric
	{
		internal static string s_ConnectionString;
		internal static DatabaseType s_DatabaseType;

		public static DataSet ExecuteDataSet(ParameterizedQuery query)
		{
			return Execute(
				() => SqlHelper.ExecuteDataset(s_ConnectionString, CommandType.Text, query.Sql, query.Parameters),
				connection =>
				{
					DataSet dataSet = new DataSet();
					new SqlCeDataAdapter(CreateCommand(query, connection, null)).Fill(dataSet);
					return dataSet;
				});
		}

		/// <summary>
		/// A NULL value comes back as null.
		/// </summary>
		public static object ExecuteScalar(ParameterizedQuery query)
		{
			object result = Execute(
				() => SqlHelper.ExecuteScalar(s_ConnectionString, CommandType.Text, query.Sql, query.Parameters),
				connection => CreateCommand(query, connection, null).ExecuteScalar());
			return result == DBNull.Value ? null : result;
		}

		/// <summary>
		/// timeout: -1 keeps the default command timeout, the only one that SqlHelper offers.
		/// </summary>
		public static int ExecuteNonQuery(ParameterizedQuery query, int timeout)
		{
			return Execute(
				() => SqlHelper.ExecuteNonQuery(s_ConnectionString, CommandType.Text, query.Sql, query.Parameters),
				connection => CreateCommand(query, connection, null).ExecuteNonQuery());
		}

		/// <summary>
		/// All the queries run in one transaction: all or nothing.
		/// </summary>
		internal static void ExecuteInTransaction(IEnumerable<ParameterizedQuery> queries)
		{
			Execute(
				() =>
				{
					using(SqlConnection connection = new SqlConnection(s_ConnectionString))
					{
						connection.Open();
						using(SqlTransaction transaction = connection.BeginTransaction())
						{
							foreach(ParameterizedQuery query in queries)
								SqlHelper.ExecuteNonQuery(transaction, CommandType.Text, query.Sql, query.Parameters);
							transaction.Commit();
						}
					}
					return 0;
				},
				connection =>
				{
					using(SqlCeTransaction transaction = connection.BeginTransaction())
					{
						foreach(ParameterizedQuery query in queries)
							CreateCommand(query, connection, transaction).ExecuteNonQuery();
						transaction.Commit();
					}
					return 0;
				});
		}

		private static T Execute<T>(Func<T> onSql, Func<SqlCeConnection, T> onCE)
		{
			try
			{
				if(s_DatabaseType == DatabaseType.SQL)
					return onSql();

				using(SqlCeConnection connection = new SqlCeConnection(s_ConnectionString))
				{
					connection.Open();
					return onCE(connection);
				}
			}
			catch(SqlException ex)
			{
				throw new SqlHelperException(ex.Message, ex);
			}
			catch(SqlCeException ex)
			{
				throw new SqlHelperException(ex.Message, ex);
			}
		}

		private static SqlCeCommand CreateCommand(ParameterizedQuery query, SqlCeConnection connection, SqlCeTransaction transaction)
		{
			SqlCeCommand command = new SqlCeCommand(query.Sql, connection, transaction);
			foreach(SqlParameter parameter in query.Parameters)
				command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value);
			return command;
		}
	}
}
