/*
 * Plays a versus intro as a flipbook of child frames. Awake collects the frames under "anim",
 * hides them, sorts them by name, and records each side's cat sprites and the authored positions
 * of the small smokes. SetKind stores each side's clamped avatar kind. Play starts IE_PlayAnim,
 * which rewrites the cat sprites to those kinds and then steps through the frames while a tween
 * grows, spreads and fades the smoke. The coroutine stops the sound and runs the callback only
 * after both the last frame and the smoke fade are done.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using Random = UnityEngine.Random;
using Object  = UnityEngine.Object;

using UnityEngine;

public class BattlePanel : MonoBehaviour
{
	#region Property

	private Transform m_CacheTrans;

	#endregion

	#region Field

	[SerializeField]
	private exSprite 			m_FadeSmoke;

	[SerializeField]
	private exSprite[] 			m_FadeSmallSmokes;

	/// <summary>
	/// Authored local positions of the small smokes, captured in Awake; they become the targets the
	/// smokes spread out to.
	/// </summary>
	private Vector3[]			m_SmokeEndPositions;

	private List<GameObject>	m_Frames = new List<GameObject>();

	/// <summary>
	/// Cat sprites per side, gathered from every frame: index 0 holds children named 00_neko and
	/// index 1 holds those named 01_neko.
	/// </summary>
	private List<exSprite>[]	m_Nekos  = new List<exSprite>[] {
		new List<exSprite>(), new List<exSprite>()
	};

	/// <summary>
	/// Avatar kind for each side, with the player at 0 and the rival at 1; ApplyKind reads it when
	/// the animation starts.
	/// </summary>
	private int[]				m_PlayerIndices = new int[2];

	#endregion

	#region MonoBehaviour

	private void Awake()
	{
		m_CacheTrans = transform;

		var animRoot = m_CacheTrans.Find("anim");
		foreach (Transform tr in animRoot)
		{
			tr.gameObject.SetActive(false);

			m_Frames.Add(tr.gameObject);

			for (int i = 0; i < 2; i++)
			{
				// A frame may hold a cat for either side. A missing node or sprite skips only that
				// side for that frame.
				var node = tr.Find(i.ToString("D2") + "_neko");

				if (node == null)
				{
					continue;
				}

				var neko = node.GetComponent<exSprite>();

				if (neko == null)
				{
					continue;
				}

				m_Nekos[i].Add(neko);
			}
		}

		// order frames by ascending order

		m_Frames.Sort((a, b) => {
			// Names alone decide playback order, so frame names must sort in the intended
			// sequence.
			return a.name.CompareTo(b.name);
		});

		// save sugoku chiisai smoke end positions

		m_SmokeEndPositions = new Vector3[m_FadeSmallSmokes.Length];

		for (int i = 0; i < m_FadeSmallSmokes.Length; i++)
		{
			m_SmokeEndPositions[i] = m_FadeSmallSmokes[i].transform.localPosition;
		}

	}

	#endregion

	// change cat class
	public void SetKind(PlayerModel player, PlayerModel rival)
	{
		// An out-of-range avatar index falls back to the nearest valid kind, between 0 and
		// AvatarKindLength - 1.
		m_PlayerIndices[0] = Mathf.Clamp(player.avatarIndex, 0, GameParameter.AvatarKindLength - 1);
		m_PlayerIndices[1] = Mathf.Clamp(rival.avatarIndex, 0, GameParameter.AvatarKindLength - 1);
	}

	// change cat class
	private void ApplyKind()
	{
		for (int i = 0; i < 2; i++)
		{
			int idx = m_PlayerIndices[i];

			foreach (var neko in m_Nekos[i])
			{
				// The kind is read from the sprite currently shown, so the shift is relative and
				// repeated plays still land on the stored avatar.
				var  name  = neko.atlas.elements[neko.index].name;
				var  match = Regex.Match(name, "vs_cat_(\\d)_\\d\\d");

				if (match.Success == false)
				{
					continue;
				}

				int kind = int.Parse(match.Groups[1].Value);

				// The code steps 5 atlas elements per kind. A sprite named vs_cat_1_03 at index 20
				// with idx 3 moves to 20 + (3 - 1) * 5 = 30.
				neko.SetSprite(neko.atlas, neko.index + (idx - kind) * 5);
			}
		}
	}

	/// <summary>
	/// Play the animation
	/// </summary>
	/// <param name="callback"></param>
	public void Play(Action callback = null)
	{
		StartCoroutine(IE_PlayAnim(callback));
	}

	public System.Collections.IEnumerator IE_PlayAnim(Action callback = null)
	{
		// Runs before any frame shows, so SetKind must be called before Play for new avatars to
		// appear.
		ApplyKind();

		foreach (var frame in m_Frames)
		{
			frame.SetActive(false);
		}

		m_FadeSmoke.gameObject.SetActive(false);
		// White restores full alpha, because the previous run's fade left the smokes transparent.
		m_FadeSmoke.color = Color.white;

		foreach (var fadeSmallSmoke in m_FadeSmallSmokes)
		{
			fadeSmallSmoke.gameObject.SetActive(false);
			fadeSmallSmoke.color = Color.white;
		}

		// POKO
		var SEHandle = App.Sound.PlaySE("POKO", 1f, 0f, false);

		// Seconds each frame stays visible: with 20 frames the flipbook lasts 2 seconds.
		float fps = 0.1f;
		int prev = 0;
		int index = 0;
		int count = m_Frames.Count;
		// Incremented only when the fade tween completes; the wait loop after the frames polls it.
		int seq = 0;

		// smoke fade

		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 0f, "to", 1f, "delay", 1f, "time", 0.2f
			, "onstart", (Action<float>)((v) => {
				m_FadeSmoke.gameObject.SetActive(true);
                foreach (var fadeSmallSmoke in m_FadeSmallSmokes)
                {
                    fadeSmallSmoke.gameObject.SetActive(true);
                }
            })
            // とても近く大きな煙が風に飛ばされるような演出を追加
            // （目の前にデカイ煙が1つ現れてそれが左右に拡散する感じ）
        	// それに合わせて、小さい煙がもくもくしてるとろで、2,3煙が飛ばされる演出
			, "onupdate", (Action<float>)((v) => {
				// Scale grows from 0.25 at v = 0 to 5 at v = 1.
				m_FadeSmoke.scale = Vector2.one * (0.05f + 0.95f * v) * 5;

				// 画面全体を多い隠す勢いで大きくなり

                for(int i=0; i<m_FadeSmallSmokes.Length; ++i)
                {
                var fadeSmallSmoke = m_FadeSmallSmokes[i];
                // Each small smoke starts at the centre on its own depth and slides out to its
                // saved position as v reaches 1.
                var endPosition    = m_SmokeEndPositions[i];

				// 左右に散っていく

				fadeSmallSmoke.transform.localPosition = Vector3.Lerp(
					Vector3.forward * endPosition.z, endPosition, v
				);
                }
			})
            // もくもくした小さな煙のじゅうじゅうが終わり、あたまらへんを隠して終わる
			, "oncomplete", (Action<float>)((v) => {

				// 画面全体にわずかに残っている煙が最後消えて終わる

				iTween.ValueTo(this.gameObject, iTween.Hash(
					"from", 1f, "to", 0f, "time", .4f
					, "onupdate", (Action<float>)((v2) => {
						m_FadeSmoke.color = new Color(1, 1, 1, 1 * v2);

                        foreach (var fadeSmallSmoke in m_FadeSmallSmokes)
                        {
                            fadeSmallSmoke.color = new Color(1, 1, 1, 1 * v2);
                        }
					})
					, "oncomplete", (Action<float>)((v2) => {
						++seq;
					})
				));
			})
		));

		for (; index < count; ++index)
		{
			// On the first pass prev and index are both 0, so frame 0 is hidden and then shown
			// again.
			m_Frames[prev].SetActive(false);
			m_Frames[index].SetActive(true);

			yield return new WaitForSeconds(fps);

			prev = index;
		}

		m_Frames[prev].SetActive(false);

		while (true)
		{
			// The smoke finishes about 1.6 seconds after start: a 1 second delay, 0.2 seconds of
			// growth and a 0.4 second fade. This loop covers that when the frames end sooner.
			yield return new WaitForEndOfFrame();

			if (seq > 0)
			{
				break;
			}
		}

		// The sound plays until both the frames and the fade have finished.
		App.Sound.StopSE(SEHandle);

		// animation end and play call back

		if (callback != null)
		{
			callback();
		}
	}
}
