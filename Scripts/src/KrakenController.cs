/*
 * Plays a scripted scene: a ship bobs on waves until the idle phase ends, then a kraken rises, its
 * tentacles grab, the ship is pulled down and the whole group fades out. Setup resets every part
 * through ResetAll, which starts AnimationRoutine. The idle flag links the two: the routine bobs
 * while idle is true, and CheckRange or the Space key clear it. Start must run before Setup,
 * because ResetAll writes to the CanvasGroup that Start caches.
 */
using System.Collections;
using UnityEngine;

public class KrakenController : zfMonoBehaviourSingleton<KrakenController>
{
	private void Start()
	{
		this.group = base.GetComponent<CanvasGroup>();
	}

	public void Setup()
	{
		this.ResetAll();
	}

	/// <summary>
	/// Ends idle only when the given point, in this RectTransform's anchored coordinates, is
	/// strictly closer than minRange. With the default 500, a point 300 units away triggers it and
	/// one exactly 500 away does not. The call is ignored outside the idle phase.
	/// </summary>
	public void CheckRange(Vector2 position)
	{
		if (this.idle)
		{
			RectTransform rect = base.GetComponent<RectTransform>();
			if ((rect.anchoredPosition - position).magnitude < this.minRange)
			{
				this.idle = false;
			}
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			this.idle = false;
		}
	}

	private void ResetAll()
	{
		this.group.alpha = 1f;
		this.ship.anchoredPosition = Vector2.up * -155f;
		this.ship.localEulerAngles = Vector3.zero;
		this.waves.anchoredPosition = Vector2.up * -270f;
		this.pull.anchoredPosition = Vector2.zero;
		this.kraken_back.anchoredPosition = Vector2.up * -260f;
		this.kraken_front.anchoredPosition = Vector2.up * -140f;
		this.arm_left.anchoredPosition = new Vector2(-156f, -77f);
		// Moves the tentacles back under kraken_back, undoing the reparenting done in the grab
		// phase.
		this.tentacle_left.SetParent(this.kraken_back);
		this.tentacle_left.anchoredPosition = new Vector2(-318f, 25f);
		this.arm_right.anchoredPosition = new Vector2(198f, -98f);
		this.tentacle_right.SetParent(this.kraken_back);
		this.tentacle_right.anchoredPosition = new Vector2(240f, 38f);
		// The routine starts only when idle is false. It sets idle to true before its first yield,
		// so calling Setup again while the ship is still bobbing does not start a second copy.
		if (!this.idle)
		{
			base.StartCoroutine(this.AnimationRoutine());
		}
	}

