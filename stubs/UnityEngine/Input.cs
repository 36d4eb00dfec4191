// Stand-in for the engine's time, input, camera and physics (UnityEngine): mouse input only, an orthographic camera,
// and rays along +z that hit box colliders.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }

		internal static void Advance(float dt) { deltaTime = dt; time += dt; }
		internal static void Reset() { deltaTime = 0f; time = 0f; }
	}

	/// <summary>Mouse and keys as the start sets them; button and key edges last one frame.</summary>
	public static class Input
	{
		private static bool s_Held;
		private static bool s_WasHeld;
		private static bool s_Down;
		private static bool s_Up;
		private static readonly List<KeyCode> s_PendingKeys = new List<KeyCode>();
		private static readonly List<KeyCode> s_Keys = new List<KeyCode>();

		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get { return 0; } }

		public static Touch GetTouch(int index) { return new Touch(); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }
		public static bool GetButton(string buttonName) { return buttonName == "Fire1" && s_Held; }
		public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Keys.Contains(key); }

		/// <summary>Moves the mouse and sets the left button; the start and the tests call it.</summary>
		public static void SetMouse(Vector3 position, bool held)
		{
			mousePosition = position;
			s_Held = held;
		}

		/// <summary>A key pressed and released within the next frame.</summary>
		public static void PressKey(KeyCode key) { s_PendingKeys.Add(key); }

		internal static void BeginFrame()
		{
			s_Down = s_Held && !s_WasHeld;
			s_Up = !s_Held && s_WasHeld;
			s_WasHeld = s_Held;
			s_Keys.Clear();
			s_Keys.AddRange(s_PendingKeys);
			s_PendingKeys.Clear();
		}

		internal static void Reset()
		{
			s_Held = s_WasHeld = s_Down = s_Up = false;
			s_PendingKeys.Clear();
			s_Keys.Clear();
		}
	}

	public static class Screen
	{
		/// <summary>Set by the start.</summary>
		public static int width { get; set; } = 480;
		public static int height { get; set; } = 800;
	}

	/// <summary>Orthographic: the screen centre is the camera position, one unit per pixel when orthographicSize is half the screen height.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 400f;

		public CameraClearFlags clearFlags { get; set; }

		private float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x - Screen.width / 2f) * UnitsPerPixel, c.y + (position.y - Screen.height / 2f) * UnitsPerPixel, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3((position.x - c.x) / UnitsPerPixel + Screen.width / 2f, (position.y - c.y) / UnitsPerPixel + Screen.height / 2f, position.z - c.z);
		}
	}

	public class Collider : Component
	{
		[SerializeField] private bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>Whether the point's x and y lie in the box's world rectangle.</summary>
		internal bool Contains(Vector3 point)
		{
			Vector3 c = transform.TransformPoint(center);
			Vector3 s = Vector3.Scale(transform.lossyScale, size);
			return Mathf.Abs(point.x - c.x) <= Mathf.Abs(s.x) / 2f && Mathf.Abs(point.y - c.y) <= Mathf.Abs(s.y) / 2f;
		}
	}

	public static class Physics
	{
		/// <summary>The nearest enabled box on an active object of a masked layer under the ray's x and y.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = float.MaxValue;
			foreach (GameObject go in Engine.AllObjects())
			{
				BoxCollider box = go.GetComponent<BoxCollider>();
				if (box == null || !box.enabled || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0 || !box.Contains(ray.origin)) { continue; }
				float z = box.transform.TransformPoint(box.center).z;
				if (z < best)
				{
					best = z;
					hitInfo.collider = box;
				}
			}
			return hitInfo.collider != null;
		}
	}
}
