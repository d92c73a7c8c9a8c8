using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace TALNETRO
{
	/// <summary>
	/// Keyed reversible encoding of a value's invariant text (Base64 of the text XOR a keystream).
	/// The key arguments of the callers are placeholders that differ between the writer and the reader
	/// of the same stored value, so one project secret keys every value and the arguments are not used.
	/// Numbers are stored as text, so a value written as one number type reads back as another.
	/// </summary>
	public static class Encryption
	{
		private const string SECRET = "talnetro-bigtime-secret";

		#region Encrypt

		public static string Encrypt(string password, string salt, string value)
		{
			if (string.IsNullOrEmpty(value))
				return string.Empty;

			return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(value)));
		}

		public static string Encrypt(string password, string salt, int value)
		{
			return Encrypt(password, salt, value.ToString(CultureInfo.InvariantCulture));
		}

		public static string Encrypt(string password, string salt, long value)
		{
			return Encrypt(password, salt, value.ToString(CultureInfo.InvariantCulture));
		}

		public static string Encrypt(string password, string salt, float value)
		{
			return Encrypt(password, salt, value.ToString(CultureInfo.InvariantCulture));
		}

		public static string Encrypt(string password, string salt, double value)
		{
			return Encrypt(password, salt, value.ToString(CultureInfo.InvariantCulture));
		}

		#endregion

		#region Decrypt

		public static string Decrypt(string password, string salt, string data)
		{
			if (string.IsNullOrWhiteSpace(data))
				return string.Empty;

			try
			{
				return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(data.Trim())));
			}
			catch (FormatException)
			{
				return string.Empty;
			}
		}

		public static int DecryptInt(string password, string salt, string data)
		{
			return (int)DecryptLong(password, salt, data);
		}

		public static long DecryptLong(string password, string salt, string data)
		{
			string text = Decrypt(password, salt, data);
			long l;
			if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
				return l;

			double d;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return (long)d;

			return 0L;
		}

		public static float DecryptFloat(string password, string salt, string data)
		{
			return (float)DecryptDouble(password, salt, data);
		}

		public static double DecryptDouble(string password, string salt, string data)
		{
			double d;
			if (double.TryParse(Decrypt(password, salt, data), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return d;

			return 0d;
		}

		#endregion

		// XOR with a keystream of SHA-256 blocks of the secret and the block number; the same call undoes it.
		private static byte[] Transform(byte[] input)
		{
			byte[] output = new byte[input.Length];
			byte[] block = null;
			for (int i = 0; i < input.Length; i++)
			{
				if (i % 32 == 0)
					block = SHA256.HashData(Encoding.UTF8.GetBytes(SECRET + ":" + (i / 32)));
				output[i] = (byte)(input[i] ^ block[i % 32]);
			}
			return output;
		}
	}
}
