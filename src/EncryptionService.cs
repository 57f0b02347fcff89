/*
 * Turns strings into uppercase hex text encrypted with RijndaelManaged (default 128-bit blocks,
 * CBC, PKCS7 padding), and turns that text back into strings. The key is the first 16 bytes of an
 * HMACMD5 hash of a base key, with the salt passed to the hash constructor. The base key is either
 * passed in or a random number kept in PlayerPrefs under "en-hash", so text encrypted under the
 * default base key decrypts only while that stored value is unchanged. Each encryption draws a
 * fresh 16-byte IV and puts it in front of the ciphertext, and decryption reads it back from
 * there.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using xBrainLab.Security.Cryptography;
using HMACMD5 = xBrainLab.Security.Cryptography.HMACMD5;

class EncryptionService
{
	/// <summary>
	/// The 16-byte AES key is set once by InitKey during construction and used by both public
	/// methods.
	/// </summary>
	private byte[] key;

	public EncryptionService(string salt)
	{
		// Passing null makes GetBaseKey fall back to the random value stored in PlayerPrefs.
		InitKey(salt, null);
	}

	public EncryptionService(string salt, string defaultBaseKey)
	{
		InitKey(salt, defaultBaseKey);
	}

	public string Encrypt(string plaintext)
	{
		Encoding textEncoder = new UTF8Encoding();
		// The hex output holds two characters per byte of IV plus ciphertext. For example, 5 UTF-8
		// bytes pad to one 16-byte block, giving 16 + 16 = 32 bytes and 64 hex characters.
		byte[] result = Encrypt(textEncoder.GetBytes(plaintext), key);
		return HexStringFromBytes(result);
	}

	public string Decrypt(string encryptedText)
	{
		Encoding textEncoder = new UTF8Encoding();
		// Odd-length hex decodes to an empty array, which Decrypt also returns empty, so the
		// result is "".
		byte[] result = Decrypt(HexBytesFromString(encryptedText), key);
		return textEncoder.GetString(result);
	}

	void InitKey(string salt, string optionalDefaultBaseKey)
	{
		string baseKey = GetBaseKey(optionalDefaultBaseKey);
		var hashCalc = new HMACMD5(salt);
		byte[] hash = hashCalc.ComputeHash(baseKey);
		key = new byte[16];
		Array.Copy(hash, key, 16);
	}

	string GetBaseKey(string optionalDefaultBaseKey)
	{
		if (optionalDefaultBaseKey != null)
			return optionalDefaultBaseKey;

		// GetString returns the stored value, or a new random one when none exists. Writing it
		// back keeps that value for later runs; without this, each run would derive a different
		// key and could not read earlier ciphertext.
		string hash = PlayerPrefs.GetString("en-hash", GenerateRandomString());
		PlayerPrefs.SetString("en-hash", hash);

		return hash;
	}

	byte[] Encrypt(byte[] bytes, byte[] key)
	{
		MemoryStream memStream = new MemoryStream();

		byte[] iv = new byte[16];
		// A fresh IV on every call means the same plaintext gives different ciphertext each time.
		RandomNumberGenerator.Create().GetBytes(iv);
		RijndaelManaged cryptoAlg = new RijndaelManaged();
		ICryptoTransform cryptor = cryptoAlg.CreateEncryptor(key, iv);

		CryptoStream cStream = new CryptoStream(
			memStream,
			cryptor,
			CryptoStreamMode.Write
		);
		cStream.Write(bytes, 0, bytes.Length);
		// FlushFinalBlock pads and writes the last block; without it, the tail of the ciphertext
		// would be missing from memStream.
		cStream.FlushFinalBlock();

		memStream.Position = 0;
		// Layout: [16-byte IV][ciphertext]. A 20-byte input pads to 32 bytes, so the array is 48
		// bytes.
		byte[] cipherText = new byte[memStream.Length + 16];
		Array.Copy(iv, cipherText, iv.Length);
		memStream.Read(cipherText, iv.Length, (int)memStream.Length);

		cStream.Close();
		memStream.Close();

		return cipherText;
	}

	byte[] Decrypt(byte[] bytes, byte[] key)
	{
		// Input too short to hold an IV yields an empty result instead of an exception.
		if (bytes.Length < 16 || key.Length < 16)
			return new byte[0];

		byte[] iv = new byte[16];
		Array.Copy(bytes, iv, iv.Length);
		RijndaelManaged cryptoAlg = new RijndaelManaged();
		ICryptoTransform cryptor = cryptoAlg.CreateDecryptor(key, iv);
		MemoryStream memStream = new MemoryStream();
		CryptoStream cStream = new CryptoStream(
			memStream,
			cryptor,
			CryptoStreamMode.Write
		);

		// Skips the IV prefix. FlushFinalBlock removes the padding, and padding that does not
		// check out, such as from a different key, raises a CryptographicException.
		cStream.Write(bytes, iv.Length, bytes.Length - iv.Length);
		cStream.FlushFinalBlock();

		memStream.Position = 0;
		byte[] plaintextBytes = new byte[memStream.Length];
		memStream.Read(plaintextBytes, 0, plaintextBytes.Length);
		memStream.Close();

		return plaintextBytes;
	}

	static byte[] HexBytesFromString(string s)
	{
		if (s.Length % 2 == 1)
			return new byte[0];

		// Each pair of characters becomes one byte, high nibble first. For example, "3F" gives (3
		// << 4) + 15 = 63.
		byte[] bytes = new byte[s.Length >> 1];
		for (int i = 0; i < s.Length >> 1; i++)
			bytes[i] = (byte)((HexValFromChar(s[i << 1]) << 4)
					+ (HexValFromChar(s[(i << 1) + 1])));

		return bytes;
	}

	static string HexStringFromBytes(byte[] bytes)
	{
		// remove all of the '-' dashes included in the hex string provided by BitConverter
		return BitConverter.ToString(bytes).Replace("-", string.Empty);
	}

	static int HexValFromChar(char hex)
	{
		// quick method of getting int value from a character
		int value = (int)hex;
		// Codes 48-57 ('0'-'9') map to 0-9, and codes 65-70 ('A'-'F') map to 10-15 by subtracting
		// 55, so 'C' (67) gives 12. Only digits and uppercase letters land in range, which matches
		// BitConverter's uppercase output.
		return value - (value < 58 ? 48 : 55);
	}

	public static string GenerateRandomString()
	{
		byte[] randomBytes = new byte[8];
		RandomNumberGenerator.Create().GetBytes(randomBytes);
		// Clearing the sign bit keeps the value between 0 and long.MaxValue, so the string is
		// digits only.
		long randomNumber = BitConverter.ToInt64(randomBytes, 0) & long.MaxValue;
		return randomNumber.ToString();
	}
}
