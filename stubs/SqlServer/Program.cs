// Stand-in for SQL Server, which is not on these machines: a console server on 127.0.0.1 that
// speaks enough TDS (MS-TDS) for System.Data.SqlClient and keeps each database as an SQLite file
// in one folder. master holds sysdatabases(name); CREATE DATABASE [x] adds a file and a row;
// dbo. qualifiers are dropped and master.x reaches master's table; N'...' literals and a batch's
// leading IF OBJECT_ID('x') IS [NOT] NULL statement (no ELSE) are taken. Any other T-SQL goes to
// SQLite as it is, and what SQLite cannot run comes back as a SQL error carrying SQLite's message.
// It also answers SSRP (MS-SQLR) on UDP 127.0.0.1:1434, when that port is free, as the named
// instance STANDIN of localhost, so that localhost\STANDIN is browsed and found.
// Usage: dotnet run --project stubs/SqlServer -- PORT FOLDER   (port 0 takes a free one)
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	internal static class Program
	{
		private static void Main(string[] args)
		{
			Databases databases = new Databases(Path.GetFullPath(args.Length > 1 ? args[1] : "databases"));
			TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread(() => Browser(port)) { IsBackground = true }.Start();
			Console.WriteLine("Listening on 127.0.0.1:{0}, process {1}", port, Environment.ProcessId);
			while(true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => new Session(client, databases).Run()) { IsBackground = true }.Start();
			}
		}

		/// <summary>
		/// SSRP: CLNT_BCAST_EX (0x02) and CLNT_UCAST_EX (0x03) list the one instance, and
		/// CLNT_UCAST_INST (0x04, then its name) gives its record, in a SVR_RESP (0x05, length).
		/// </summary>
		private static void Browser(int port)
		{
			UdpClient udp;
			try
			{
				udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
			}
			catch(SocketException)
			{
				Console.WriteLine("UDP 127.0.0.1:1434 is taken: SSRP is not answered");
				return;
			}
			byte[] record = Encoding.ASCII.GetBytes(String.Format("ServerName;localhost;InstanceName;STANDIN;IsClustered;No;Version;15.0.2000.5;tcp;{0};;", port));
			byte[] reply = new byte[] { 0x05, (byte)record.Length, (byte)(record.Length >> 8) }.Concat(record).ToArray();
			while(true)
			{
				IPEndPoint client = null;
				byte[] request = udp.Receive(ref client);
				if(request.Length > 0 && (request[0] == 0x02 || request[0] == 0x03 || request[0] == 0x04
					&& Encoding.ASCII.GetString(request, 1, request.Length - 1).TrimEnd('\0').Equals("STANDIN", StringComparison.OrdinalIgnoreCase)))
					udp.Send(reply, reply.Length, client);
			}
		}
	}

	/// <summary>
	/// A T-SQL error to send back to the client.
	/// </summary>
	internal class SqlError : Exception
	{
		public readonly int Number;
		public readonly byte Class;

		public SqlError(int number, byte errorClass, string message)
			: base(message)
		{
			Number = number;
			Class = errorClass;
		}
	}

	/// <summary>
	/// The folder of databases: one SQLite file each, listed in master's sysdatabases.
	/// </summary>
	internal class Databases
	{
		private readonly string m_Folder;
		private readonly object m_Lock = new object();

		public Databases(string folder)
		{
			m_Folder = folder;
			Directory.CreateDirectory(folder);
			using(SqliteConnection master = Connect("master"))
			{
				Run(master, "CREATE TABLE IF NOT EXISTS sysdatabases (name TEXT NOT NULL PRIMARY KEY COLLATE NOCASE)", null);
				Run(master, "INSERT OR IGNORE INTO sysdatabases (name) VALUES ('master')", null);
			}
		}

		/// <summary>
		/// The name as sysdatabases holds it (names match without case), or null.
		/// </summary>
		public string Find(string name)
		{
			using(SqliteConnection master = Connect("master"))
			{
				return (string)Run(master, "SELECT name FROM sysdatabases WHERE name = @name", name);
			}
		}

		public void Create(string name)
		{
			lock(m_Lock)
			{
				if(Find(name) != null)
					throw new SqlError(1801, 16, String.Format("Database '{0}' already exists. Choose a different database name.", name));
				Connect(name).Dispose();
				using(SqliteConnection master = Connect("master"))
				{
					Run(master, "INSERT INTO sysdatabases (name) VALUES (@name)", name);
				}
			}
		}

		public SqliteConnection Open(string name)
		{
			return Connect(name);
		}

		/// <summary>
		/// Lets a batch on another database name master's tables. SQLite also finds unqualified
		/// names in an attached database, so master is attached only for a batch that names it.
		/// </summary>
		public void AttachMaster(SqliteConnection connection)
		{
			if(Run(connection, "SELECT name FROM pragma_database_list WHERE name = @name", "master") == null)
				Run(connection, "ATTACH DATABASE @name AS master", FilePath("master"));
		}

		private string FilePath(string name)
		{
			return Path.Combine(m_Folder, name + ".sqlite");
		}

		private SqliteConnection Connect(string name)
		{
			SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder
			{
				DataSource = FilePath(name),
				Pooling = false
			}.ToString());
			connection.Open();
			return connection;
		}

		private static object Run(SqliteConnection connection, string sql, string name)
		{
			using(SqliteCommand command = new SqliteCommand(sql, connection))
			{
				if(name != null)
					command.Parameters.AddWithValue("@name", name);
				return command.ExecuteScalar();
			}
		}
	}
}
