/*
 * Encrypts a byte array under a password and reverses it, with two array helpers. Encrypt derives
 * key and IV from a fresh 16-byte salt, AES-encrypts, and returns length, salt and ciphertext
 * joined. Decrypt splits that layout with Shift, derives the same key and IV, and reads back only
 * the recorded length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SYBEDOR.L4.NetMQ.Encryption
{
	public static class EncryptionUtils
	{
		//methods
		public static byte[] Encrypt(this byte[] bytesToEncrypt, string password)
		{
			//setup variables  
			byte[] encryptedBytes;
			// A new GUID gives a different salt on each call, so the same input and password yield
			// different output.
			byte[] SALT = Guid.NewGuid().ToByteArray();

			var keys = new Rfc2898DeriveBytes(password, SALT);
			byte[] key = keys.GetBytes(16);
			byte[] IV = keys.GetBytes(16);

			using (MemoryStream ms = new MemoryStream())
			{
				using (AesCryptoServiceProvider AES = new AesCryptoServiceProvider())
				{
					using (CryptoStream cs = new CryptoStream(ms, AES.CreateEncryptor(key, IV), CryptoStreamMode.Write))
					{
						cs.Write(bytesToEncrypt, 0, bytesToEncrypt.Length);
						cs.FlushFinalBlock();
						encryptedBytes = ms.ToArray();
					}
				}
			}

			//prepend the original length and the salt to the encrypted bytes
			byte[] lengthBytes = BitConverter.GetBytes(bytesToEncrypt.Length);

			encryptedBytes = encryptedBytes.Prepend(SALT);
			// Prepending the length after the salt puts it first. For example, 20 input bytes give
			// 4 length bytes, 16 salt bytes, then 32 ciphertext bytes, 52 in all.
			encryptedBytes = encryptedBytes.Prepend(lengthBytes);

			//return encrypted bytes  
			return encryptedBytes;
		}

		public static byte[] Decrypt(this byte[] bytesToDecrypt, string password)
		{
			(byte[] lengthBytes, byte[] rest) = bytesToDecrypt.Shift(4);
			(byte[] SALT, byte[] encryptedSource) = rest.Shift(16);

			// BitConverter uses the machine's byte order, matching the GetBytes call in Encrypt.
			int lenValue = BitConverter.ToInt32(lengthBytes, 0);
			var keys = new Rfc2898DeriveBytes(password, SALT);
			byte[] key = keys.GetBytes(16);
			byte[] IV = keys.GetBytes(16);

			using (MemoryStream MS = new MemoryStream(encryptedSource))
			{
				// The pad bytes added by encryption are left in the decrypted stream; the loop
				// below stops at lenValue bytes, so they are never returned.
				using (AesCryptoServiceProvider AES = new AesCryptoServiceProvider { Padding = PaddingMode.None})
				{
					using (CryptoStream cs = new CryptoStream(MS, AES.CreateDecryptor(key, IV), CryptoStreamMode.Read))
					{
						// A read may return fewer bytes than asked, so read until lenValue bytes are in,
						// into a buffer of their own, and return only the bytes read.
						byte[] decryptedBytes = new byte[encryptedSource.Length];
						int read = 0, count;
						while (read < lenValue && (count = cs.Read(decryptedBytes, read, lenValue - read)) > 0)
						{
							read += count;
						}

						return decryptedBytes.Take(read).ToArray();
					}
				}
			}
		}

		public static byte[] Prepend(this byte[] bytes, byte[] bytesToPrepend)
		{
			byte[] result = new byte[bytes.Length + bytesToPrepend.Length];

			bytesToPrepend.CopyTo(result, 0);
			bytes.CopyTo(result, bytesToPrepend.Length);

			return result;
		}


		/// <summary>
		/// Returns the first size bytes and the rest as new arrays; a size above the array length
		/// throws when the second array is created.
		/// </summary>
		public static (byte[] FirstPart, byte[] SecondPart) Shift(this byte[] bytes, int size)
		{
			byte[] firstPart = new byte[size];
			byte[] secondPart = new byte[bytes.Length - size];

			// Copy bytes to new
			Array.Copy(bytes, 0, firstPart, 0, firstPart.Length);
			Array.Copy(bytes, firstPart.Length, secondPart, 0, secondPart.Length);

			// Return bytes
			return (firstPart, secondPart);
		}
	}

}
