/*
 * Drives the pre-game and time-over banners. Emit hides all three banners and plays the "ready"
 * clip with its sound, PlayStart shows the "start" banner, and FinishStart hides both and enables
 * play on GameController. The time-over banner has a set clip and an out clip, each played only
 * while GameController's m_EnableOver is true, and FinishTimeOver hides it.
 */
using UnityEngine;

public class ReadyController : Singleton<ReadyController>
{
	public GameObject m_Ready = null;
	public GameObject m_Start = null;
	public GameObject m_TimeOver = null;
	
	void Start()
	{
		Reset();
	}
	
	public void Reset()
	{
		m_Ready.SetActive( false );
		m_Start.SetActive( false );
		m_TimeOver.SetActive( false );
	}
	
	public void Emit()
	{
		m_TimeOver.SetActive( false );
		m_Ready.SetActive( false );
		m_Start.SetActive( false );
		PlayReady();
	}
	
	public void PlayReady()
	{
		// A missing object or legacy Animation component returns before the sound plays, so
		// nothing is shown or heard.
		if( m_Ready == null || m_Ready.animation == null )	return;
		
		App.Sound.PlaySE( "EF_READY", -1 );
		
		m_Ready.SetActive( true );
		m_Ready.animation.Play();
	}
	
	public void PlayStart()
	{
		if( m_Start == null || m_Start.animation == null )	return;

		App.Sound.PlaySE( "EF_START", -1 );
		
		m_Start.SetActive( true );
		m_Start.animation.Play();
	}
	
	public void FinishStart()
	{
		m_Ready.SetActive( false );
		m_Start.SetActive( false );
		
		// ゲーム開始。
		GameController.GetInstance().SetEnableGame( true );
	}
	
	public void PlayTimeOverSet()
	{
		if( !GameController.GetInstance().m_EnableOver ) { return; }
		if( m_TimeOver == null || m_TimeOver.animation == null )	return;
		
		m_TimeOver.SetActive( true );
		m_TimeOver.animation.Play( "GameTimeOverSet" );
	}
	
	public void PlayTimeOverOut()
	{
		if( !GameController.GetInstance().m_EnableOver ) { return; }
		if( m_TimeOver == null || m_TimeOver.animation == null )	return;
		
		m_TimeOver.SetActive( true );
		m_TimeOver.animation.Play( "GameTimeOverOut" );
	}
	
	public void FinishTimeOver()
	{
		m_TimeOver.SetActive( false );
	}
}
