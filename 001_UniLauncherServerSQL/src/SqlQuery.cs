/*
 * Checks an email and password against a MySQL whitelist table and ties a successful login to one
 * machine. Connecting builds a query object with a server name taken from an environment variable,
 * AES-CBC encrypts the password and Base64-encodes it, then selects the row for the escaped email.
 * The row's flag column must be 1, and both the email and the encoded password must match. The
 * registry MachineGuid is then stored on first login, or compared with the stored one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using LibX.MySql;
using LibX.Security;
using System.Security.Cryptography;
using System.Text;

namespace Uni_Launcher_Server_SQL
{
    public class SqlQuery
    {
        /// <summary>
        /// Returns fixed text listing command names mapped to method signatures, with each entry
        /// ending in a semicolon.
        /// </summary>
        public static string ReturnRoadsCommands()
        {
            return "connectToUniLauncher => Connecting(string email, string password, bool saveProfile);" +
                "checkingModules => CheckModules(string email, string password, bool saveProfile) marked;";
        }

        /// <summary>
        /// Doubles each backslash before escaping single quotes, so a'b becomes a\'b; escaping
        /// quotes first would have their added backslashes doubled too. Null passes through
        /// unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
            {
                return value;
            }

            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        public static bool Connecting(string email, string password, bool saveProfile = false)
        {
            MySqlQuery sqlQuery = new MySqlQuery
            {
                Server = Environment.GetEnvironmentVariable("COMMON_APPS_DB_SERVER") ?? "db.example",
                Database = "common_apps",
                Username = "commonApps",
                Password = "DATABASE_PASSWORD_PLACEHOLDER",
                ExtraArgs = "SslMode=none;"
            };

            sqlQuery.Init();

            string decryptedPassword;
            string sha256Key = "YOUR_32_CHARACTER_AES_KEY_HERE!!";
            string aesIV = "YOUR_16_CHAR_IV!";

            // The password column is compared with the Base64 text of the AES-CBC encryption of
            // the given password, so stored rows must have been written with the same key and IV.
            AesCrypto aesCrypto = new AesCrypto(System.Text.Encoding.UTF8.GetBytes(sha256Key), System.Text.Encoding.UTF8.GetBytes(aesIV), CipherMode.CBC);
            byte[] passwordBytes = System.Text.Encoding.UTF8.GetBytes(password);
            byte[] encryptedPassword = aesCrypto.AesCrypt(passwordBytes);
            decryptedPassword = Convert.ToBase64String(encryptedPassword);

            string safeEmail = EscapeSql(email);

            Object output = sqlQuery.ExecQuery($"SELECT id, email, password, haveUniLauncher, uniqueIdKeyUniLauncher FROM serversWhitelist WHERE email='{safeEmail}'", false, false);

            // ExecQuery returns either a bool or a list of rows; a bool, or any other type, gives
            // false.
            if (output is bool)
            {
                return false;
            }
            else if (output is List<object[]>)
            {
                List<object[]> list = (List<object[]>)output;

                if(list.Count == 0)
                {
                    return false;
                }

                // Only the first row is used; columns follow the SELECT order: 0 id, 1 email, 2
                // password, 3 flag, 4 stored machine id.
                object[] account = list[0];

                // int.Parse throws if the flag column is not numeric.
                if(int.Parse(account[3].ToString()) != 1)
                {
                    return false;
                }

                // The email is compared with the unescaped input, so it must match the stored
                // value exactly.
                if (account[1].ToString() == email && account[2].ToString() == decryptedPassword)
                {
                    RegistryKey localKey;

                    // Chooses the registry view that matches the operating system's bitness before
                    // MachineGuid is read.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    }
                    else
                    {
                        localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    }

                    string uniqueId = localKey.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography").GetValue("MachineGuid").ToString();

                    // An empty stored id means first login, so the current MachineGuid is saved
                    // and the login succeeds. After that, only the same machine is accepted.
                    if (account[4].ToString() == "")
                    {
                        sqlQuery.ExecQuery($"UPDATE serversWhitelist SET uniqueIdKeyUniLauncher='{EscapeSql(uniqueId)}'WHERE email='{safeEmail}'", false, false);
                        return true;
                    }
                    else if (account[4].ToString() == uniqueId)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
