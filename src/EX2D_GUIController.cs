using UnityEngine;

/// <summary>
/// Turns a mouse press on a sprite button into OnButtonPressed, and the back key into OnEscape.
/// </summary>
public class EX2D_GUIController : MonoBehaviour
{
	/// <summary>
	/// The camera that shows the buttons.
	/// </summary>
	[SerializeField] private Camera m_Camera;

	public bool ControllerEnabled { get; set; }

	public bool BackKeyEnabled { get; set; }

	public virtual void OnButtonPressed(EX2D_Button button)
	{
	}

	public virtual void OnEscape()
	{
	}

	private void Update()
	{
		if (ControllerEnabled && Input.GetMouseButtonDown(0))
		{
			RaycastHit hit;
			Ray ray = new Ray(m_Camera.ScreenToWorldPoint(Input.mousePosition) + Vector3.back * 1000f, Vector3.forward);
			if (Physics.Raycast(ray, out hit, 2000f, -1))
			{
				EX2D_Button button = hit.collider.GetComponent<EX2D_Button>();
				if (button != null && button.ButtonEnable)
				{
					button.Press();
				}
			}
		}
		if (BackKeyEnabled && Input.GetKeyDown(KeyCode.Escape))
		{
			OnEscape();
		}
	}
}
