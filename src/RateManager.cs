/*
 * Turns a fill value, raised by AddRate and drained by each ExecRate call, into the player's score
 * multiplier. SetRate moves the multiplier one step when the fill overflows or underflows, then
 * returns the leftover fill.
 */
using UnityEngine;

public class RateManager : Singleton<RateManager>
{
	public Transform m_Gauge;
	public Transform m_RateLabelObject;
	public exSpriteFont m_RateLabel;
	public Transform m_RateUpParticle;

	public float m_Rate;
	public float m_BonusTime;
	// Use this for initialization
	void Start ()
	{
		Reset ();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void Reset ()
	{
		m_Rate = 0.0f;
		m_BonusTime = 0.0f;
		Player.SetScoreRate (1.0f);
		SetRateLabel (1.0f);
		m_Gauge.localScale = Vector3.one;
	}

	public void ExecRate ()
	{
		float deltaTime = Time.deltaTime;

		// Draining pauses while bonus time remains; each multiplier rise sets that time again.
		if (m_BonusTime > 0.0f) {
			m_BonusTime -= deltaTime * Player.GetScoreRate ();
		}
		else {
			// The fill drains by RateDownSpeed/100 per second, times the multiplier, so a higher
			// multiplier empties faster.
			m_Rate = SetRate (m_Rate - (deltaTime / 100.0f) * Player.GetScoreRate () * GameParameter.RateDownSpeed);
		}
	}

	float SetRate (float iRate)
	{
		if (iRate < 0.0f) {
			// Underflow drops the multiplier one level and refills to 1; at multiplier 1 the fill
			// clamps to 0 instead.
			if (Player.GetScoreRate () > 1.0f) {
				Player.AddScoreRate (-1.0f);
				SetRateLabel (Player.GetScoreRate ());
				iRate = 1.0f;
			}
			else {
				Player.SetScoreRate (1.0f);
				SetRateLabel (Player.GetScoreRate ());
				iRate = 0.0f;
			}
		}
		else if (iRate > 1.0f) {
			Player.AddScoreRate (1.0f);
			SetRateLabel (Player.GetScoreRate ());
			iRate -= 1.0f;
			m_BonusTime = GameParameter.BonusTime;

			if (m_RateUpParticle != null) {
				Instantiate (m_RateUpParticle, m_RateLabelObject.position, Quaternion.identity);
			}

		}

		// Scale is 1 - fill, so the gauge shrinks as fill grows.
		m_Gauge.localScale = new Vector3 (1.0f - iRate, 1.0f, 1.0f);

		return iRate;
	}

	public void AddRate ()
	{
		m_Rate = SetRate (m_Rate + GameParameter.AdditionalRate);
	}

	public void SetRateLabel (float iRate) {
		m_RateLabel.text = "x" + Mathf.CeilToInt (iRate);
	}
}
