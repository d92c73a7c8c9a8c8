// Stand-in for UnityEngine.TextAsset (a text or binary file under Resources).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			_bytes = bytes;
		}

		public string text
		{
			get { return new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF'); }
		}

		public byte[] bytes
		{
			get { return _bytes; }
		}
	}
}
