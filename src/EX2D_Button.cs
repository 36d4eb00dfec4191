using UnityEngine;

/// <summary>
/// A sprite button: passes presses to the controller on its CallBackClass object while enabled.
/// </summary>
public class EX2D_Button : MonoBehaviour
{
	public GameObject CallBackClass;

	[SerializeField] private bool m_ButtonEnable = true;

	public bool ButtonEnable
	{
		get { return m_ButtonEnable; }
		set { m_ButtonEnable = value; }
	}

	public void Press()
	{
		CallBackClass.GetComponent<EX2D_GUIController>().OnButtonPressed(this);
	}
}
