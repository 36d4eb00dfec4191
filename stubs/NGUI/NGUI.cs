// Small working replacement for the NGUI user interface library: the widgets, button messages, grid, scale tween and
// tools the game calls. Nothing is drawn; the start prints labels and sprite names.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color { get; set; } = Color.white;

	protected virtual void Awake()
	{
	}
}

public class UILabel : UIWidget
{
	public string text { get; set; }
}

public class UISprite : UIWidget
{
	public string spriteName { get; set; }
}

public class UISlicedSprite : UISprite
{
}

public class UIFilledSprite : UISprite
{
	public float alpha { get; set; }
}

public class UITexture : UIWidget
{
	public Texture mainTexture { get; set; }
}

public class UIPanel : MonoBehaviour
{
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 800;
}

public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
}

/// <summary>A text field; the start types into it.</summary>
public class UIInput : MonoBehaviour
{
	public string text { get; set; } = string.Empty;
}

/// <summary>On a click, sends functionName with its own object as the argument to target, or to itself.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	private void OnClick()
	{
		if (enabled && !string.IsNullOrEmpty(functionName))
		{
			(target != null ? target : gameObject).SendMessage(functionName, gameObject);
		}
	}
}

/// <summary>Lays its active children out along x, cellWidth apart.</summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf) { child.localPosition = new Vector3(cellWidth * i++, 0f, child.localPosition.z); }
		}
	}
}

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, PingPong }

	public Style style;
	public float duration = 1f;
	private float m_Time;

	protected abstract void Sample(float factor);

	private void Update()
	{
		m_Time += Time.deltaTime;
		float factor = m_Time / duration;
		if (style == Style.Once && factor >= 1f)
		{
			factor = 1f;
			enabled = false;
		}
		else if (style == Style.PingPong)
		{
			factor %= 2f;
			if (factor > 1f) { factor = 2f - factor; }
		}
		Sample(factor);
	}

	protected void Restart(float seconds)
	{
		duration = seconds;
		m_Time = 0f;
		enabled = true;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = go.GetComponent<TweenScale>() ?? go.AddComponent<TweenScale>();
		tween.from = go.transform.localScale;
		tween.to = scale;
		tween.Restart(duration);
		return tween;
	}
}

public class AnimatedAlpha : MonoBehaviour
{
	public float alpha = 1f;
}

public static class NGUITools
{
	/// <summary>A copy of the prefab under the parent, at its origin, on its layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }

	public static void SetActiveChildren(GameObject go, bool state)
	{
		foreach (Transform child in go.transform) { SetActive(child.gameObject, state); }
	}
}
