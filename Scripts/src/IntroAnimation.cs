/*
 * Loops a decorative intro: a banner and a standard sway back and forth, and a creature now and
 * then rises, bobs and sinks. OnEnable starts three independent coroutines. Each ping-pongs
 * RectTransform values with Lerp and ends its outer loop once the GameObject is no longer active
 * in the hierarchy. The sway rates scale with windSpeed, while the creature's rise and sink use
 * fixed rates.
 */
using System.Collections;
using UnityEngine;

public class IntroAnimation : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Runs on every activation, and each re-enable starts all three coroutines from the beginning,
	/// because Unity stops a MonoBehaviour's coroutines when its GameObject is deactivated.
	/// </summary>
	private void OnEnable()
	{
		Debug.Log("-------ACTIVATE");
		base.StartCoroutine(this.AnimateBanner());
		base.StartCoroutine(this.AnimateStandart());
		base.StartCoroutine(this.AnimateNessie());
	}

	private IEnumerator AnimateBanner()
	{
		Vector2 startSize = new Vector2(19f, 13f);
		Vector2 endSize = new Vector2(21f, 11f);
		bool isOut = true;
		float timer = 0f;
		while (base.gameObject.activeInHierarchy)
		{
			while (timer < 1f)
			{
				// The banner swings at twice the standard's rate, so with windSpeed 1 each
				// half-swing takes 0.5 s. Lerp clamps t, so when timer overshoots 1 on the last
				// frame the pose lands exactly on the end value.
				timer += Time.deltaTime * this.windSpeed * 2f;
				this.banner.sizeDelta = Vector2.Lerp(startSize, endSize, isOut ? timer : (1f - timer));
				yield return null;
			}
			isOut = !isOut;
			timer = 0f;
		}
	}

	private IEnumerator AnimateStandart()
	{
		Vector2 startSize = new Vector2(189f, 256f);
		Vector2 endSize = new Vector2(189f, 270f);
		float startAngle = -2f;
		float endAngle = 1f;
		Vector2 startPos = new Vector2(-3f, 39f);
		Vector2 endPos = new Vector2(-1.5f, 43f);
		bool isOut = true;
		float timer = 0f;
		while (base.gameObject.activeInHierarchy)
		{
			while (timer < 1f)
			{
				// With windSpeed 0, timer never grows and the sway stays frozen at its start pose.
				timer += Time.deltaTime * this.windSpeed;
				float progress = isOut ? timer : (1f - timer);
				this.standart.sizeDelta = Vector2.Lerp(startSize, endSize, progress);
				this.standart.anchoredPosition = Vector2.Lerp(startPos, endPos, progress);
				this.standart.localEulerAngles = Vector3.forward * Mathf.Lerp(startAngle, endAngle, progress);
				yield return null;
			}
			isOut = !isOut;
			timer = 0f;
		}
	}

	private IEnumerator AnimateNessie()
	{
		Vector2 downPos = new Vector2(0f, -102f);
		Vector2 upPos = new Vector2(0f, 0f);
		Vector2 idleUpPos = new Vector2(0f, 14f);
		float idleDownAngle = 0f;
		float idleUpAngle = 6f;
		bool isOut = true;
		float timer = 0f;
		float fullTimer = 0f;
		this.nessie.anchoredPosition = downPos;
		this.nessie.localEulerAngles = Vector3.forward * idleDownAngle;
		while (base.gameObject.activeInHierarchy)
		{
			// The creature stays fully down for 8 seconds before each appearance.
			yield return new WaitForSeconds(8f);
			timer = 0f;
			while (timer < 1f)
			{
				// The rise takes 2 seconds, and SmoothStep eases both ends.
				timer += Time.deltaTime * 0.5f;
				this.nessie.anchoredPosition = Vector2.Lerp(downPos, upPos, Mathf.SmoothStep(0f, 1f, timer));
				yield return null;
			}
			fullTimer = 0f;
			timer = 0f;
			isOut = true;
			// Elapsed time is checked only between half-swings, so bobbing lasts at least 14
			// seconds and can run up to one half-swing longer.
			while (fullTimer < 14f)
			{
				while (timer < 1f)
				{
					timer += Time.deltaTime * this.windSpeed * 0.75f;
					fullTimer += Time.deltaTime;
					float progress = isOut ? timer : (1f - timer);
					this.nessie.anchoredPosition = Vector2.Lerp(upPos, idleUpPos, progress);
					this.nessie.localEulerAngles = Vector3.forward * Mathf.Lerp(idleDownAngle, idleUpAngle, progress);
					yield return null;
				}
				isOut = !isOut;
				timer = 0f;
			}
			timer = 0f;
			// Sinks from wherever the last bob stopped, over about 1.33 s. Rotation is left as it
			// is until the reset after the loop.
			Vector2 tempPos = this.nessie.anchoredPosition;
			while (timer < 1f)
			{
				timer += Time.deltaTime * 0.75f;
				this.nessie.anchoredPosition = Vector2.Lerp(tempPos, downPos, timer);
				yield return null;
			}
			this.nessie.localEulerAngles = Vector3.forward * idleDownAngle;
		}
	}

	[SerializeField]
	private float windSpeed;

	[SerializeField]
	private RectTransform banner;

	[SerializeField]
	private RectTransform standart;

	[SerializeField]
	private RectTransform nessie;
}
