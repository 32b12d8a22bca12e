using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LibX.Security
{
    /// <summary>
    /// Clase encargada de encriptar y desencriptar datos con el algoritmo AES.
    /// </summary>
    public class AesCrypto
    {
        /// <summary>
        /// The Aes instance is created once and reused by every call; each call builds its own
        /// encryptor or decryptor from it, so key, IV and mode stay the same for the whole object.
        /// </summary>
        private Aes aes;
        
        /// <summary>
        /// Inicializa un nuevo objeto AesCrypto.
        /// </summary>
        /// <param name="key">Clave AES.</param>
        /// <param name="iv">Vector inicial de AES.</param>
        /// <param name="mode">Modo de cifrado AES.</param>
        public AesCrypto(byte[] key, byte[] iv, CipherMode mode)
        {
            // Key and IV lengths are checked by the Aes setters, so a key that is not 16, 24 or 32
            // bytes, or an IV that is not 16 bytes, throws here and no object is built.
            aes = Aes.Create();
            aes.Key = key;
            aes.IV  = iv;
            aes.Mode = mode;
        }

        /// <summary>
        /// Encripta un archivo.
        /// </summary>
        /// <param name="file">Ruta del archivo a encriptar.</param>
        /// <returns>Contenido encriptado.</returns>

        public byte[] AesCrypt(string file)
        {
            // The file is read as text and written back through a StreamWriter, so the ciphertext
            // covers the UTF-8 text, not the raw bytes; binary files are not round-tripped.
            string contenido = File.ReadAllText(file);
            ICryptoTransform encryptor = aes.CreateEncryptor();

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    // The writer must be disposed before ToArray so the CryptoStream flushes the
                    // final padded block; reading the stream earlier gives a truncated ciphertext.
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(contenido);
                    }
                    return msEncrypt.ToArray();
                }
            }
        }
        
        /// <summary>
        /// Encripta un array de bytes.
        /// </summary>
        /// <param name="content">Contenido.</param>
        /// <returns>Contenido encriptado.</returns>
        public byte[] AesCrypt(byte[] content)
        {
            // Bytes that are not valid UTF-8 are replaced while decoding, so the decrypted text
            // can differ from the original bytes.
            string text = Encoding.UTF8.GetString(content);
            ICryptoTransform encryptor = aes.CreateEncryptor();

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(text);
                    }
                    return msEncrypt.ToArray();
                }
            }
        }

        /// <summary>
        /// Desencripta un archivo.
        /// </summary>
        /// <param name="file">Ruta del archivo a desencriptar.</param>
        /// <returns>Contenido desencriptado.</returns>
        public string AesDecrypt(string file)
        {
            ICryptoTransform dencryptor = aes.CreateDecryptor();
            byte[] encryptedText = File.ReadAllBytes(file);
            string text = string.Empty;

            using (MemoryStream msDecrypt = new MemoryStream(encryptedText))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, dencryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        // A wrong key, IV or mode usually surfaces here as a
                        // CryptographicException from bad padding rather than as garbage text.
                        text =  srDecrypt.ReadToEnd();
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// Desencripta un array de bytes.
        /// </summary>
        /// <param name="content">Contenido encriptado.</param>
        /// <returns>Contenido desencriptado.</returns>
        public string AesDecrypt(byte[] content)
        {
            ICryptoTransform dencryptor = aes.CreateDecryptor();
            string text = string.Empty;

            using (MemoryStream msDecrypt = new MemoryStream(content))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, dencryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        text = srDecrypt.ReadToEnd();
                    }
                }
            }

            return text;
        }
    }
}
