// Stand-in for UnityEngine.Debug: the log goes to stderr, so the host's stdout stays clean.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("ERROR: " + message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Console.Error.WriteLine(string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("EXCEPTION: " + exception);
		}
	}
}
