// Stand-in for SQL Server Management Objects (SMO), whose package needs Windows' native SNI and
// so cannot connect under Mono: the members this program calls. A script's batches, split on GO
// lines, run on the given SqlConnection.
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Common
{
	public class ServerConnection
	{
		private readonly SqlConnection m_Connection;

		public ServerConnection(SqlConnection sqlConnection)
		{
			m_Connection = sqlConnection;
		}

		public int ExecuteNonQuery(string sqlCommand)
		{
			if(m_Connection.State == ConnectionState.Closed)
				m_Connection.Open();

			int count = 0;
			foreach(string batch in Regex.Split(sqlCommand, @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
			{
				if(batch.Trim().Length == 0)
					continue;
				using(SqlCommand command = new SqlCommand(batch, m_Connection))
				{
					count += command.ExecuteNonQuery();
				}
			}
			return count;
		}
	}
}

namespace Microsoft.SqlServer.Management.Smo
{
	public class Server
	{
		public Server(ServerConnection serverConnection)
		{
			ConnectionContext = serverConnection;
		}

		public ServerConnection ConnectionContext { get; private set; }
	}
}
