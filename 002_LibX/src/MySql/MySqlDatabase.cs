using System;
using MySqlConnector;

namespace LibX.MySql
{
    /// <summary>
    /// Administra bases de datos MySql en servidores MySql externos con MySqlBackup.
    /// </summary>
    public class MySqlDatabase
    {
        /// <summary>
        /// These properties are only read by Init; changing them afterwards has no effect until
        /// Init is called again.
        /// </summary>
        public string Server { get; set; }
        public string Database { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string ExtraArgs { get; set; }

        private MySqlConnection connection;
        private string _connectionString;

        /// <summary>
        /// ConnectionString de la instancia de MySqlDatabase
        /// </summary>
        public string ConnectionString => _connectionString;

        /// <summary>
        /// Inicializa la instancia de MySqlDatabase.
        /// </summary>
        public void Init()
        {
            // Values are joined without escaping, so a password holding ';' or '=' splits into
            // extra keys; ExtraArgs is appended as-is after a trailing "; ".
            _connectionString = "Server=" + this.Server + "; Database=" + this.Database + "; Uid=" + this.Username + "; Password=" + this.Password + "; " + this.ExtraArgs;
            connection = new MySqlConnection(_connectionString);
        }

        /// <summary>
        /// Establece la conexion con el servidor MySql.
        /// </summary>
        /// <returns>Resultado de la conexion.</returns>
        private bool OpenConnection()
        {
            try
            {
                connection.Open();
                return true;
            }
            catch(MySqlException ex)
            {
                // Only error 0 and 1045 print a message; any other MySqlException number fails
                // silently with false. Exceptions other than MySqlException are not caught.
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
        private bool CloseConnection()
        {
            try
            {
                connection.Close();
                return true;
            }
            catch(MySqlException ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Exporta una base de datos MySql en archivo.
        /// </summary>
        /// <param name="file">Ubicacion donde se exportara la base de datos.</param>
        /// <returns>Si ha tenido exito.</returns>
        public bool ExportToFile(string file)
        {
            // Open throws if the connection is already open, so these methods must not run while
            // another call holds the same connection.
            if(OpenConnection() == true)
            {
                // MySqlBackup works through a command bound to the open connection; the empty
                // command text is never executed by this code.
                MySqlBackup backup = new MySqlBackup(new MySqlCommand("", connection));
                try
                {
                    backup.ExportToFile(file);
                }
                finally
                {
                    CloseConnection();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exporta una base de datos MySql en string.
        /// </summary>
        /// <returns>Base de datos en string</returns>
        public string ExportToString()
        {
            if(OpenConnection() == true)
            {
                MySqlBackup backup = new MySqlBackup(new MySqlCommand("", connection));
                string database;
                try
                {
                    database = backup.ExportToString();
                }
                finally
                {
                    CloseConnection();
                }
                return database;
            }
            // null means the connection could not be opened, which callers must tell apart from an
            // empty export.
            return null;
        }

        /// <summary>
        /// Importa una base de datos MySql desde archivo.
        /// </summary>
        /// <param name="file">Ubicacion del archivo de la base de datos.</param>
        /// <returns>Si ha tenido exito.</returns>
        public bool ImportFromFile(string file)
        {
            if(OpenConnection() == true)
            {
                MySqlBackup backup = new MySqlBackup(new MySqlCommand("", connection));
                // Import runs the script against the connection's current database.
                try
                {
                    backup.ImportFromFile(file);
                }
                finally
                {
                    CloseConnection();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Importa una base de datos MySql desde string.
        /// </summary>
        /// <param name="database">Base de datos en string.</param>
        /// <returns>Si ha tenido exito.</returns>
        public bool ImportFromString(string database)
        {
            if(OpenConnection() == true)
            {
                MySqlBackup backup = new MySqlBackup(new MySqlCommand("", connection));
                try
                {
                    backup.ImportFromString(database);
                }
                finally
                {
                    CloseConnection();
                }
                return true;
            }
            return false;
        }

    }
}
