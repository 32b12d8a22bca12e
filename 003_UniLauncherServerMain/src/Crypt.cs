/*
 * Asks the user for an XML file, encrypts it with AES in CBC mode and saves the ciphertext under a
 * second user-chosen path. CryptAccess runs the steps in a fixed order: open dialog, key setup,
 * encryption through AesCrypto, save dialog, then write. It reports the outcome through its bool
 * result and a console line, and catches exceptions instead of passing them on.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Windows.Forms;
using LibX.Security;

namespace Uni_Launcher_Server_Main
{
    /// <summary>
    /// Classe pour la gestion du cryptage XML
    /// </summary>
    public class Crypt
    {
        /// <summary>
        /// Returns a fixed text pairing the crypt command with CryptAccess.
        /// </summary>
        public static string ReturnRoadsCommands()
        {
            return "crypt => CryptAccess();";
        }

        /// <summary>
        /// Crypte un fichier XML en AES, SHA256.
        /// </summary>
        /// <returns>Vrai ou Faux</returns>
        public static bool CryptAccess()
        {
            AesCrypto xAesService;
            OpenFileDialog OpenDialog;
            SaveFileDialog SaveDialog;

            try
            {

                string sFileOpen = null;
                string sFileSave = null;

                OpenDialog = new OpenFileDialog
                {
                    Filter = "XML documents (.xml)|*.xml",
                    DefaultExt = ".xml",
                    AddExtension = true,
                    Multiselect = false,
                    Title = "Uni-Launcher Server"
                };

                // Cancelling here returns false before any key is built or file is read.
                if (OpenDialog.ShowDialog() == DialogResult.OK)
                    sFileOpen = OpenDialog.FileName;
                else
                    return false;

                // Hashing the passphrase with SHA-256 yields a 32-byte key whatever its length;
                // the IV is the raw UTF-8 bytes of a fixed string, so every run uses the same key
                // and IV.
                xAesService = new AesCrypto(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("REPLACE_WITH_KEY_PASSPHRASE")), Encoding.UTF8.GetBytes("REPLACE_WITH_IV!"), CipherMode.CBC);
                // Encryption runs before the save dialog, so the whole ciphertext sits in memory;
                // cancelling the save discards it and returns false.
                byte[] cryptedBytes = xAesService.AesCrypt(sFileOpen);

                SaveDialog = new SaveFileDialog
                {
                    Filter = "XML documents (.xml)|*.xml",
                    DefaultExt = ".xml",
                    AddExtension = true,
                    Title = "Uni-Launcher Server"
                };

                if (SaveDialog.ShowDialog() == DialogResult.OK)
                    sFileSave = SaveDialog.FileName;
                else
                    return false;

                // WriteAllBytes overwrites any existing file at this path.
                File.WriteAllBytes(sFileSave, cryptedBytes);

                Console.WriteLine("Cryptage terminé" + Environment.NewLine);

                return true;
            }
            catch
            {
                // Every exception from the dialogs, the encryption or the write lands here and
                // yields false.
                Console.WriteLine("Cryptage interrompu, le fichier existe déjà dans le dossier");

                return false;
            }
        }
    }
}
