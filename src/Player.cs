/*
 * Keeps one running score, score rate and last honor on a singleton, and shows every score change
 * on ScoreLabel. The instance AddScore scales the amount by the rate, stores it through SetScore,
 * which refreshes the label, and then calls RateManager's AddRate.
 */
using UnityEngine;
using enums;

public class Player : Singleton<Player> {

	public float m_Score;	// スコア
	public string m_LastHonor;	// 前回の称号
	public float m_ScoreRate = 1f;	// スコア加算率

	void Start() {
		Reset();
	}

	void Update() {
	}

	// リセット
	public void Reset() {
		m_Score = 0;
		m_ScoreRate = 1f;
		ScoreLabel.GetInstance().SetScore(0);
	}

	// スコア設定
	public static void SetScore(float iScore) {
		Player.GetInstance().m_Score = iScore;
		ScoreLabel.GetInstance().SetScore(Player.GetScore());
	}

	// スコア加算
	public static void AddScore(int iScore)
	{
		// The int amount is cast so the call picks the float instance overload and goes through
		// the same rate scaling.
		Player.GetInstance().AddScore((float)iScore); 
	}

	// スコア加算
	public void AddScore(float iScore)
	{
		// Example: a score of 10 at rate 1.5 plus 4 gives 16.
		SetScore(m_Score + iScore * m_ScoreRate);

		RateManager.GetInstance().AddRate();
	}

	// スコア取得
	public static int GetScore()
	{
		// The score is rounded up, so 10.2 reads as 11.
		return Mathf.CeilToInt(Player.GetInstance().m_Score);
	}

	// スコア加算率取得

	public static float GetScoreRate()
	{
		return Player.GetInstance().m_ScoreRate;
	}

	// スコア加算率設定
	public static void SetScoreRate(float iRate)
	{
		Player.GetInstance().m_ScoreRate = iRate; 
	}

	// スコア加算率追加
	public static void AddScoreRate(float iRate)
	{
		SetScoreRate(Player.GetInstance().m_ScoreRate + iRate);
	}

	// 前回の称号
	public static string LastHonor
	{
		get { return GetInstance().m_LastHonor; }
		set { GetInstance().m_LastHonor = value; }
	}
}
