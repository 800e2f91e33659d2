/*
 * Rijndael (AES) in ECB mode with PKCS7 padding over UTF-8 text, with ciphertext as Base64.
 * CreateXML strips XML comments, CRLF pairs and tabs, encrypts, then writes the file; LoadXML
 * reads and decrypts it.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class FileReader {
	#region Encryption
	public static String Encrypt(String toE, bool isXML = true) {
		if (isXML) {
			toE = removeComments(toE);
		}
		string Key = "KEY_PLACEHOLDER_32_BYTES_LONG___";		//XML File Security Key
		// The key string must encode to 16, 24 or 32 bytes to be a valid Rijndael key size.
		byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(Key);
		RijndaelManaged rDel = new RijndaelManaged();

		rDel.Key = keyArray;
		rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
		rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

		ICryptoTransform cTransform = rDel.CreateEncryptor();
		byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(toE);
		byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

        return System.Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    public static String removeComments(String content)
    {
        // Removes the first comment and recurses until none are left; for example "a<!--x-->b"
        // gives start 1 and end 6, and removing 6-1+3 = 8 characters leaves "ab".
        int startIndex = content.IndexOf("<!--");
        if (startIndex >= 0)
        {
            int endIndex = content.IndexOf("-->");
            content = content.Remove(startIndex, endIndex - startIndex + 3);
            return removeComments(content);
        }

        // Only CRLF pairs are removed; a lone "\n" stays.
        return content.Replace("\r\n", string.Empty).Replace("\t", string.Empty).Trim();
    }

	public static String Decrypt(String toD) {
		string Key = "KEY_PLACEHOLDER_32_BYTES_LONG___";			//XML File Security Key
		byte[] keyArray = System.Text.Encoding.UTF8.GetBytes(Key);
		RijndaelManaged rDel = new RijndaelManaged();
		
		rDel.Key = keyArray;
		rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
		rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

		ICryptoTransform cTransform = rDel.CreateDecryptor();
		// The input must be Base64 made by Encrypt with the same key.
		byte[] toEncryptArray = System.Convert.FromBase64String(toD);
		byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

		return System.Text.Encoding.UTF8.GetString(resultArray);
	}
	#endregion

	#region Functions
	public static void CreateXML(String fileName, String thisData) {
		string encrypted = Encrypt(thisData, true);

		// CreateText overwrites any existing file.
		StreamWriter writer = File.CreateText(fileName);

		writer.Write(encrypted);
		writer.Close();
	}
	
	public static String LoadXML(String fileName) {
		StreamReader reader = File.OpenText(fileName);
		String fileContent = reader.ReadToEnd();
		reader.Close();

		return Decrypt(fileContent);
	}
	#endregion
}
