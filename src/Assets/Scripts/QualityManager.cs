/*
 * Picks a quality tier and an optional lower render resolution from device RAM once a main camera
 * is active, then announces the tier. Awake logs hardware details, caps the frame rate and keeps
 * this object across scene loads. The Start coroutine waits for an active Camera.main, then
 * DetermineQuality calls SetQuality and may call AndroidSetResolution. SetQuality stores the tier
 * in Setting and broadcasts it.
 */
using System.Collections;
using System.Text;
using UnityEngine;

namespace TALNETRO
{

	public class QualityManager : Singleton<QualityManager>
	{

		/// <summary>
		/// AndroidSetResolution reads only the y component of these vectors, as the target width.
		/// </summary>
		[SerializeField] private Vector2 highResolution;
		[SerializeField] private Vector2 mediumResolution;
		[SerializeField] private Vector2 lowResolution;
		[SerializeField] private bool adjustResolution = true;
		[SerializeField] private QualitySetting editorLevel;

		public QualitySetting Setting { get; private set; }
		public int TargetFramerate { get { return 30; } }
		public Vector2 HighResolution { get { return highResolution; } }
		public Vector2 MediumResolution { get { return mediumResolution; } }
		public Vector2 LowResolution { get { return lowResolution; } }

		protected override void Awake()
		{
			base.Awake();

			PrintDeviceSpecs();

			Application.targetFrameRate = TargetFramerate;

			DontDestroyOnLoad(gameObject);
		}

		private IEnumerator Start()
		{
			// Yields one frame per pass until a main camera exists and is active in the hierarchy.
			while (Camera.main == null || (Camera.main != null && !Camera.main.gameObject.activeInHierarchy))
			{
				yield return null;
			}

			DetermineQuality();

			// Unity applies Screen.SetResolution only after the current frame, so waiting one
			// frame lets the log show the new size.
			yield return null;

			Debug.LogFormat("Final Resolution: {0}x{1}", Screen.width, Screen.height);
		}

		private void PrintDeviceSpecs()
		{
			StringBuilder specs = new StringBuilder();

			specs.AppendFormat("OS: {0}", SystemInfo.operatingSystem);
			specs.AppendFormat(",RAM: {0}", SystemInfo.systemMemorySize);
			specs.AppendFormat(",VRAM: {0}", SystemInfo.graphicsMemorySize);
			specs.AppendFormat(",Model: {0}", SystemInfo.deviceModel);
			specs.AppendFormat(",Device Name: {0}", SystemInfo.deviceName);
			specs.AppendFormat(",Type: {0}", SystemInfo.deviceType);
			specs.AppendFormat(",CPU Cores: {0}", SystemInfo.processorCount);
			specs.AppendFormat(",CPU Freq: {0}", SystemInfo.processorFrequency);
			specs.AppendFormat(",GPU Type: {0}", SystemInfo.graphicsDeviceType);

			Debug.Log(specs.ToString());
		}

		private void DetermineQuality()
		{
			AndroidDetermineQuality();
		}

		private void iOSSetResolution(Vector2 res)
		{
			int screenWidth = Mathf.RoundToInt(res.x);
			// Height is the camera aspect times res.x. The change is applied only if both values
			// are below the current screen size.
			int screenHeight = Mathf.RoundToInt(Camera.main.aspect * res.x);

			Debug.LogFormat("Target Resolution: {0}x{1}", screenWidth, screenHeight);

			if (screenWidth < Screen.width && screenHeight < Screen.height)
			{
				Screen.SetResolution(screenWidth, screenHeight, true);
			}
		}

		private void AndroidDetermineQuality()
		{
			QualitySetting setting;
			Vector2 resolution;

			// systemMemorySize is in MB. At 2048 or less the tier is LOW, from 2049 to 3072 it is
			// MEDIUM, and above that HIGH. For example, 3000 gives MEDIUM.
			if (SystemInfo.systemMemorySize <= 2048)
			{
				setting = QualitySetting.LOW;
				resolution = LowResolution;
			}
			else if (SystemInfo.systemMemorySize <= 3072)
			{
				setting = QualitySetting.MEDIUM;
				resolution = MediumResolution;
			}
			else
			{
				setting = QualitySetting.HIGH;
				resolution = HighResolution;
			}

			SetQuality(setting);

			if (adjustResolution)
			{
				AndroidSetResolution(resolution);
			}
		}

		private void AndroidSetResolution(Vector2 res)
		{
			// Example: on a 1080x2340 screen with res.y 720, the aspect is about 2.167, giving
			// 720x1560. Both are smaller than the screen, so it is applied. This only scales down.
			float aspect = (float)Screen.height / (float)Screen.width;

			int screenWidth = Mathf.RoundToInt(res.y);
			int screenHeight = Mathf.RoundToInt(aspect * res.y);

			Debug.LogFormat("Target Resolution: {0}x{1}", screenWidth, screenHeight);

			if (screenWidth < Screen.width && screenHeight < Screen.height)
			{
				Screen.SetResolution(screenWidth, screenHeight, true);
			}
		}

		private void SetQuality(QualitySetting qualityLevel)
		{
			Setting = qualityLevel;

			// Setting is assigned first, so listeners that read it during the broadcast see the
			// new tier.
			Messenger.Broadcast<QualitySetting>("OnSetQuality", qualityLevel);

			Debug.LogFormat("Quality Setting: {0}", qualityLevel);
		}

	}

}
