// Stand-in for SQL Server Compact (System.Data.SqlServerCe), a Windows-only native engine: the
// members this program calls, over Mono's Mono.Data.Sqlite. The .sdf file is an SQLite file.
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeException : Exception
	{
		internal SqlCeException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		internal static T Wrap<T>(Func<T> action)
		{
			try
			{
				return action();
			}
			catch(SqliteException ex)
			{
				throw new SqlCeException(ex.Message, ex);
			}
		}
	}

	public sealed class SqlCeEngine : IDisposable
	{
		private readonly string m_DataSource;

		public SqlCeEngine(string connectionString)
		{
			m_DataSource = new SqliteConnectionStringBuilder(connectionString).DataSource;
		}

		public void CreateDatabase()
		{
			if(File.Exists(m_DataSource))
				throw new SqlCeException("The database file already exists: " + m_DataSource, null);
			SqliteConnection.CreateFile(m_DataSource);
		}

		/// <summary>
		/// Empty, since this stub holds nothing open, whereas SqlCeEngine's Dispose releases its
		/// own resources.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public sealed class SqlCeConnection : IDisposable
	{
		internal readonly SqliteConnection Connection;

		// A missing database file is an error, as in SQL CE, rather than a new file.
		public SqlCeConnection(string connectionString)
		{
			SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder(connectionString);
			builder.FailIfMissing = true;
			Connection = new SqliteConnection(builder.ConnectionString);
		}

		public void Open()
		{
			SqlCeException.Wrap(() => { Connection.Open(); return 0; });
		}

		public SqlCeTransaction BeginTransaction()
		{
			return new SqlCeTransaction(SqlCeException.Wrap(() => Connection.BeginTransaction()));
		}

		public void Dispose()
		{
			Connection.Dispose();
		}
	}

	public sealed class SqlCeTransaction : IDisposable
	{
		internal readonly SqliteTransaction Transaction;

		internal SqlCeTransaction(SqliteTransaction transaction)
		{
			Transaction = transaction;
		}

		public void Commit()
		{
			SqlCeException.Wrap(() => { Transaction.Commit(); return 0; });
		}

		// Rolls back when not committed.
		public void Dispose()
		{
			Transaction.Dispose();
		}
	}

	public sealed class SqlCeParameterCollection
	{
		private readonly SqliteParameterCollection m_Parameters;

		internal SqlCeParameterCollection(SqliteParameterCollection parameters)
		{
			m_Parameters = parameters;
		}

		/// <summary>
		/// Returns nothing, unlike SqlCeParameterCollection.AddWithValue, which returns the
		/// SqlCeParameter it added.
		/// </summary>
		public void AddWithValue(string parameterName, object value)
		{
			m_Parameters.AddWithValue(parameterName, value);
		}
	}

	public sealed class SqlCeCommand : IDisposable
	{
		internal readonly SqliteCommand Command;

		public SqlCeCommand(string commandText, SqlCeConnection connection, SqlCeTransaction transaction)
		{
			Command = new SqliteCommand(commandText, connection.Connection, transaction == null ? null : transaction.Transaction);
			Parameters = new SqlCeParameterCollection(Command.Parameters);
		}

		public SqlCeParameterCollection Parameters { get; private set; }

		public int ExecuteNonQuery()
		{
			return SqlCeException.Wrap(() => Command.ExecuteNonQuery());
		}

		public object ExecuteScalar()
		{
			return SqlCeException.Wrap(() => Command.ExecuteScalar());
		}

		public void Dispose()
		{
			Command.Dispose();
		}
	}

	public sealed class SqlCeDataAdapter
	{
		private readonly SqlCeCommand m_SelectCommand;

		public SqlCeDataAdapter(SqlCeCommand selectCommand)
		{
			m_SelectCommand = selectCommand;
		}

		public int Fill(DataSet dataSet)
		{
			return SqlCeException.Wrap(() => new SqliteDataAdapter(m_SelectCommand.Command).Fill(dataSet));
		}
	}
}
