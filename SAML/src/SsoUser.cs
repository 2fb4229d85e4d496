namespace SAML
{
    using System.Security.Cryptography;
    using System.Text.Json;
    using static SAML.SamlConfig;

    /// <summary>
    /// Service-account credentials. SsoUser.file holds the IV followed by the AES ciphertext of
    /// this object as JSON, under the key in SsoUser.key.
    /// </summary>
    public class SsoUser
    {
        private static readonly byte[] legacyKey = InitializeSecretKey();
        private static readonly string keyFile = Path.Combine(DataDir, "SsoUser.key");

        /// <summary>
        ///     Initializes the reproducible secret key that SsoUser.file was encrypted with before
        ///     data/SsoUser.key existed. It is used only to read such a file, which is then written
        ///     again under a random key, as anyone with the DLL can reproduce this one.
        /// </summary>
        private static byte[] InitializeSecretKey()
        {
            // The fixed seed gives the same 16 bytes (an AES-128 key) on every run.
            Random rnd = new(84);
            var bytes = new byte[16];
            rnd.NextBytes(bytes);
            return bytes;
        }

        /// <summary>
        ///     The random AES-128 key of this installation, kept in data/SsoUser.key beside the file;
        ///     made on the first save and reused after.
        /// </summary>
        private static byte[] SecretKey()
        {
            if (File.Exists(keyFile)) return File.ReadAllBytes(keyFile);
            var bytes = RandomNumberGenerator.GetBytes(16);
            File.WriteAllBytes(keyFile, bytes);
            return bytes;
        }
        public required string Email { get; set; }
        public required string Password { get; set; }
        /// <summary>Indicator as to whether or not the SSO User has been saved to a file. (Backward compatibility)</summary>
        public bool IsSaved { get; set; }

        /// <summary>
        /// Saves the SSO User as an encrypted JSON string
        /// </summary>
        /// <exception cref="FileException"></exception>
        internal static void ToFile(SsoUser ssoUser, string file)
        {
            // Create the "data" directory if it doesn't exist
            if (!Directory.Exists(DataDir))
            {
                try { Directory.CreateDirectory(DataDir); }
                catch (Exception e) { throw new FileException(DataDir, e); }
            }

            try
            {
                // Truncate when the file exists, so a shorter payload leaves none of the old bytes
                // behind.
                using var fileStream = new FileStream(file, File.Exists(file) ? FileMode.Truncate : FileMode.OpenOrCreate);
                using var aes = Aes.Create();
                aes.Key = SecretKey();

                // Write IV to the file (needed for decryption)
                fileStream.Write(aes.IV.AsSpan());

                using var cryptoStream = new CryptoStream(fileStream, aes.CreateEncryptor(), CryptoStreamMode.Write);
                // Disposing in reverse order lets the writer flush into cryptoStream, which writes
                // the final padded block on dispose.
                using var writer = new StreamWriter(cryptoStream);

                writer.Write(JsonSerializer.Serialize(ssoUser));
            }
            catch (Exception e)
            {
                throw new FileException(file, e);
            }

        }


        /// <summary>
        /// Reads an encrypted JSON string and returns an SsoUser instance from it
        /// </summary>
        /// <param name="file">The path and file name of the file where the SSO User was saved</param>
        internal static SsoUser FromFile(string file)
        {
            // Read whole, so the file is closed when a legacy file is written again below.
            using var fileStream = new MemoryStream(File.ReadAllBytes(file));
            bool legacy = !File.Exists(keyFile);
            using var aes = Aes.Create();
            // The IV length matches the AES block size, 16 bytes.
            var iv = new byte[aes.IV.Length];

            // Read IV from the file (needed for decryption)
            fileStream.ReadExactly(iv.AsSpan());

            using var cryptoStream = new CryptoStream(fileStream, aes.CreateDecryptor(legacy ? legacyKey : SecretKey(), iv), CryptoStreamMode.Read);
            using var reader = new StreamReader(cryptoStream);

            // A JSON null becomes a JsonException. A wrong key or damaged file also throws, and
            // the SamlConfig constructor catches any of these.
            var result = JsonSerializer.Deserialize<SsoUser>(reader.ReadToEnd()) ?? throw new JsonException();
            // Marks credentials that came from disk.
            result.IsSaved = true;
            if (legacy) ToFile(result, file);

            return result;
        }
    }
}
