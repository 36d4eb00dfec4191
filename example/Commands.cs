using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start's typed commands: frames, clicks, touches, drags, keys, web view messages and the screen as text.
/// </summary>
public class Commands
{
	public const float FRAME = 1f / 30f;

	/// <summary>
	/// Frames keep to real time, so that network replies arrive as they would.
	/// </summary>
	public bool Paced;

	public bool Quit;

	public void Run(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#"))
		{
			return;
		}
		string[] parts = line.Split(new[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		switch (parts[0])
		{
			case "wait": Frames((int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / FRAME)); break;
			case "click": Click(arg); break;
			case "type": Type(arg); break;
			case "touch": Touch(arg); break;
			case "drag": Drag(arg.Split(' ').Select(int.Parse).ToArray()); break;
			case "key": Input.PressKey(KeyCode.Escape); Frames(2); break;
			case "webview": WebView(arg); break;
			case "show": Console.Write(Show()); break;
			case "quit": Quit = true; break;
			default: Console.WriteLine("error: unknown command " + parts[0]); break;
		}
	}

	public void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Step(FRAME);
			if (Paced)
			{
				Thread.Sleep((int)(FRAME * 1000));
			}
		}
	}

	/// <summary>
	/// The one active object with a behaviour or a collider whose hierarchy path ends with the path (a copy's
	/// "(Clone)" may be left out), not under a disabled UIPanel, as `show` shows; among several, the one on the screen.
	/// </summary>
	public static GameObject Find(string path)
	{
		List<GameObject> found = Engine.AllObjects().Where(go => go.activeInHierarchy && (go.GetComponent<Behaviour>() != null || go.GetComponent<Collider>() != null)
			&& Matches(go.transform, path) && !Hidden(go.transform)).ToList();
		if (found.Count > 1)
		{
			Vector3 centre = GameObject.Find("UI Root (2D)/Anchor Center").transform.position;
			found = found.Where(go => OnScreen(go.transform.position - centre)).ToList();
		}
		if (found.Count != 1)
		{
			Console.WriteLine(found.Count == 0 ? "error: no active " + path : "error: more than one " + path);
			return null;
		}
		return found[0];
	}

	/// <summary>
	/// Whether the object or one of its parents is a disabled UIPanel, whose widgets are not drawn.
	/// </summary>
	private static bool Hidden(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			UIPanel panel = t.GetComponent<UIPanel>();
			if (panel != null && !panel.enabled)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Whether the hierarchy path ends with the path; a copy's "(Clone)" may be left out.
	/// </summary>
	private static bool Matches(Transform t, string path)
	{
		string[] parts = path.Split('/');
		for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
		{
			if (t == null || t.name != parts[i] && t.name != parts[i] + "(Clone)")
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// An NGUI click: nothing when the object's collider is disabled.
	/// </summary>
	private void Click(string path)
	{
		GameObject go = Find(path);
		if (go == null)
		{
			return;
		}
		Collider collider = go.GetComponent<Collider>();
		if (collider != null && !collider.enabled)
		{
			Console.WriteLine("disabled: " + path);
			return;
		}
		go.SendMessage("OnClick");
		Frames(1);
	}

	/// <summary>
	/// The shortest path that names a text field; the rest is the text.
	/// </summary>
	private void Type(string arg)
	{
		for (int i = arg.IndexOf(' '); i > 0; i = arg.IndexOf(' ', i + 1))
		{
			UIInput input = Engine.AllObjects().Where(go => go.activeInHierarchy && Matches(go.transform, arg.Substring(0, i)))
				.Select(go => go.GetComponent<UIInput>()).FirstOrDefault(c => c != null);
			if (input != null)
			{
				input.text = arg.Substring(i + 1);
				return;
			}
		}
		Console.WriteLine("error: no text field in " + arg);
	}

	public static Vector3 CellPoint(int cell)
	{
		PuzzleGenerator generator = PuzzleGenerator.GetInstance();
		return ScreenPoint(generator.transform.TransformPoint(generator.GetPuzzleLocalPos(cell)));
	}

	private static Vector3 ScreenPoint(Vector3 world)
	{
		return GameController.GetInstance().m_GameUICamera.WorldToScreenPoint(world);
	}

	private void Touch(string arg)
	{
		Vector3 point;
		if (arg.StartsWith("cell "))
		{
			point = CellPoint(int.Parse(arg.Substring(5)));
		}
		else
		{
			GameObject go = Find(arg);
			if (go == null)
			{
				return;
			}
			point = ScreenPoint(go.transform.position);
		}
		Input.SetMouse(point, true);
		Frames(2);
		Input.SetMouse(point, false);
		Frames(2);
	}

	/// <summary>
	/// Press on the first cell, move through the others a few frames each, release on the last.
	/// </summary>
	private void Drag(int[] cells)
	{
		foreach (int cell in cells)
		{
			Input.SetMouse(CellPoint(cell), true);
			Frames(3);
		}
		Input.SetMouse(CellPoint(cells[cells.Length - 1]), false);
		Frames(2);
	}

	private void WebView(string text)
	{
		WebViewObject view = Engine.AllObjects().Select(go => go.GetComponent<WebViewObject>()).FirstOrDefault(v => v != null && v.Visible);
		if (view == null)
		{
			Console.WriteLine("error: no web view");
			return;
		}
		view.PageMessage(text);
		Frames(1);
	}

	/// <summary>
	/// The screen as text: the state, the open panels with their visible buttons, labels and sprites, the web
	/// views, and the game.
	/// </summary>
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("state " + App.State.CurrentStateNo);
		Transform center = GameObject.Find("UI Root (2D)/Anchor Center").transform;
		foreach (Transform panel in center)
		{
			if (panel.gameObject.activeInHierarchy && panel.GetComponent<UIController>() != null)
			{
				sb.AppendLine("panel " + panel.name);
				Widgets(panel, center.position, sb);
			}
		}
		foreach (WebViewObject view in Engine.AllObjects().Select(go => go.GetComponent<WebViewObject>()).Where(v => v != null))
		{
			sb.AppendLine("webview " + view.Url + " margins " + view.Margins);
		}
		GameController controller = GameController.GetInstance();
		if (controller.m_PanelGame.activeInHierarchy)
		{
			ReadyController ready = ReadyController.GetInstance();
			string cues = string.Join(" ", new[] { ready.m_Ready, ready.m_Start, ready.m_TimeOver }.Where(c => c.activeSelf).Select(c => c.name));
			sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "game time {0:F1} score {1} rate x{2} cues {3}", TimeManager.GetInstance().m_Timer, Player.GetScore(), Player.GetScoreRate(), cues));
			Board("board", PuzzleGenerator.GetInstance().m_PuzzleList.Select(i => new KeyValuePair<int, PuzzleKind>(i.GetIndex(), i.m_Kind)), sb);
			if (WipeController.GetInstance() != null && WipeController.GetInstance().gameObject.activeInHierarchy)
			{
				Board("rival board", WipeController.GetInstance().m_PuzzleList.Select(i => new KeyValuePair<int, PuzzleKind>(i.GetIndex(), i.m_Kind)), sb);
			}
		}
		return sb.ToString();
	}

