/*
 * Integration tests of LibX MySqlQuery and MySqlDatabase, and of SqlQuery.Connecting, against a
 * local MariaDB. The constructor drops and recreates the people table so each test starts empty.
 * Query builds and initializes a fresh query object per call. ExecQuery answers a bool for
 * statements and failures and a list of object arrays for selects, which Rows unwraps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LibX.MySql;
using LibX.Security;
using MySqlConnector;
using Uni_Launcher_Server_SQL;
using Xunit;

// Needs the MariaDB of .ci/run, with common_apps.sql and tests/setup.sql loaded.
public class MySqlTests
{
    static MySqlQuery Query(string password = "libxTest", bool autoConnect = false)
    {
        var query = new MySqlQuery { Server = "127.0.0.1", Database = "libx_test", Username = "libxTest", Password = password, ExtraArgs = "SslMode=none;", AutoConnect = autoConnect };
        query.Init();
        return query;
    }

    /// <summary>
    /// IsType fails the test when a bool comes back instead of rows.
    /// </summary>
    static List<object[]> Rows(string sql, bool putSchemaInfo = false) => Assert.IsType<List<object[]>>(Query().ExecQuery(sql, putSchemaInfo));

    public MySqlTests()
    {
        Assert.Equal(true, Query().ExecQuery("DROP TABLE IF EXISTS people"));
        Assert.Equal(true, Query().ExecQuery("CREATE TABLE people (id INT PRIMARY KEY, name VARCHAR(20) NULL)"));
    }

    [Fact]
    public void ExecQueryRunsSelectsAndNonQueries()
    {
        Assert.Equal(true, Query().ExecQuery("INSERT INTO people VALUES (1, 'ann'), (2, NULL)"));
        Assert.Equal(true, Query().ExecQuery("UPDATE people SET name = 'bob' WHERE id = 1"));

        List<object[]> rows = Rows("SELECT id, name FROM people ORDER BY id");
        Assert.Equal(new object[] { 1, "bob" }, rows[0]);
        // With putSchemaInfo, each cell becomes "column : value", and SQL NULL shows as "null".
        Assert.Equal(new[] { "id : 2", "name : null" }, Rows("SELECT id, name FROM people WHERE id = 2", true)[0]);

        // Bad SQL, a missing table or a wrong password all give false rather than an exception.
        Assert.Equal(false, Query().ExecQuery("SELECT nothing FROM missing"));
        Assert.Equal(false, Query().ExecQuery("INSERT INTO missing VALUES (1)"));
        Assert.False(Query("wrong").OpenConnection());
        Assert.Equal(false, Query("wrong").ExecQuery("SELECT 1"));
    }

    [Fact]
    public void ExecQueryUsesAnOpenConnection()
    {
        MySqlQuery query = Query();
        Assert.True(query.OpenConnection());
        // The third argument runs on the connection opened just before instead of a new one.
        Assert.Equal(true, query.ExecQuery("INSERT INTO people VALUES (3, 'cy')", false, true));
        Assert.Equal("cy", ((List<object[]>)query.ExecQuery("SELECT name FROM people", false, true))[0][0]);
        Assert.True(query.CloseConnection());

        MySqlQuery auto = Query(autoConnect: true);
        Assert.Single((List<object[]>)auto.ExecQuery("SELECT id FROM people", false, true));
        Assert.Equal(true, auto.ExecQuery("UPDATE people SET name = 'di'"));
        Assert.Equal("di", ((List<object[]>)auto.ExecQuery("SELECT name FROM people"))[0][0]);
        auto.AutoConnect = false;
        auto.CloseConnection();
    }

    [Fact]
    public void DatabaseExportsAndImportsByFileAndString()
    {
        Query().ExecQuery("INSERT INTO people VALUES (1, 'ann')");
        var database = new LibX.MySql.MySqlDatabase { Server = "127.0.0.1", Database = "libx_test", Username = "libxTest", Password = "libxTest", ExtraArgs = "SslMode=none;" };
        database.Init();
        string file = Path.GetTempFileName();

        // Export, drop, import must restore the row, once through a file and once through a string
        // dump.
        Assert.True(database.ExportToFile(file));
        Query().ExecQuery("DROP TABLE people");
        Assert.True(database.ImportFromFile(file));
        Assert.Equal("ann", Rows("SELECT name FROM people")[0][0]);

        string dump = database.ExportToString();
        Query().ExecQuery("DROP TABLE people");
        Assert.True(database.ImportFromString(dump));
        Assert.Equal("ann", Rows("SELECT name FROM people")[0][0]);
    }

    [Fact]
    public void ConnectingRefusesUnknownAndUnentitledAccounts()
    {
        Environment.SetEnvironmentVariable("COMMON_APPS_DB_SERVER", "127.0.0.1");
        var aes = new AesCrypto(Encoding.UTF8.GetBytes("YOUR_32_CHARACTER_AES_KEY_HERE!!"), Encoding.UTF8.GetBytes("YOUR_16_CHAR_IV!"), CipherMode.CBC);
        using (var connection = new MySqlConnection("Server=127.0.0.1; Database=common_apps; Uid=libxTest; Password=libxTest; SslMode=none;"))
        {
            connection.Open();
            // Deleting first keeps the insert repeatable across runs. The password is stored
            // AES-encrypted and Base64-encoded, with haveUniLauncher set to 0.
            var insert = new MySqlCommand("DELETE FROM serversWhitelist WHERE email = @email; INSERT INTO serversWhitelist (email, password, haveUniLauncher) VALUES (@email, @password, 0)", connection);
            insert.Parameters.AddWithValue("@email", "user@example.org");
            insert.Parameters.AddWithValue("@password", Convert.ToBase64String(aes.AesCrypt(Encoding.UTF8.GetBytes("secret"))));
            insert.ExecuteNonQuery();
        }

        // The account exists with the right password but haveUniLauncher is 0, so the connection
        // is refused.
        Assert.False(SqlQuery.Connecting("user@example.org", "secret"));
        // Through the console, an unknown account prints False right after the last printed road.
        Assert.EndsWith("saveProfile) marked;" + Environment.NewLine + "False" + Environment.NewLine, ProgramTests.Run("connectToUniLauncher someone@example.org secret true"));
    }
}
