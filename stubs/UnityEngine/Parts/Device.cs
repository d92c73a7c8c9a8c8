// Stand-in for UnityEngine device/settings classes (Screen, SystemInfo, Handheld, QualitySettings, RenderSettings): a portrait phone screen on this machine.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum DeviceType
	{
		Desktop = 3
	}

	public enum DeviceOrientation
	{
		Portrait = 1
	}

	public static class Screen
	{
		static int _width = 1080;
		static int _height = 1920;

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			_width = width;
			_height = height;
		}
	}

	public static class SystemInfo
	{
		const string DeviceIdFile = "device_id";

		/// <summary>Env TALNETRO_DEVICE_ID, else a GUID made once and kept under Application.persistentDataPath.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("TALNETRO_DEVICE_ID");
				if (!string.IsNullOrEmpty(env))
					return env;
				string dir = Application.persistentDataPath;
				string file = Path.Combine(dir, DeviceIdFile);
				if (File.Exists(file))
				{
					string saved = File.ReadAllText(file).Trim();
					if (saved.Length > 0)
						return saved;
				}
				string id = Guid.NewGuid().ToString("N");
				Directory.CreateDirectory(dir);
				File.WriteAllText(file, id);
				return id;
			}
		}

		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

		// megabytes of memory available to this process
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		// nothing is drawn: no graphics device, no video memory
		public static int graphicsMemorySize { get { return 0; } }
		public static UnityEngine.Rendering.GraphicsDeviceType graphicsDeviceType { get { return UnityEngine.Rendering.GraphicsDeviceType.Null; } }

		public static string deviceModel
		{
			get
			{
				const string dmi = "/sys/class/dmi/id/product_name";
				try
				{
					if (File.Exists(dmi))
						return File.ReadAllText(dmi).Trim();
				}
				catch (IOException) { }
				catch (UnauthorizedAccessException) { }
				return RuntimeInformation.OSArchitecture.ToString();
			}
		}

		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }

		// MHz, from /proc/cpuinfo where the machine has one; 0 when unknown
		public static int processorFrequency
		{
			get
			{
				try
				{
					if (File.Exists("/proc/cpuinfo"))
					{
						foreach (string line in File.ReadLines("/proc/cpuinfo"))
						{
							if (line.StartsWith("cpu MHz"))
							{
								double mhz;
								string v = line.Substring(line.IndexOf(':') + 1).Trim();
								if (double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out mhz))
									return (int)mhz;
							}
						}
					}
				}
				catch (IOException) { }
				return 0;
			}
		}
	}

	public static class Handheld
	{
		// The activity indicator is a native spinner; the stand-in shows none, so there is nothing to stop.
		public static void StopActivityIndicator()
		{
		}
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}

	public static class RenderSettings
	{
		static Color _ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Color ambientLight { get { return _ambientLight; } set { _ambientLight = value; } }
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType
	{
		Null = 4
	}
}
