/*
 * Builds a key string from the machine identity and hashes it into an AES key. Files are written
 * as the IV followed by the ciphertext. CryptoToFile and DecryptFromFile are a pair, and both
 * re-read the identity on each call. DecryptFileAnt reads the same layout with a key string the
 * caller supplies and writes the plain bytes to a second file.
 */
using LicenceControl.Helper;
using System;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace LicenceControl.Tools
{
    /// <summary>
    /// Licence files are AES-256 encrypted (random IV in front) with a key derived from the machine identity,
    /// so a file copied to another machine can't be read there.
    /// </summary>
    public static class CriptoUtil
    {
        private static readonly string[] MACHINE_ID_FILES = { "/etc/machine-id", "/var/lib/dbus/machine-id" };

        public static string GetIdentKey()
        {
            // The Linux machine-id files are tried in order; the first one present wins, with its
            // trailing newline trimmed.
            foreach (var file in MACHINE_ID_FILES)
                if (File.Exists(file))
                    return File.ReadAllText(file).Trim();

            using (var disposer = new ManagementObjectDisposer())
            {
                var searcher = disposer.Add(new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"));
                // Returns the first product's UUID. An empty result falls through to the
                // LicenceException below.
                foreach (ManagementBaseObject item in disposer.Add(searcher.Get()))
                    return disposer.Add(item)["UUID"].ToString();
            }
            throw new LicenceException("Identificação da máquina não localizada.");
        }

        public static void CryptoToFile(string fileName, string text)
        {
            File.WriteAllBytes(fileName, Encrypt(Encoding.UTF8.GetBytes(text), GetIdentKey()));
        }

        public static string DecryptFromFile(string fileName)
        {
            return Encoding.UTF8.GetString(Decrypt(File.ReadAllBytes(fileName), GetIdentKey()));
        }

        public static void DecryptFileAnt(string fileName, string decryptedFileName, string key)
        {
            File.WriteAllBytes(decryptedFileName, Decrypt(File.ReadAllBytes(fileName), key));
        }

        private static Aes CreateAes(string key)
        {
            var aes = Aes.Create();
            // SHA-256 turns any key string into exactly 32 bytes, which selects AES-256.
            // Aes.Create defaults to CBC with PKCS7 padding.
            using (var sha = SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            return aes;
        }

        private static byte[] Encrypt(byte[] plain, string key)
        {
            using (var aes = CreateAes(key))
            using (var output = new MemoryStream())
            {
                aes.GenerateIV();
                // The 16-byte IV is written unencrypted first, so Decrypt can read it back.
                output.Write(aes.IV, 0, aes.IV.Length);
                // Disposing the CryptoStream flushes the final padded block. ToArray still works
                // after the MemoryStream it closes. For example, 20 plain bytes pad to 32, so the
                // output is 16 + 32 = 48 bytes.
                using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    crypto.Write(plain, 0, plain.Length);
                return output.ToArray();
            }
        }

        private static byte[] Decrypt(byte[] cipher, string key)
        {
            using (var aes = CreateAes(key))
            {
                // BlockSize is 128 bits, so the first 16 bytes are the IV. Input shorter than that
                // makes Array.Copy throw.
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(cipher, iv, iv.Length);
                aes.IV = iv;
                using (var output = new MemoryStream())
                {
                    // A wrong key, such as a file from another machine, usually surfaces as a
                    // padding CryptographicException when this stream is disposed.
                    using (var crypto = new CryptoStream(output, aes.CreateDecryptor(), CryptoStreamMode.Write))
                        crypto.Write(cipher, iv.Length, cipher.Length - iv.Length);
                    return output.ToArray();
                }
            }
        }
    }
}