	private IEnumerator AnimationRoutine()
	{
		float shipAnglesIn = 5f;
		float shipAnglesOut = -5f;
		Vector2 shipPosIn = Vector2.up * -170f;
		Vector2 shipPosOut = Vector2.up * -155f;
		Vector2 wavesPosIn = new Vector2(-15f, -270f);
		Vector2 wavesPosOut = new Vector2(15f, -270f);
		bool isOut = true;
		float timer = 0f;
		this.idle = true;
		while (this.idle)
		{
			// The current half-swing always finishes before idle is checked again, so the kraken
			// appears up to about one second after idle clears.
			while (timer < 1f)
			{
				timer += Time.deltaTime;
				this.waves.anchoredPosition = Vector2.Lerp(wavesPosIn, wavesPosOut, (!isOut) ? (1f - timer) : timer);
				this.ship.anchoredPosition = Vector2.Lerp(shipPosIn, shipPosOut, (!isOut) ? (1f - timer) : timer);
				this.ship.localEulerAngles = Vector3.forward * Mathf.Lerp(shipAnglesIn, shipAnglesOut, (!isOut) ? (1f - timer) : timer);
				yield return null;
			}
			isOut = !isOut;
			timer = 0f;
		}
		float krakenTimer = 0f;
		Vector2 krakenBackPosIn = Vector2.up * -260f;
		Vector2 krakenBackPosOut = Vector2.zero;
		Vector2 krakenFrontPosIn = Vector2.up * -140f;
		Vector2 krakenFrontPosOut = Vector2.zero;
		// The kraken rise takes about 1.33 s. Timer keeps advancing here, so the waves and ship
		// continue their swing without a jump.
		while (krakenTimer < 1f)
		{
			krakenTimer += Time.deltaTime * 0.75f;
			timer += Time.deltaTime;
			this.waves.anchoredPosition = Vector2.Lerp(wavesPosIn, wavesPosOut, (!isOut) ? (1f - timer) : timer);
			this.ship.anchoredPosition = Vector2.Lerp(shipPosIn, shipPosOut, (!isOut) ? (1f - timer) : timer);
			this.ship.localEulerAngles = Vector3.forward * Mathf.Lerp(shipAnglesIn, shipAnglesOut, (!isOut) ? (1f - timer) : timer);
			this.kraken_back.anchoredPosition = Vector2.Lerp(krakenBackPosIn, krakenBackPosOut, krakenTimer);
			// The front layer moves only in the second half of the rise: krakenTimer 0.5 gives 0,
			// 0.75 gives 0.5 and 1 gives 1.
			this.kraken_front.anchoredPosition = Vector2.Lerp(krakenFrontPosIn, krakenFrontPosOut, Mathf.Clamp(krakenTimer * 2f - 1f, 0f, 1f));
			if (timer >= 1f)
			{
				isOut = !isOut;
				timer = 0f;
			}
			yield return null;
		}
		krakenTimer = 0f;
		// The tentacles now follow kraken_front, and the In positions below repeat the values that
		// ResetAll set under kraken_back.
		this.tentacle_left.SetParent(this.kraken_front);
		this.tentacle_right.SetParent(this.kraken_front);
		Vector2 tentLeftIn = new Vector2(-318f, 25f);
		Vector2 tentLeftOut = new Vector2(-318f, -78f);
		Vector2 armLeftIn = new Vector2(-156f, -77f);
		Vector2 armLeftOut = new Vector2(-156f, -177f);
		Vector2 tentRightIn = new Vector2(240f, 38f);
		Vector2 tentRightOut = new Vector2(240f, -92f);
		Vector2 armRightIn = new Vector2(198f, -98f);
		Vector2 armRightOut = new Vector2(198f, -227f);
		while (krakenTimer < 1f)
		{
			// The grab lasts one second. The ship is no longer updated and holds its last pose.
			krakenTimer += Time.deltaTime;
			timer += Time.deltaTime;
			this.waves.anchoredPosition = Vector2.Lerp(wavesPosIn, wavesPosOut, (!isOut) ? (1f - timer) : timer);
			this.tentacle_left.anchoredPosition = Vector2.Lerp(tentLeftIn, tentLeftOut, krakenTimer);
			this.arm_left.anchoredPosition = Vector2.Lerp(armLeftIn, armLeftOut, krakenTimer);
			this.tentacle_right.anchoredPosition = Vector2.Lerp(tentRightIn, tentRightOut, krakenTimer);
			this.arm_right.anchoredPosition = Vector2.Lerp(armRightIn, armRightOut, krakenTimer);
			if (timer >= 1f)
			{
				isOut = !isOut;
				timer = 0f;
			}
			yield return null;
		}
		krakenTimer = 0f;
		Vector2 pullOut = Vector2.up * -480f;
		while (krakenTimer < 1f)
		{
			// The pull slides 480 units down over two seconds.
			krakenTimer += Time.deltaTime * 0.5f;
			timer += Time.deltaTime;
			this.waves.anchoredPosition = Vector2.Lerp(wavesPosIn, wavesPosOut, (!isOut) ? (1f - timer) : timer);
			this.pull.anchoredPosition = Vector2.Lerp(Vector2.zero, pullOut, krakenTimer);
			if (timer >= 1f)
			{
				isOut = !isOut;
				timer = 0f;
			}
			yield return null;
		}
		krakenTimer = 0f;
		while (krakenTimer < 1f)
		{
			// The fade to transparent takes half a second. Idle stays false afterwards, so a later
			// Setup starts the whole scene again.
			krakenTimer += Time.deltaTime * 2f;
			timer += Time.deltaTime;
			this.waves.anchoredPosition = Vector2.Lerp(wavesPosIn, wavesPosOut, (!isOut) ? (1f - timer) : timer);
			this.group.alpha = 1f - krakenTimer;
			if (timer >= 1f)
			{
				isOut = !isOut;
				timer = 0f;
			}
			yield return null;
		}
	}

	[SerializeField]
	private RectTransform ship;

	[SerializeField]
	private RectTransform waves;

	[SerializeField]
	private RectTransform pull;

	[SerializeField]
	private RectTransform kraken_back;

	[SerializeField]
	private RectTransform kraken_front;

	[SerializeField]
	private RectTransform tentacle_left;

	[SerializeField]
	private RectTransform tentacle_right;

	[SerializeField]
	private RectTransform arm_left;

	[SerializeField]
	private RectTransform arm_right;

	private bool idle;

	private CanvasGroup group;

	/// <summary>
	/// Distance threshold for CheckRange, in anchored-position units.
	/// </summary>
	public float minRange = 500f;
}
