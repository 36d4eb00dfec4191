// Small working replacement for the ex2D sprite library: sprites pick a named element of an atlas; nothing is drawn.
using System;
using UnityEngine;

public class exSpriteBase : MonoBehaviour
{
	public Vector2 scale { get; set; } = Vector2.one;
}

public class exSprite : exSpriteBase
{
	[SerializeField] private exAtlas m_Atlas;
	[SerializeField] private int m_Index = -1;

	public exAtlas atlas { get { return m_Atlas; } }
	public int index { get { return m_Index; } }
	public Color color { get; set; } = Color.white;

	public void SetSprite(exAtlas atlas, int index, bool useTextureOffset = false)
	{
		m_Atlas = atlas;
		m_Index = index;
	}
}

public class exSpriteFont : exSpriteBase
{
	public string text { get; set; } = string.Empty;
	public Color topColor { get; set; } = Color.white;
	public Color botColor { get; set; } = Color.white;
}

public class exAtlas : ScriptableObject
{
	[Serializable]
	public class Element
	{
		public string name;
	}

	public Element[] elements = new Element[0];

	/// <summary>-1 when the atlas has no element of that name.</summary>
	public int GetIndexByName(string name) { return Array.FindIndex(elements, e => e.name == name); }
}
