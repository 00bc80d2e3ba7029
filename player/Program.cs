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

		// runs the commands of a user: frames N, click PATH, type PATH TEXT, key NAME, print PATH, and the mouse: pointer X Y,
		// click X Y, drag X1 Y1 X2 Y2, scroll D, hold PATH N; until the input ends or the program quits
		public static void Run(TextReader input, TextWriter output)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				string[] words = line.Split(new[] { ' ' }, 2);
				string rest = words.Length > 1 ? words[1].Trim() : "";
				string[] args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				try
				{
					switch (words[0])
					{
						case "frames": PlayerLoop.Frames((int)Number(rest)); break;
						case "click":
							if (args.Length == 2 && float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)) Click(new Vector2(x, Number(args[1])));
							else Click(Find(rest));
							break;
						case "type":
							int space = rest.IndexOf(' ');
							Type(Find(space < 0 ? rest : rest.Substring(0, space)), space < 0 ? "" : rest.Substring(space + 1));
							break;
						case "key":
							if (!Enum.TryParse(rest, true, out KeyCode key)) throw new PlayerError("no key " + rest);
							Input.SetKeyDown(key);
							PlayerLoop.Frame();
							break;
						case "print": output.WriteLine(Print(Find(rest))); break;
						case "pointer": Input.mousePosition = Point(args, 0); PlayerLoop.Frame(); break;
						case "drag": Drag(Point(args, 0), Point(args, 2)); break;
						case "scroll": Input.mouseScrollDelta = new Vector2(0f, Number(rest)); PlayerLoop.Frame(); break;
						case "hold":
							int last = rest.LastIndexOf(' ');
							if (last < 0) throw new PlayerError("hold PATH N");
							Hold(Find(rest.Substring(0, last)), (int)Number(rest.Substring(last + 1)));
							break;
						default: output.WriteLine("unknown command: " + words[0]); break;
					}
				}
				catch (PlayerError e)
				{
					output.WriteLine("error: " + e.Message);
				}
				catch (Exception e)
				{
					// the project's own exception: logged with its place, as any other
					Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
				}
				// the program quit (Application.Quit): the player says so and ends
				if (PlayerLoop.hasQuit)
				{
					output.WriteLine("quit");
					return;
				}
			}
		}

		// an error of the player's own (no object at a path, a bad number), not of the project
		public class PlayerError : Exception
		{
			public PlayerError(string message) : base(message) { }
		}

		static float Number(string text)
		{
			if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) throw new PlayerError("not a number: '" + text + "'");
			return value;
		}

		static Vector2 Point(string[] args, int index)
		{
			if (args.Length < index + 2) throw new PlayerError("a point needs X Y");
			return new Vector2(Number(args[index]), Number(args[index + 1]));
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
			throw new PlayerError("no object at " + path);
		}

		// the object's point on the screen: for a UI object (under a canvas) the centre of its rect (or its parent's), else
		// where the camera that draws its layer (the one drawn last) sees it
		public static Vector2 ScreenPoint(GameObject target)
		{
			if (IsUI(target))
			{
				Transform t = target.transform;
				while (!(t is RectTransform) && t.parent != null) t = t.parent;
				Rect r = t is RectTransform rect ? RectTransformUtility.ScreenRect(rect) : new Rect();
				return new Vector2(r.x + r.width / 2f, r.y + r.height / 2f);
			}
			Camera camera = null;
			foreach (Camera c in Camera.allCameras)
				if ((c.cullingMask & (1 << target.layer)) != 0 && (camera == null || c.depth > camera.depth)) camera = c;
			return camera != null ? (Vector2)camera.WorldToScreenPoint(target.transform.position) : Vector2.zero;
		}

		static bool IsUI(GameObject target) => target.GetComponentInParent<Canvas>(true) != null;

		// a click on the object: the pointer over it, the mouse button pressed for a frame, then released
		public static void Click(GameObject target) => Hold(target, 1);

		// the pointer over the object (a UI object is under it whatever covers it: the host aims at it), the mouse button
		// held down for the frames, then released
		public static void Hold(GameObject target, int frames)
		{
			EventSystem.hostTarget = IsUI(target) ? target : null;
			Input.mousePosition = ScreenPoint(target);
			try
			{
				Input.SetMouseButton(0, true);
				PlayerLoop.Frames(Math.Max(1, frames));
				Input.SetMouseButton(0, false);
				PlayerLoop.Frame();
			}
			finally { EventSystem.hostTarget = null; }
		}

		// a click at a screen point
		public static void Click(Vector2 point)
		{
			Input.mousePosition = point;
			Input.SetMouseButton(0, true);
			PlayerLoop.Frame();
			Input.SetMouseButton(0, false);
			PlayerLoop.Frame();
		}

		// press at one point, move to the other over a few frames, release
		public static void Drag(Vector2 from, Vector2 to)
		{
			const int Steps = 10; // the player's choice: a drag of ten frames
			Input.mousePosition = from;
			Input.SetMouseButton(0, true);
			PlayerLoop.Frame();
			for (int i = 1; i <= Steps; i++)
			{
				Input.mousePosition = Vector2.Lerp(from, to, i / (float)Steps);
				PlayerLoop.Frame();
			}
			Input.SetMouseButton(0, false);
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
			throw new PlayerError("no input field at " + target.name);
		}

		// the object's active state, position, point on the screen and the texts under it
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
			Vector2 s = ScreenPoint(target);
			return string.Format(CultureInfo.InvariantCulture, "{0} active={1} position=({2:0.###}, {3:0.###}, {4:0.###}) screen=({5:0}, {6:0}) texts=[{7}]",
				target.name, target.activeInHierarchy, p.x, p.y, p.z, s.x, s.y, string.Join(" | ", texts));
		}
	}
}
