/*
 * Turns a string into Base64 AES ciphertext and back, with the key and IV both derived from a
 * password and a salt. Encrypt and Decrypt run the same derivation, so a string only decrypts with
 * the password and salt it was encrypted with. Nothing random is mixed in, so equal inputs give
 * equal ciphertext.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System;

public class EncryptionUtils : MonoBehaviour
{
    public static string Encrypt(string stringToEncrypt, string password, string salt)
    {
        string result = String.Empty;
        using (AesManaged aes = new AesManaged())
        {
            // PBKDF2 runs over the UTF-8 salt with 10000 iterations; the first 32 bytes become the
            // 256-bit key and the next 16 the IV, so these two GetBytes calls must stay in the
            // same order as in Decrypt.
            Rfc2898DeriveBytes pwGen = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt), 10000);
            aes.Key = pwGen.GetBytes(32);
            aes.IV = pwGen.GetBytes(16);

            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] unencryptedText = Encoding.UTF8.GetBytes(stringToEncrypt);
                    cs.Write(unencryptedText, 0, unencryptedText.Length);
                    cs.FlushFinalBlock();
                    result = Convert.ToBase64String(ms.ToArray());
                }
            }
        }
        return result;
    }

    public static string Decrypt(string stringToDecrypt, string password, string salt)
    {
        string result = String.Empty;
        using (AesManaged aes = new AesManaged())
        {
            Rfc2898DeriveBytes pwGen = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt), 10000);
            aes.Key = pwGen.GetBytes(32);
            aes.IV = pwGen.GetBytes(16);

            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    // Input that is not valid Base64 throws FormatException here; a wrong password
                    // or salt usually fails at FlushFinalBlock on the padding check.
                    byte[] bytesToDecrypt = Convert.FromBase64String(stringToDecrypt);
                    cs.Write(bytesToDecrypt, 0, bytesToDecrypt.Length);
                    cs.FlushFinalBlock();

                    byte[] unEncryptedBytes = ms.ToArray();
                    result = Encoding.UTF8.GetString(unEncryptedBytes, 0, unEncryptedBytes.Length);
                }
            }
        }
        return result;
    }

}
