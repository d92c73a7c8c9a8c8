// The start: does the part of the Unity player that loads the app's single scene and runs its frames,
// and speaks a plain text protocol on stdin/stdout (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			GameServer.Server server = null;
			if (args.Length > 0 && args[0] == "server")
			{
				// The game-server stand-in alone, for several app runs to share: until end of input.
				server = GameServer.Server.Start(args.Length > 1 ? int.Parse(args[1]) : 0);
				Console.WriteLine(server.Url);
				while (Console.ReadLine() != null) { }
				server.Stop();
				return 0;
			}
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TALNETRO_SERVER")))
			{
				server = GameServer.Server.Start();
				Environment.SetEnvironmentVariable("TALNETRO_SERVER", server.Url);
			}

			HostScene.Build();
			Settle(1f);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0)
					continue;
				if (line == "quit")
					break;
				Console.WriteLine("== " + line);
				string reply = Run(line);
				if (reply != null)
				{
					Console.WriteLine(reply + "\n");
					continue;
				}
				Settle(1f);
				Console.WriteLine(Show() + "\n");
			}
			EngineLoop.SendApplicationPause(true);
			if (server != null)
				server.Stop();
			return 0;
		}

		// Runs one command; returns an error text, or null when the command ran.
		public static string Run(string line)
		{
			string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			string name = parts.Length > 1 ? parts[1] : "";
			string value = parts.Length > 2 ? parts[2] : "";
			switch (parts[0])
			{
			case "click":
				Selectable target = FindActive<Selectable>(name, s => s is Button || s is Toggle);
				if (target == null)
					return "no active button or toggle: " + name;
				if (!target.interactable)
					return "not interactable: " + name;
				((IPointerClickHandler)target).OnPointerClick(new PointerEventData(EventSystem.current));
				return null;
			case "type":
				InputField input = FindActive<InputField>(name, null);
				if (input == null)
					return "no active input field: " + name;
				input.SimulateType(value);
				return null;
			case "slide":
				Slider slider = FindActive<Slider>(name, null);
				if (slider == null)
					return "no active slider: " + name;
				float slid;
				if (!float.TryParse(value, CultureInfo.InvariantCulture, out slid))
					return "not a number: " + value;
				slider.value = slid;
				return null;
			case "tap":
				if (name.Length == 0)
				{
					Input.SimulateTap(new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f));
					return null;
				}
				MonoBehaviour touched = FindActive<MonoBehaviour>(name, m => m is IPointerDownHandler || m is IPointerUpHandler);
				if (touched == null)
					return "no active object that takes touches: " + name;
				int count = 1;
				if (value.Length > 0 && !int.TryParse(value, out count))
					return "not a count: " + value;
				for (int i = count; i > 0; i--)
				{
					PointerEventData touch = new PointerEventData(EventSystem.current);
					if (touched is IPointerDownHandler)
						((IPointerDownHandler)touched).OnPointerDown(touch);
					if (touched is IPointerUpHandler)
						((IPointerUpHandler)touched).OnPointerUp(touch);
					EngineLoop.RunFor(0.1f);
				}
				return null;
			case "wait":
				float seconds;
				if (!float.TryParse(name, CultureInfo.InvariantCulture, out seconds))
					return "not a number of seconds: " + name;
				EngineLoop.RunFor(seconds);
				return null;
			case "pause":
				EngineLoop.SendApplicationPause(true);
				return null;
			case "resume":
				EngineLoop.SendApplicationPause(false);
				return null;
			case "screen":
				return null;
			default:
				return "commands: click <name> | type <name> <text> | slide <name> <value> | tap [<name> [<count>]] | wait <seconds> | pause | resume | screen | quit";
			}
		}

		// Runs frames until no web request is in flight and at least that much game time has passed, also since the
		// last request ended (what its answer starts, e.g. the next panel, gets time to happen).
		public static void Settle(float seconds)
		{
			float end = Time.time + seconds;
			int guard = 0;
			while ((Time.time < end || EngineLoop.PendingRequests > 0) && guard++ < 30 * 120)
			{
				if (EngineLoop.PendingRequests > 0)
					end = Math.Max(end, Time.time + 1f);
				EngineLoop.Frame();
			}
		}

		static T FindActive<T>(string name, Func<T, bool> filter) where T : Component
		{
			T found = null;
			foreach (T c in Active<T>())
			{
				if (filter != null && !filter(c))
					continue;
				if (c.gameObject.name == name || Path(c.transform).EndsWith("/" + name))
					found = c;
			}
			return found;
		}

		static IEnumerable<T> Active<T>() where T : Component
		{
			foreach (GameObject go in EngineLoop.AllGameObjects.ToList())
			{
				if (go == null || !go.activeInHierarchy)
					continue;
				foreach (T c in go.GetComponents<T>())
				{
					Behaviour b = c as Behaviour;
					if (b == null || b.enabled)
						yield return c;
				}
			}
		}

		static string Path(Transform t)
		{
			return t.parent == null ? "/" + t.name : Path(t.parent) + "/" + t.name;
		}

		// How many of the URLs the app opened were shown already.
		static int _shownURLs;

		// What a person would see: the panel, the popup, every active control and text, and the URLs opened since the last screen.
		public static string Show()
		{
			var sb = new System.Text.StringBuilder();
			sb.AppendLine("panel: " + PanelManager.Instance.type);
			if (ForegroundManager.Instance.isPopupShow)
				sb.AppendLine("popup: open");
			foreach (Selectable s in Active<Selectable>())
			{
				if (s is Button)
					sb.AppendLine("button " + s.name + (s.interactable ? "" : " (off)"));
				else if (s is Toggle)
					sb.AppendLine("toggle " + s.name + " " + (((Toggle)s).isOn ? "on" : "off"));
				else if (s is Slider)
					sb.AppendLine("slider " + s.name + " " + ((Slider)s).value.ToString(CultureInfo.InvariantCulture));
				else if (s is InputField)
					sb.AppendLine("input " + s.name + " \"" + ((InputField)s).text + "\"");
			}
			foreach (Text t in Active<Text>())
			{
				if (!string.IsNullOrEmpty(t.text))
					sb.AppendLine("text " + t.name + ": " + t.text.Replace("\n", " | "));
			}
			foreach (TextMesh t in Active<TextMesh>())
			{
				if (!string.IsNullOrEmpty(t.text))
					sb.AppendLine("text " + t.name + ": " + t.text.Replace("\n", " | "));
			}
			for (; _shownURLs < Application.OpenedURLs.Count; _shownURLs++)
				sb.AppendLine("url " + Application.OpenedURLs[_shownURLs]);
			return sb.ToString().TrimEnd();
		}
	}
}
