/*
 * Repositions the game HUD for single or multiplayer play from template transforms in the scene.
 * Init reads the local positions of the children of the "Single" and "Multi" child objects into
 * one name-keyed dictionary per MODE. SetLayout then moves each HUD transform to the position
 * stored under its own object name. It also scales the puzzle generator by the screen aspect ratio
 * and shows or hides the score, pause and battle elements for the mode.
 */
using UnityEngine;
using System.Collections.Generic;
using Message;

public class GameUILayout : Singleton<GameUILayout>
{
	[SerializeField] private Transform m_PauseButton;
	[SerializeField] private Transform m_PuzzleGenerator;
	[SerializeField] private Transform m_Rate;
	[SerializeField] private Transform m_Score;
	[SerializeField] private Transform m_Time;
	[SerializeField] private Transform m_BG;
	[SerializeField] private Transform m_Battle;
	[SerializeField] private Transform m_Ready;

	public enum MODE
	{
		SINGLE,
		MULTI
	}

	/// <summary>
	/// Index 0 holds SINGLE and index 1 holds MULTI, matching the enum values that GetLocation
	/// casts to an index.
	/// </summary>
	private Dictionary<string, Vector3>[] m_Locations = new Dictionary<string, Vector3>[]{
		new Dictionary<string, Vector3>(),
		new Dictionary<string, Vector3>()
	};

	protected override void Init()
	{
		base.Init();
		
		// The bound of 2 matches the two MODE values; a missing template object leaves that mode's
		// dictionary empty.
		for(int i = 0; i < 2; i++)
		{
			Transform trans = null;
			if(i == 0)
			{
				trans = transform.Find("Single");
			}

			if(i == 1)
			{
				trans = transform.Find("Multi");
			}

			if(trans == null)
				continue;

			foreach(Transform child in trans)
			{
				// Dictionary.Add throws on a repeated key, so child names under each template must
				// be unique.
				m_Locations[i].Add(child.name, child.localPosition);
			}
		}
	}

	public Vector3 GetLocation(MODE mode, string name)
	{
		// A name with no template child throws KeyNotFoundException, so each transform that
		// SetLayout moves needs a same-named child under the template for that mode.
		return m_Locations[(int)mode][name];
	}

	public void SetLayout(MODE mode)
	{
		m_Rate.localPosition = GetLocation(mode, m_Rate.name);
		m_Time.localPosition = GetLocation(mode, m_Time.name);
		m_PuzzleGenerator.localPosition = GetLocation(mode, m_PuzzleGenerator.name);
		m_BG.localPosition = GetLocation(mode, m_BG.name);
		m_Ready.localPosition = GetLocation(mode, m_Ready.name);

		if( GameParameter.IsResolutionGenerator )
		{
			Vector3	tSpriteSize = Property.screen;
			Vector3	scale = Vector3.one;
			float	tWHRate;
		
			// The ratio is clamped between 1 and GeneratorScaleRateMax and scales the puzzle
			// generator. With a 1.2 ratio against the stored screen and a 1.05 maximum, it becomes 1.05.
			tWHRate = (float)Screen.width / Screen.height;
			tWHRate = tWHRate / ( tSpriteSize.x / tSpriteSize.y );
			if( tWHRate <1.0f )
				tWHRate = 1;
			if( tWHRate > GameParameter.GeneratorScaleRateMax )
				tWHRate = GameParameter.GeneratorScaleRateMax;
			// Vector3.one times the ratio, so x, y and z all get the same scale.
			m_PuzzleGenerator.localScale = scale * tWHRate;
		}

		switch(mode)
		{
		case MODE.SINGLE:
			// In single play the battle display is hidden, and only the pause button and score are
			// positioned and shown.
			m_Battle.gameObject.SetActive(false);
			m_PauseButton.localPosition = GetLocation(mode, m_PauseButton.name);
			m_PauseButton.gameObject.SetActive(true);

			m_Score.localPosition = GetLocation(mode, m_Score.name);
			m_Score.gameObject.SetActive(true);
			
			break;

		case MODE.MULTI:
			// In multiplayer only the battle display is positioned; the pause button and score are
			// hidden and keep their old positions.
			m_Battle.localPosition = GetLocation(mode, m_Battle.name);
			m_Battle.gameObject.SetActive(true);

			m_PauseButton.gameObject.SetActive(false);
			m_Score.gameObject.SetActive(false);

			break;
		}
	}
}
