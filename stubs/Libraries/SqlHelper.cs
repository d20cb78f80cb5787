// Stand-in for Microsoft's Data Access Application Block (Microsoft.ApplicationBlocks.Data), which
// no package registry serves: the SqlHelper members this program calls, over SqlClient.
using System;
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.ApplicationBlocks.Data
{
	public sealed class SqlHelper
	{
		private SqlHelper()
		{
		}

		public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			return Run(connectionString, commandType, commandText, commandParameters, command => command.ExecuteNonQuery());
		}

		public static int ExecuteNonQuery(SqlTransaction transaction, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			// SqlHelper throws ArgumentException when the transaction has no connection; this stub
			// does not check for that.
			return Run(transaction.Connection, transaction, commandType, commandText, commandParameters, command => command.ExecuteNonQuery());
		}

		public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			return Run(connectionString, commandType, commandText, commandParameters, command => command.ExecuteScalar());
		}

		public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			return Run(connectionString, commandType, commandText, commandParameters, command =>
			{
				DataSet dataSet = new DataSet();
				new SqlDataAdapter(command).Fill(dataSet);
				return dataSet;
			});
		}

		private static T Run<T>(string connectionString, CommandType commandType, string commandText, SqlParameter[] commandParameters, Func<SqlCommand, T> execute)
		{
			using(SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				return Run(connection, null, commandType, commandText, commandParameters, execute);
			}
		}

		// The parameters are detached afterwards, so that they can be used again.
		private static T Run<T>(SqlConnection connection, SqlTransaction transaction, CommandType commandType, string commandText, SqlParameter[] commandParameters, Func<SqlCommand, T> execute)
		{
			using(SqlCommand command = new SqlCommand(commandText, connection, transaction))
			{
				command.CommandType = commandType;
				// SqlHelper turns a null Value of an input parameter into DBNull.Value; this stub
				// adds the parameters unchanged.
				if(commandParameters != null)
					command.Parameters.AddRange(commandParameters);
				try
				{
					return execute(command);
				}
				finally
				{
					command.Parameters.Clear();
				}
			}
		}
	}
}
