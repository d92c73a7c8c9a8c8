using System.Security.Cryptography;
using System.Text;

namespace TALNETRO
{
	public static class MD5Core
	{
		// MD5 of the UTF-8 text as upper-case hex (callers lower-case it).
		public static string GetHashString(string input)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input ?? string.Empty));
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
				sb.Append(b.ToString("X2"));
			return sb.ToString();
		}
	}
}
