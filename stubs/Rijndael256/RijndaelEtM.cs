// Stand-in for the Rijndael256 library: AES-CBC encrypt-then-MAC (HMAC-SHA256), keys from PBKDF2(password, salt).
// Output: base64(salt + iv + cipher + mac). Decrypt checks the MAC first.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Rijndael256
{
    public enum KeySize { Aes128 = 128, Aes192 = 192, Aes256 = 256 }

    public static class RijndaelEtM
    {
        const int SaltSize = 16;
        const int IvSize = 16;
        const int MacSize = 32;
        const int Iterations = 10000;

        public static string Encrypt(string plaintext, string password, KeySize keySize)
        {
            byte[] salt = RandomBytes(SaltSize);
            byte[] iv = RandomBytes(IvSize);
            byte[] encKey, macKey;
            DeriveKeys(password, salt, keySize, out encKey, out macKey);

            byte[] data = Encoding.UTF8.GetBytes(plaintext);
            byte[] cipher;
            using (var aes = Aes.Create())
            using (var enc = aes.CreateEncryptor(encKey, iv))
            {
                cipher = enc.TransformFinalBlock(data, 0, data.Length);
            }

            byte[] body = new byte[SaltSize + IvSize + cipher.Length];
            Buffer.BlockCopy(salt, 0, body, 0, SaltSize);
            Buffer.BlockCopy(iv, 0, body, SaltSize, IvSize);
            Buffer.BlockCopy(cipher, 0, body, SaltSize + IvSize, cipher.Length);

            byte[] result = new byte[body.Length + MacSize];
            Buffer.BlockCopy(body, 0, result, 0, body.Length);
            Buffer.BlockCopy(Mac(macKey, body, body.Length), 0, result, body.Length, MacSize);
            return Convert.ToBase64String(result);
        }

        public static string Decrypt(string ciphertext, string password, KeySize keySize)
        {
            byte[] all = Convert.FromBase64String(ciphertext);
            int bodyLen = all.Length - MacSize;
            if (bodyLen < SaltSize + IvSize + 16)
                throw new CryptographicException("Ciphertext too short");

            byte[] salt = new byte[SaltSize];
            byte[] iv = new byte[IvSize];
            Buffer.BlockCopy(all, 0, salt, 0, SaltSize);
            Buffer.BlockCopy(all, SaltSize, iv, 0, IvSize);
            byte[] encKey, macKey;
            DeriveKeys(password, salt, keySize, out encKey, out macKey);

            byte[] mac = Mac(macKey, all, bodyLen);
            int diff = 0;
            for (int i = 0; i < MacSize; i++)
                diff |= mac[i] ^ all[bodyLen + i];
            if (diff != 0)
                throw new CryptographicException("Authentication failed");

            int cipherLen = bodyLen - SaltSize - IvSize;
            using (var aes = Aes.Create())
            using (var dec = aes.CreateDecryptor(encKey, iv))
            {
                return Encoding.UTF8.GetString(dec.TransformFinalBlock(all, SaltSize + IvSize, cipherLen));
            }
        }

        static void DeriveKeys(string password, byte[] salt, KeySize keySize, out byte[] encKey, out byte[] macKey)
        {
            using (var kdf = new Rfc2898DeriveBytes(password, salt, Iterations, HashAlgorithmName.SHA256))
            {
                encKey = kdf.GetBytes((int)keySize / 8);
                macKey = kdf.GetBytes(32);
            }
        }

        static byte[] Mac(byte[] key, byte[] data, int count)
        {
            using (var hmac = new HMACSHA256(key))
                return hmac.ComputeHash(data, 0, count);
        }

        static byte[] RandomBytes(int n)
        {
            byte[] b = new byte[n];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(b);
            return b;
        }
    }
}
