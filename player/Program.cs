// The start: builds in code what a scene of the chosen edition would hold, then runs the player loop
// and takes a user's hands and eyes from standard input, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class Program
	{
		// edition → the host's start of its scene
		public static readonly Dictionary<string, Action> Editions = new Dictionary<string, Action>
		{
			{ "sss3", () => Sss3Scene.Start() },
			{ "vr", () => VrScene.Start(DrariFen.ProjectSwitcher.Project.VR) },
			{ "vrorbiter", () => VrScene.Start(DrariFen.ProjectSwitcher.Project.VROrbiter) },
			{ "proxy", () => ProxyScene.Start() },
			{ "legacy", () => LegacyScene.Start() },
		};

		public static int Main(string[] args)
		{
			string edition = args.Length > 0 ? args[0] : "sss3";
			Action build;
			if (!Editions.TryGetValue(edition, out build))
			{
				Console.Error.WriteLine("unknown edition '" + edition + "': one of " + string.Join(", ", Editions.Keys));
				return 2;
			}
			build();
			Run(Console.In, Console.Out);
			return 0;
		}

		// runs the commands of a user: frames N, click PATH, type PATH TEXT, key NAME, print PATH
		public static void Run(TextReader input, TextWriter output)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				string[] words = line.Split(new[] { ' ' }, 2);
				string rest = words.Length > 1 ? words[1].Trim() : "";
				try
				{
					switch (words[0])
					{
						case "frames": PlayerLoop.Frames(int.Parse(rest, CultureInfo.InvariantCulture)); break;
						case "click": Click(Find(rest)); break;
						case "type":
							int space = rest.IndexOf(' ');
							Type(Find(space < 0 ? rest : rest.Substring(0, space)), space < 0 ? "" : rest.Substring(space + 1));
							break;
						case "key": Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); PlayerLoop.Frame(); break;
						case "print": output.WriteLine(Print(Find(rest))); break;
						default: output.WriteLine("unknown command: " + words[0]); break;
					}
				}
				catch (Exception e) when (e is ArgumentException || e is FormatException || e is KeyNotFoundException)
				{
					output.WriteLine("error: " + e.Message);
				}
			}
		}

		// the object at a hierarchy path such as "Canvas/Menu/Button", active or not
		public static GameObject Find(string path)
		{
			string[] parts = path.Split(new[] { '/' }, 2);
			foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
			{
				if (root.name != parts[0]) continue;
				if (parts.Length == 1) return root;
				Transform child = root.transform.Find(parts[1]);
				if (child != null) return child.gameObject;
			}
			throw new KeyNotFoundException("no object at " + path);
		}

		// pointer down, up and click on the object, through the event system
		public static void Click(GameObject target)
		{
			PointerEventData data = new PointerEventData(EventSystem.current);
			data.position = data.pressPosition = Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(target.transform.position) : Vector2.zero;
			data.pointerPress = target;
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			PlayerLoop.Frame();
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
			PlayerLoop.Frame();
		}

		// text into the input field on the object, as typed: its text is set, then its end of edit is sent
		public static void Type(GameObject target, string text)
		{
			foreach (Component component in target.GetComponents<Component>())
			{
				PropertyInfo field = component.GetType().GetProperty("text", typeof(string));
				FieldInfo endEdit = component.GetType().GetField("onEndEdit");
				if (field == null || endEdit == null) continue;
				field.SetValue(component, text);
				object onEndEdit = endEdit.GetValue(component);
				onEndEdit.GetType().GetMethod("Invoke", new[] { typeof(string) }).Invoke(onEndEdit, new object[] { text });
				PlayerLoop.Frame();
				return;
			}
			throw new ArgumentException("no input field at " + target.name);
		}

		// the object's active state, position and the texts under it
		public static string Print(GameObject target)
		{
			List<string> texts = new List<string>();
			foreach (Component component in target.GetComponentsInChildren<Component>(true))
			{
				PropertyInfo text = component.GetType().GetProperty("text", typeof(string));
				if (text != null && component.gameObject.activeInHierarchy)
				{
					string value = (string)text.GetValue(component);
					if (!string.IsNullOrEmpty(value)) texts.Add(value);
				}
			}
			Vector3 p = target.transform.position;
			return string.Format(CultureInfo.InvariantCulture, "{0} active={1} position=({2:0.###}, {3:0.###}, {4:0.###}) texts=[{5}]",
				target.name, target.activeInHierarchy, p.x, p.y, p.z, string.Join(" | ", texts));
		}
	}
}
