namespace SAML
{
    using System.Security.Cryptography;
    using System.Text.Json;
    using static SAML.SamlConfig;

    /// <summary>
    /// Service-account credentials. SsoUser.file holds the IV followed by the AES ciphertext of
    /// this object as JSON.
    /// </summary>
    public class SsoUser
    {
        private static readonly byte[] key = InitializeSecretKey();

        /// <summary>
        ///     Initializes a reproducible secret key to encrypt the email and password stored in SsoUser.file.
        ///     Despite technically a list member can find out about the key by
        ///     looking into the DLL,
        ///     it might provide some protection to the password from those with access to the file system
        /// </summary>
        private static byte[] InitializeSecretKey()
        {
            // The fixed seed gives the same 16 bytes (an AES-128 key) on every run, so a file
            // written by one run can be read by the next.
            Random rnd = new(84);
            var bytes = new byte[16];
            rnd.NextBytes(bytes);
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
                aes.Key = key;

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
            using var fileStream = new FileStream(file, FileMode.Open);
            using var aes = Aes.Create();
            // The IV length matches the AES block size, 16 bytes.
            var iv = new byte[aes.IV.Length];

            // Read IV from the file (needed for decryption)
            fileStream.ReadExactly(iv.AsSpan());

            using var cryptoStream = new CryptoStream(fileStream, aes.CreateDecryptor(key, iv), CryptoStreamMode.Read);
            using var reader = new StreamReader(cryptoStream);

            // A JSON null becomes a JsonException. A wrong key or damaged file also throws, and
            // the SamlConfig constructor catches any of these.
            var result = JsonSerializer.Deserialize<SsoUser>(reader.ReadToEnd()) ?? throw new JsonException();
            // Marks credentials that came from disk.
            result.IsSaved = true;

            return result;
        }
    }
}
