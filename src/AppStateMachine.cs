using System;
using UnityEngine;

/// <summary>
/// One state component per ApplicationManager.STATE; only the current one is enabled.
/// </summary>
public class AppStateMachine
{
	private static readonly Type[] STATE_TYPES =
	{
		typeof(AppStateMenu),
		typeof(AppStateFortuneTelling),
		typeof(AppStateGame),
		typeof(AppStateMapMenu),
		typeof(AppStateMatching),
		typeof(AppStateModeSelect),
		typeof(AppStateMultiResult),
		typeof(AppStateMultiStart),
		typeof(AppStateRanking),
	};

	private readonly State<ApplicationManager>[] m_States;
	private State<ApplicationManager> m_Current;

	public ApplicationManager.STATE CurrentStateNo { get; private set; }

	public AppStateMachine(GameObject owner)
	{
		m_States = new State<ApplicationManager>[STATE_TYPES.Length];
		for (int i = 0; i < STATE_TYPES.Length; i++)
		{
			m_States[i] = (State<ApplicationManager>)owner.AddComponent(STATE_TYPES[i]);
			m_States[i].enabled = false;
		}
	}

	/// <summary>
	/// Exits the current state and enters the new one.
	/// </summary>
	public void Change(ApplicationManager.STATE state)
	{
		if (m_Current != null)
		{
			m_Current.OnExit();
			m_Current.enabled = false;
		}
		CurrentStateNo = state;
		m_Current = m_States[(int)state];
		m_Current.enabled = true;
		m_Current.OnEnter();
	}
}