	private static void Widgets(Transform t, Vector3 centre, StringBuilder sb)
	{
		foreach (Transform child in t)
		{
			UIPanel hidden = child.GetComponent<UIPanel>();
			if (!child.gameObject.activeSelf || hidden != null && !hidden.enabled)
			{
				continue;
			}
			string text = child.GetComponent<UILabel>()?.text ?? child.GetComponent<UISprite>()?.spriteName ?? child.GetComponent<UIInput>()?.text ?? child.GetComponent<TextMesh>()?.text;
			UITexture texture = child.GetComponent<UITexture>();
			if (texture != null && texture.mainTexture != null)
			{
				text = "texture " + texture.mainTexture.width + "x" + texture.mainTexture.height;
			}
			string name = child.GetComponent<UIButtonMessage>() != null ? "[" + child.name + "]" : child.name;
			if ((!string.IsNullOrEmpty(text) || name.StartsWith("[")) && OnScreen(child.position - centre))
			{
				sb.AppendLine("  " + name + (string.IsNullOrEmpty(text) ? string.Empty : ": " + text));
			}
			Widgets(child, centre, sb);
		}
	}

	private static bool OnScreen(Vector3 p)
	{
		return Math.Abs(p.x) <= UnityEngine.Screen.width / 2 + 1 && Math.Abs(p.y) <= UnityEngine.Screen.height / 2 + 1;
	}

	/// <summary>
	/// Rows of kind names, the top row first; "." for a cell without a panel.
	/// </summary>
	private static void Board(string title, IEnumerable<KeyValuePair<int, PuzzleKind>> cells, StringBuilder sb)
	{
		Dictionary<int, PuzzleKind> kinds = new Dictionary<int, PuzzleKind>();
		foreach (KeyValuePair<int, PuzzleKind> cell in cells)
		{
			kinds[cell.Key] = cell.Value;
		}
		if (kinds.Count == 0)
		{
			return;
		}
		sb.AppendLine(title);
		for (int row = 6; row >= 0; row--)
		{
			PuzzleKind kind;
			sb.AppendLine("  " + string.Join(" ", Enumerable.Range(row * 7, 7).Select(i => kinds.TryGetValue(i, out kind) ? kind.ToString() : ".")));
		}
	}
}
