/*
 * Runs SQL text against a MySQL server through one MySqlConnection that Init builds from the five
 * string properties, so Init must run before any other call. ExecQuery chooses between a non-query
 * and a data reader by the first INSERT, SELECT or UPDATE word in the text. It returns either a
 * bool or a list of row arrays, and refills the shared column-name list on each SELECT. It either
 * reuses an already open connection, when the caller says so or AutoConnect is on, or opens and
 * closes its own for each call. With AutoConnect set before Init, AutoOpenConnection keeps
 * reopening a closed connection in the background.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace LibX.MySql
{
    /// <summary>
    /// Ejecuta querys en servidores MySql.
    /// </summary>
    public class MySqlQuery
    {
        /// <summary>
        /// Read only by Init when it builds the connection string, so changes made after Init have
        /// no effect until Init runs again.
        /// </summary>
        public string Server { get; set; }
        public string Database { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string ExtraArgs { get; set; }

        /// <summary>
        /// Null until Init runs; every method that opens, closes or queries dereferences it.
        /// </summary>
        private MySqlConnection connection;
        private string _connectionString;

        /// <summary>
        /// ConnectionString de la instancia de MySqlQuery
        /// </summary>
        public string ConnectionString => _connectionString;

        /// <summary>
        /// Esquema de la database si se ha ejecutado una query de selección con ExecQuery.
        /// </summary>
        public List<string> DatabaseSchema => _schema;

        /// <summary>
        /// Indica si el query debe reconectarse automáticamente en caso de detectar un timeout o perdida de conexión.
        /// </summary>
        public bool AutoConnect { get; set; }

        /// <summary>
        /// Replaced by a new list at the start of each SELECT, so DatabaseSchema shows the columns
        /// of the latest SELECT, possibly partial if that SELECT failed while reading the schema.
        /// </summary>
        private List<string> _schema = new List<string>();

        /// <summary>
        /// Inicializa la instancia de MySqlQuery.
        /// </summary>
        public void Init()
        {
            // The values are joined as they are; ExtraArgs goes last, after "; ", so it holds any
            // further key=value pairs. For example, Server "db" and Database "app" give a string
            // starting "Server=db; Database=app; Uid=".
            _connectionString = "Server=" + this.Server + "; Database=" + this.Database + "; Uid=" + this.Username + "; Password=" + this.Password + "; " + this.ExtraArgs;
            connection = new MySqlConnection(_connectionString);
            if (AutoConnect)
            {
                // The task is not awaited. Init returns at the loop's first Task.Delay, after one
                // open attempt, and the loop keeps running in the background.
                AutoOpenConnection();
            }
        }

        /// <summary>
        /// Establece la conexion con el servidor MySql.
        /// </summary>
        /// <returns>Resultado de la conexion.</returns>
        public bool OpenConnection()
        {
            try
            {
                connection.Open();
                return true;
            }
            catch (MySqlException ex)
            {
                // Only error numbers 0 and 1045 print a message, but every MySqlException yields
                // false. Exceptions of other types propagate to the caller.
                switch (ex.Number)
                {
                    case 0:
                        Console.WriteLine("Cannot connect to server.  Contact administrator");
                        break;
                    case 1045:
                        Console.WriteLine("Invalid username/password, please try again");
                        break;
                }
                return false;
            }
        }

        /// <summary>
        /// Cierra la conexion con el servidor MySql.
        /// </summary>
        /// <returns>Resultado de la operacion.</returns>
        public bool CloseConnection()
        {
            try
            {
                connection.Close();
                return true;
            }
            catch (MySqlException ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Ejecuta un query.
        /// </summary>
        /// <param name="query">Contenido del query.</param>
        /// <returns>Resultado de la operacion.</returns>
        public object ExecQuery(string query, bool putSchemaInfo = false, bool connectionExists = false)
        {
            // With connectionExists true, or with AutoConnect (whose loop keeps the connection
            // open), the open connection is used and never closed here; otherwise each call opens
            // and closes its own.
            if (connectionExists == true || AutoConnect)
            {
                // Match finds the first of the three words anywhere in the text, ignoring case.
                // "select * from t" gives "select", which upper-cases to SELECT and reads rows.
                // "DELETE FROM t" matches nothing, so the empty string sends it down the non-query
                // path. "INSERT INTO t SELECT ..." matches INSERT first and also runs as a
                // non-query.
                Regex queryRegEx = new Regex(@"INSERT|SELECT|UPDATE", RegexOptions.IgnoreCase);
                string queryType = queryRegEx.Match(query).Value;

                if (queryType.ToUpperInvariant() != "SELECT")
                {
                    try
                    {
                        MySqlCommand command = new MySqlCommand(query, connection);
                        command.ExecuteNonQuery();
                        // The result is a boxed bool here, while the SELECT branch returns a
                        // List<object[]>, so callers must check the runtime type.
                        return true;
                    }
                    catch(Exception)
                    {
                        // Any exception, not only a MySqlException, becomes false, and the
                        // connection is left open.
                        return false;
                    }
                }
                else
                {
                    MySqlDataReader dataReader = null;
                    try
                    {
                        _schema = new List<string>();
                        MySqlCommand command = new MySqlCommand(query, connection);
                        dataReader = command.ExecuteReader();
                        List<object[]> Rows = new List<object[]>();

                        // Se rellena el schema de la consulta obteniendo los datos de la columnas de la extraccion.
                        foreach (System.Data.DataRow row in dataReader.GetSchemaTable().Rows)
                        {
                            _schema.Add(row.ItemArray[0].ToString());
                        }

                        // numCols is the last column index, so each row array has exactly
                        // _schema.Count slots; with no columns it is -1 and each row is empty.
                        int numCols = _schema.Count - 1;
                        while (dataReader.Read())
                        {
                            object[] row = new object[numCols + 1];
                            for (int x = 0; x <= numCols; x++)
                            {
                                // Without putSchemaInfo the raw value is stored. With it, each
                                // cell becomes a string such as "id : 5" for column id holding 5,
                                // and any value whose text is empty, DBNull included, gives "id :
                                // null".
                                if (!putSchemaInfo)
                                {
                                    row[x] = dataReader[x];
                                }
                                else if(dataReader[x].ToString() == "")
                                {
                                    row[x] = $"{_schema[x]} : null";
                                }
                                else
                                {
                                    row[x] = $"{_schema[x]} : {dataReader[x]}";

                                }
                            }
                            Rows.Add(row);
                        }
                        dataReader.Close();
                        
                        return Rows;
                    }
                    catch(Exception)
                    {
                        // Closing the reader frees the connection for the caller's later commands.
                        dataReader?.Close();
                        return false;
                    }
                }
            }

            // Reached only when connectionExists and AutoConnect are false; if opening fails it returns
            // false with no query run.
            if (OpenConnection() == true)
            {
                Regex queryRegEx = new Regex(@"INSERT|SELECT|UPDATE", RegexOptions.IgnoreCase);
                string queryType = queryRegEx.Match(query).Value;

                if (queryType.ToUpperInvariant() != "SELECT")
                {
                    try
                    {
                        MySqlCommand command = new MySqlCommand(query, connection);
                        command.ExecuteNonQuery();
                        // On this path the method owns the connection and closes it before
                        // returning, on success and on failure alike.
                        CloseConnection();
                        return true;
                    }
                    catch(Exception)
                    {
                        CloseConnection();
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        _schema = new List<string>();
                        MySqlCommand command = new MySqlCommand(query, connection);
                        MySqlDataReader dataReader = command.ExecuteReader();
                        List<object[]> Rows = new List<object[]>();

                        foreach (System.Data.DataRow row in dataReader.GetSchemaTable().Rows)
                        {
                            _schema.Add(row.ItemArray[0].ToString());
                        }

                        int numCols = _schema.Count - 1;
                        while (dataReader.Read())
                        {
                            object[] row = new object[numCols + 1];
                            for (int x = 0; x <= numCols; x++)
                            {

                                if (!putSchemaInfo)
                                {
                                    row[x] = dataReader[x];
                                }
                                else if (dataReader[x].ToString() == "")
                                {
                                    row[x] = $"{_schema[x]} : null";
                                }
                                else
                                {
                                    row[x] = $"{_schema[x]} : {dataReader[x]}";

                                }
                            }
                            Rows.Add(row);
                        }
                        // The connection is closed before returning, so the next call on this path
                        // finds it closed and can open it again.
                        CloseConnection();
                        return Rows;
                    }
                    catch
                    {
                        CloseConnection();
                        return false;
                    }
                }
            }
            // Reached when OpenConnection fails; the caller gets the same false as for a failed
            // query.
            return false;
        }

        /// <summary>
        /// While AutoConnect is true, it checks the connection every ConnectionTimeout seconds and
        /// reopens it only if it is Closed. With a timeout of 15 it waits 15000 ms between checks.
        /// Clearing AutoConnect ends the loop only after the current wait, and the result of
        /// OpenConnection is ignored.
        /// </summary>
        public async Task AutoOpenConnection()
        {
            while (AutoConnect)
            {
                // Any other state, such as Open or Broken, is left as it is.
                if (connection.State == System.Data.ConnectionState.Closed)
                {
                    OpenConnection();
                }
                await Task.Delay(connection.ConnectionTimeout * 1000);
            }
        }
    }
}
