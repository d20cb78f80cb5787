/*
 * Checks two things. First, that PackageExecutor builds its connection string either from the
 * server, catalog, user and password or from integrated security. Second, on a new CE file, that
 * the SQL helpers give null for a NULL scalar and leave no rows when a transactional query list
 * fails part way.
 */
using System;
using System.IO;
using LANRITOR.DataAccess.Sql;
using Midalin.MW.Install.Business.UpgradeDatabase;
using Midalin.MW.OM.DataAccess;
using Xunit;

namespace Package.SQLPackage.Tests
{
	public class DataAccessTests
	{
		[Fact]
		public void ConnectionStringUsesIntegratedSecurityOrTheCredentials()
		{
			PackageExecutor executor = new PackageExecutor { ServerName = "host", UserName = "u", Password = "p", DatabaseName = "Db" };
			// The two calls differ in both the IntegratedSecurity flag and the argument, so this
			// pins only these two combinations, not each setting on its own.
			Assert.Equal("Data Source=host;Initial Catalog=Db;User ID=u;Password=p", executor.GetConnectionString(true));
			executor.IntegratedSecurity = true;
			Assert.Equal("Data Source=host;Integrated Security=True", executor.GetConnectionString(false));
		}

		/// <summary>
		/// On CE: a NULL scalar comes back as null, and a query list that fails part way leaves
		/// nothing behind.
		/// </summary>
		[Fact]
		public void CENullScalarIsNullAndAFailingQueryListLeavesNothing()
		{
			string sdf = Path.Combine(FormTests.NewFolder(), "rules.sdf");
			ScriptUtils.CreateDatabaseCE(sdf);
			// The SqlHelperGeneric calls below are static and name no connection; they run inside
			// this using block.
			using(new SqlOperations("Data Source=" + sdf, DatabaseType.OLEDB))
			{
				SqlHelperGeneric.ExecuteNonQuery(new ParameterizedQuery("CREATE TABLE Item (Name TEXT)"), -1);
				Assert.Null(SqlHelperGeneric.ExecuteScalar(new ParameterizedQuery("SELECT MAX(Name) FROM Item")));

				ParameterizedQueryList queryList = new ParameterizedQueryList();
				queryList.Add(new ParameterizedQuery("INSERT INTO Item VALUES ('a')"));
				queryList.Add(new ParameterizedQuery("INSERT INTO Missing VALUES ('b')"));
				Assert.Throws<SqlHelperException>(() => queryList.ExecuteInTransaction());
				// A count of 0 shows that the first INSERT was undone when the second failed on
				// the missing table; the count is compared as a long.
				Assert.Equal(0L, SqlHelperGeneric.ExecuteScalar(new ParameterizedQuery("SELECT COUNT(*) FROM Item")));
			}
		}
	}
}
