// The one scene builder of every edition: fills the serialized fields of a scene's components as the Unity scene holds
// them, each part where the code looks for it. Rules, in order, for an empty field:
// - a string is "" and an array or list empty, a [Serializable] class made with its defaults (as Unity's deserializer gives);
// - a reference that the code tests for null (x != null, x == null, x?.) stays null: the scene left it empty;
// - art is blank; a field of a type that the scene holds once (Hold, HoldUnder) is that one, matched by its exact type;
// - the scene's controls (engines, views, elements, screens, ...) are never made as a part: the editions build them;
// - a prefab (a field named ...prefab...) is an inactive template under the templates object;
// - else the part is the owner's own: the owner's child named after the field (exact case), made if missing; nested under
//   another part where the code walks them as a chain (Nested); on the object of a sibling part whose type requires it
//   or that it requires ([RequireComponent]: the code reads it with GetComponent there); every component of a new object
//   (those added through [RequireComponent] too) is filled the same way, breadth first, to a depth;
// - what the code finds under a part by hierarchy (GetComponentInChildren) is made there (FoundInChildren).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Player
{
	public class SceneBuilder
	{
		const int MaxDepth = 6;
		readonly Transform templates;
		readonly Dictionary<Type, Component> held = new Dictionary<Type, Component>();
		readonly HashSet<Component> sharing = new HashSet<Component>();
		readonly HashSet<Component> sharedParts = new HashSet<Component>();
		readonly Queue<(Component, int)> queue = new Queue<(Component, int)>();
		readonly HashSet<Component> seen = new HashSet<Component>();

		public SceneBuilder(Transform templates)
		{
			this.templates = templates;
		}

		// the scene's one component of its type: the fields of its type refer to it
		public SceneBuilder Hold(params Component[] parts)
		{
			foreach (Component c in parts) held[c.GetType()] = c;
			return this;
		}

		// the components under root (the first of each type), as the scene's own
		public SceneBuilder HoldUnder(GameObject root)
		{
			foreach (Component c in root.GetComponentsInChildren<Component>(true))
				if (!(c is Transform) && !held.ContainsKey(c.GetType())) held[c.GetType()] = c;
			return this;
		}

		// fills the components and their parts; the parts of a sharing component that are of the project's types are the
		// scene's one of their type for the rest (the older edition's UI and Control: its views refer to their parts)
		public void Fill(IEnumerable<Component> components, bool share = false)
		{
			foreach (Component c in components)
			{
				if (c == null) continue;
				if (share) sharing.Add(c);
				Enqueue(c, 0);
				// and what [RequireComponent] added beside it
				foreach (Component beside in c.GetComponents<Component>())
					if (Requires(c.GetType(), beside.GetType()) && !(beside is Transform)) Enqueue(beside, 0);
			}
			while (queue.Count > 0)
			{
				(Component c, int depth) = queue.Dequeue();
				FillFields(c, c, depth);
			}
		}

		public void Fill(params Component[] components) { Fill((IEnumerable<Component>)components); }

		void Enqueue(Component c, int depth)
		{
			if (c != null && !(c is Transform) && seen.Add(c)) queue.Enqueue((c, depth));
		}

		void FillFields(object target, Component owner, int depth)
		{
			for (Type type = target.GetType(); type != null && type != typeof(object) && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Placeholders.Serialized(field)) continue;
					object value = field.GetValue(target);
					if (value != null && !(value is UnityEngine.Object) && Plain(value.GetType()) && depth < MaxDepth) FillFields(value, owner, depth + 1);
					if (value is UnityEngine.Object uo ? uo != null : value != null) continue;
					object made = Make(target, field, owner, depth);
					if (made != null) field.SetValue(target, made);
				}
		}

		// a [Serializable] class that Unity's serializer writes inline
		internal static bool Plain(Type t)
		{
			return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.IsSerializable || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t)) && t.GetConstructor(Type.EmptyTypes) != null;
		}

		object Make(object target, FieldInfo field, Component owner, int depth)
		{
			Type t = field.FieldType;
			if (t == typeof(string)) return "";
			if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (!typeof(UnityEngine.Object).IsAssignableFrom(t))
			{
				if (!Plain(t) || depth >= MaxDepth) return null;
				object o = Activator.CreateInstance(t);
				FillFields(o, owner, depth + 1);
				return o;
			}
			// a prefab is an asset that the scene names: always there (the topics' prefabs are read through other classes)
			bool prefab = field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
			if (!prefab && !Needed.Contains(target.GetType().Name + "." + field.Name) && Code.TestsForNull(target.GetType(), field)) return null;
			UnityEngine.Object art = Placeholders.Art(t);
			if (art != null) return art;
			if (typeof(ScriptableObject).IsAssignableFrom(t)) return t.IsAbstract ? null : ScriptableObject.CreateInstance(t);
			Component found;
			// (a sharing component's own parts are its own: two fields of one type are two parts)
			if (!prefab && held.TryGetValue(t, out found) && !(sharing.Contains(owner) && sharedParts.Contains(found))) return found;
			if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) return null;
			Type concrete = Concrete(t);
			if (concrete == null || depth >= MaxDepth) return null;
			// a part refers to the control that holds it (a view's parts to their view); no other control is made here
			if (Control(concrete))
			{
				for (Transform p = target == owner ? owner.transform : null; p != null; p = p.parent)
					if (p.GetComponent(concrete) != null) return p.GetComponent(concrete);
				return null;
			}
			if (prefab) return Template(owner, field.Name, concrete, depth);

			// on a sibling part's object, where the code reads one beside the other
			Component beside = Beside(owner, concrete);
			if (beside != null) return beside;
			Transform parent = owner.transform;
			string chain;
			if (Nested.TryGetValue(field.DeclaringType.Name + "." + field.Name, out chain))
			{
				FieldInfo of = field.DeclaringType.GetField(chain, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				object before = of != null ? of.GetValue(owner) : null;
				if (before is Component bc && bc != null) parent = bc.transform;
				else if (before is GameObject bg && bg != null) parent = bg.transform;
			}
			Transform holder = parent.Find(field.Name) ?? NewChild(parent, field.Name, concrete);
			if (concrete == typeof(GameObject))
			{
				// a quad it draws with: a blank mesh and material
				if (field.Name.StartsWith("quad") && holder.GetComponent<MeshFilter>() == null) Placeholders.Quad(holder.gameObject);
				return holder.gameObject;
			}
			if (concrete == typeof(Transform)) return holder;
			if (concrete == typeof(RectTransform)) return holder as RectTransform ?? holder.gameObject.AddComponent<RectTransform>();
			Component part = holder.GetComponent(concrete) ?? holder.gameObject.AddComponent(concrete);
			if (part == null) return null;
			Type companion;
			if (Companions.TryGetValue(concrete, out companion) && part.GetComponent(companion) == null) part.gameObject.AddComponent(companion);
			Found(part, field);
			// an element made as a part has an id of its own (the builder's choice: its owner's and its field's names)
			if (part is DrariFen.Element element && string.IsNullOrEmpty(element.id)) element.id = owner.name + "_" + field.Name;
			if (sharing.Contains(owner) && !held.ContainsKey(concrete) && Own(concrete))
			{
				held[concrete] = part;
				sharedParts.Add(part);
			}
			EnqueueObject(part.gameObject, depth + 1);
			return part;
		}

		// the owner's own component, where the owner requires this type; or a sibling part (a component in another field of
		// the owner) whose object holds or requires it
		Component Beside(Component owner, Type t)
		{
			if (typeof(Transform).IsAssignableFrom(t)) return null; // a required rect only makes its object a UI one
			if (Requires(owner.GetType(), t)) return owner.GetComponent(t);
			for (Type type = owner.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Component sibling = f.GetValue(owner) as Component;
					if (sibling == null || sibling == owner || sibling.gameObject == owner.gameObject || sibling is Transform) continue; // a rect is no part's host
					if (Requires(sibling.GetType(), t)) return sibling.GetComponent(t);
					if (Requires(t, sibling.GetType())) return sibling.GetComponent(t) ?? sibling.gameObject.AddComponent(t);
				}
			return null;
		}

		static bool Requires(Type type, Type required)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (r != null && r == required) return true;
			return false;
		}

		// a prefab of a UI part is a UI object too
		object Template(Component owner, string name, Type t, int depth)
		{
			GameObject go = new GameObject(name);
			if (owner.transform is RectTransform) go.AddComponent<RectTransform>();
			// a template stays out of the loop: itself inactive, or active under an inactive holder (its copies come out active)
			if (templates.gameObject.activeSelf) go.SetActive(false);
			go.transform.SetParent(templates, false);
			if (t == typeof(RectTransform) || typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(t)) go.AddComponent<RectTransform>();
			if (t == typeof(GameObject)) return go;
			if (t == typeof(Transform) || t == typeof(RectTransform)) return go.transform;
			// a topic prefab is a text: its component reads the TextMeshPro beside it
			if (typeof(DrariFen.ViewAddons.ScreenTopics.ElementTopic).IsAssignableFrom(t)) go.AddComponent<TMPro.TextMeshPro>();
			Component part = go.AddComponent(t);
			EnqueueObject(go, depth + 1);
			return part;
		}

		// every component of the object, those that [RequireComponent] added too
		void EnqueueObject(GameObject go, int depth)
		{
			foreach (Component c in go.GetComponents<Component>())
				if (c.GetType().Namespace != "UnityEngine") Enqueue(c, depth);
		}

		Transform NewChild(Transform parent, string name, Type t)
		{
			GameObject go = new GameObject(name);
			if (parent is RectTransform || typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(t) || t == typeof(RectTransform)) go.AddComponent<RectTransform>();
			go.transform.SetParent(parent, false);
			go.layer = parent.gameObject.layer;
			return go.transform;
		}

		// what the code finds by hierarchy under a part: the text of a button (ViewsList.GenerateTopicText,
		// Options_System's language and resolution buttons, ControlUI_Popup_Button), made as a child "Text"
		static readonly Dictionary<string, Type> FoundInChildren = new Dictionary<string, Type>
		{
			{ "ViewsList.*", typeof(TMPro.TextMeshProUGUI) },
			{ "Options_System.ButtonLanguage", typeof(TMPro.TextMeshProUGUI) },
			{ "Options_System.ButtonResolution", typeof(TMPro.TextMeshProUGUI) },
			{ "ControlUI_Popup_Button", typeof(TMPro.TextMeshProUGUI) },
		};

		// the values that the scene held, where the code needs one: the intro's welcome lines are the texts that it types out
		// letter by letter (SSS3UIScreen_Intro.UpdateWelcomeTextShow), then it fades in its prompt to run; no data file holds
		// them, the words are the fields' names (the builder's choice)
		static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
		{
			{ "SSS3UIScreen_Intro.fieldWelcomeHolder", "Welcome" },
			{ "SSS3UIScreen_Intro.fieldToTheSolarSystemHolder", "to the Solar System" },
			{ "SSS3UIScreen_Intro.fieldClickToRun", "Click to run" },
			{ "SSS3UIScreen_Intro.fieldTapToStart", "Tap to start" },
		};

		void Found(Component part, FieldInfo field)
		{
			string owner = field.DeclaringType.Name;
			Type t;
			if ((FoundInChildren.TryGetValue(owner + "." + field.Name, out t) || FoundInChildren.TryGetValue(owner + ".*", out t) && field.FieldType == typeof(DrariFen.UI.UIButton))
				&& part.GetComponentsInChildren(t, true).Length == 0)
				NewChild(part.transform, "Text", t).gameObject.AddComponent(t);
			if (FoundInChildren.TryGetValue(part.GetType().Name, out t) && part.GetComponentsInChildren(t, true).Length == 0)
				NewChild(part.transform, "Text", t).gameObject.AddComponent(t);
			string text;
			if (Texts.TryGetValue(owner + "." + field.Name, out text) && part is TMPro.TMP_Text tmp) tmp.text = text;
			// a button that the code reads held down (x.down) reports it: the scene enabled its down state
			if (part is DrariFen.UI.UIButton button && Code.ReadsDown(field)) button.enableDown = true;
		}

		// the parts that the code tests for null and that a job needs: a click on the intro ends it (the user's way in); the
		// planet menu's star and Messier pages show the star's table, the object's name and image
		static readonly HashSet<string> Needed = new HashSet<string>
		{
			"SSS3UIScreen_Intro.backgroundCloser",
			"ContentStarEncyclopedia.starTable",
			"ContentMessier.fieldName",
			"MessierListButton.image",
		};

		// the components that a part's object holds beside it in the scene, where the part asks for them
		static readonly Dictionary<Type, Type> Companions = new Dictionary<Type, Type>
		{
			{ typeof(ControlUI_Zoombar_TopicList), typeof(UnityEngine.UI.VerticalLayoutGroup) },
		};

		// the parts of ViewNightsky that it walks as a chain (ViewNightsky.cs:378-402): the observer on the body, turned to
		// its latitude and longitude, offset to its ground, and the orbit motion (with its finder, whose ground is its parent)
		static readonly Dictionary<string, string> Nested = new Dictionary<string, string>
		{
			{ "ViewNightsky.observerTopoRotation", "observerGeo" },
			{ "ViewNightsky.observerTopoRotationAndOffset", "observerTopoRotation" },
			{ "ViewNightsky.orbitMotion", "observerTopoRotationAndOffset" },
			// the view select list's button: each topic is part of its button, shown and hidden with it
			{ "Button.topicMain", "buttonMain" },
			{ "Button.topicSub", "buttonSub" },
		};

		// a stand-in's type for an abstract one
		static Type Concrete(Type t)
		{
			if (!t.IsAbstract) return t;
			if (t == typeof(UnityEngine.UI.Graphic) || t == typeof(UnityEngine.UI.MaskableGraphic)) return typeof(UnityEngine.UI.Image);
			if (t == typeof(TMPro.TMP_Text)) return typeof(TMPro.TextMeshProUGUI);
			if (t == typeof(UnityEngine.UI.Selectable)) return typeof(UnityEngine.UI.Button);
			return null;
		}

		// the scene's controls, never made as a part: the editions build them where they are
		static bool Control(Type t)
		{
			return typeof(DrariFen.Engine).IsAssignableFrom(t) || typeof(DrariFen.View).IsAssignableFrom(t) || t == typeof(DrariFen.Element)
				|| typeof(DrariFen.Body).IsAssignableFrom(t) || typeof(DrariFen.SchematicAsteroidField).IsAssignableFrom(t) || typeof(DrariFen.DeepSpace.DSO).IsAssignableFrom(t)
				|| typeof(DrariFen.ElementGroup).IsAssignableFrom(t) || typeof(DrariFen.ProxyElement).IsAssignableFrom(t)
				|| typeof(DrariFen.ViewAddons.ViewAddon).IsAssignableFrom(t) || typeof(DrariFen.SSS3.UI.SSS3UIControl).IsAssignableFrom(t)
				|| typeof(DrariFen.SSS3.UI.Screens.SSS3UIScreen).IsAssignableFrom(t) || typeof(DrariFen.VR.UI.VRUIControl).IsAssignableFrom(t)
				|| typeof(DrariFen.VR.UI.Screens.VRUIScreen).IsAssignableFrom(t)
				|| typeof(SolarBody).IsAssignableFrom(t) || typeof(CalcOrbital).IsAssignableFrom(t) || typeof(ViewConstruct).IsAssignableFrom(t)
				|| t == typeof(global::Control) || t == typeof(ControlSSS3) || t == typeof(ControlUI)
				|| t == typeof(UnityEngine.EventSystems.EventSystem) || t == typeof(Canvas);
		}

		// the project's own types (not the stand-ins')
		static bool Own(Type t)
		{
			string ns = t.Namespace ?? "";
			return !(ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro"));
		}

		// what the code says of a field, read from the project's sources (the files that declare the owner's class and its bases)
		static class Code
		{
			static Dictionary<string, List<string>> files;
			static readonly Dictionary<(Type, FieldInfo), bool> nullTested = new Dictionary<(Type, FieldInfo), bool>();

			static List<string> Of(Type type)
			{
				if (files == null)
				{
					files = new Dictionary<string, List<string>>();
					string src = Path.GetDirectoryName(Application.dataPath);
					if (Directory.Exists(src))
						foreach (string file in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
						{
							string text = File.ReadAllText(file);
							foreach (Match m in Regex.Matches(text, @"\b(?:class|struct)\s+(\w+)"))
							{
								List<string> list;
								if (!files.TryGetValue(m.Groups[1].Value, out list)) files[m.Groups[1].Value] = list = new List<string>();
								if (!list.Contains(text)) list.Add(text);
							}
						}
				}
				string name = type.Name;
				int tick = name.IndexOf('`');
				if (tick >= 0) name = name.Substring(0, tick);
				List<string> found;
				return files.TryGetValue(name, out found) ? found : new List<string>();
			}

			static bool Says(FieldInfo field, string pattern)
			{
				foreach (string text in Of(field.DeclaringType))
					if (Regex.IsMatch(text, pattern)) return true;
				return false;
			}

			// the code of the owner's class and its bases tests the field for null, and each line there that reaches through it
			// (x.y, other.x.y, x[i]) has such a test on it or in the few lines before (the field is optional: the scene may
			// leave it empty)
			public static bool TestsForNull(Type ownerType, FieldInfo field)
			{
				bool tested;
				if (nullTested.TryGetValue((ownerType, field), out tested)) return tested;
				string n = Regex.Escape(field.Name);
				Regex test = new Regex(@"\b" + n + @"\s*(?:!=|==)\s*null\b|\bnull\s*(?:!=|==)\s*(?:this\.)?" + n + @"\b|\b" + n + @"\s*\?\.");
				Regex reach = new Regex(@"(?<!\w)" + n + @"\s*(?:\.|\[)");
				tested = false;
				List<string> texts = new List<string>();
				for (Type t = ownerType; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (string text in Of(t)) if (!texts.Contains(text)) texts.Add(text);
				foreach (string text in texts) tested |= test.IsMatch(text);
				foreach (string text in texts)
				{
					if (!tested) break;
					string[] lines = text.Split('\n');
					for (int i = 0; i < lines.Length && tested; i++)
					{
						if (!reach.IsMatch(lines[i]) || test.IsMatch(lines[i])) continue;
						bool guarded = false;
						for (int j = Math.Max(0, i - 6); j < i && !guarded; j++) guarded = test.IsMatch(lines[j]);
						tested = guarded;
					}
				}
				nullTested[(ownerType, field)] = tested;
				return tested;
			}

			public static bool ReadsDown(FieldInfo field)
			{
				return Says(field, @"\b" + Regex.Escape(field.Name) + @"\.down\b");
			}
		}
	}
}
