/*
 * Runs a slide-in scoreboard with one slot per player, up to five, in PlayerGuidsSorted order.
 * Setup sizes the panel, places and fills the slots, hides unused ones and parks the panel
 * off-screen. Show ranks players by score, refreshes rank, score, crown and timer texts, and
 * rebuilds a strip of round cards plus an end-game card. It then fades the overlay in and slides
 * the panel to y = 0, while Hide fades the overlay out and slides the panel to y = 760.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.IXS.Model;

public class ScoringHistoryController : zfMonoBehaviourSingleton<ScoringHistoryController>
{
	[SerializeField] GameObject[] crowns;
	[SerializeField] RawImage[] avatars;
	[SerializeField] Text[] timers;
	[SerializeField] RectTransform[] endScorings;
	[SerializeField] Text[] endScore;
	[SerializeField] Text[] endRanking;

	[SerializeField] RectTransform content;

	[SerializeField] CanvasGroup hideBlock;

	[SerializeField] GameObject roundHistoryPrefab;
	[SerializeField] GameObject endGameHistoryPrefab;

	/// <summary>
	/// Set when a slide tween starts and cleared in its completion callback; the overlay fade is
	/// not tracked.
	/// </summary>
	bool animating;

	public void Setup()
	{
		var gData = GameHolder.Instance.GetCurrentGameData();
		var order = gData.Data.PlayerGuidsSorted;
		
		var positions = CalculatePositions(order.Count);

		var size = GetComponent<RectTransform>().sizeDelta;
		// Height is 90 per player plus one extra row, less 25; four players give 5 * 90 - 25 =
		// 425.
		size.y = ((order.Count + 1) * 90) - 25;
		GetComponent<RectTransform>().sizeDelta = size;

		for (int j = 0; j < order.Count; j++)
		{
			var player = gData.Data.Players[order[j]];

			var avatar = avatars[j];

			var timerGroup = timers[j].transform.parent.GetComponent<CanvasGroup>();
			if (gData.Data.MetaGameInfos.GameType == GameType.SinglePlayerHotseat)
			{
				timerGroup.alpha = 0;
			}
			else
			{
				timerGroup.alpha = 1;
			}

			var button = avatar.GetComponent<Button>();

			// player is declared inside the loop, so each listener opens the profile of its own
			// slot's player.
			button.onClick.AddListener(() =>
				{
					ClickProfile(player.Id);
				}); 
			avatar.gameObject.SetActive(true);
			endScorings[j].gameObject.SetActive(true);

			ProfilePicsRepo.Instance.GetProfilePic(player.ImageUrl).Done(tuple => avatar.texture = tuple.Item2);
			avatar.GetComponent<RectTransform>().anchoredPosition = positions[j];
			endScorings[j].anchoredPosition = new Vector2(-8, positions[j].y);
			endScore[j].text = gData.Data.Players[order[j]].Score + string.Empty;
		}

		// Slots from the player count up to index 4 are hidden, so each slot array needs five
		// entries.
		for (int j = order.Count; j < 5; j++)
		{
			endScorings[j].gameObject.SetActive(false);
			avatars[j].gameObject.SetActive(false);
		}
		var screenPos = GetComponent<RectTransform>().anchoredPosition;
		// Parks the panel at y = -760, the same point Show slides in from.
		screenPos.y = -760;
		GetComponent<RectTransform>().anchoredPosition = screenPos;
		hideBlock.interactable = false;
		hideBlock.blocksRaycasts = false;
		hideBlock.alpha = 0;
	}

	void Clear()
	{
		var elements = new List<GameObject>();
		// Children are collected first, so the loop over content ends before any of them is
		// despawned.
		foreach (Transform rect in content)
		{
			elements.Add(rect.gameObject);
		}

		foreach (var element in elements)
		{
			TrashMan.despawn(element);
		}
	}

	public void Show(bool gameOver)
	{
		foreach (var c in crowns) c.SetActive(false);

		if (!TurnOrderController.Instance.InteractionAllowed && !gameOver)
			return;

		if (animating)
			return;
		Clear();

		var gameData = GameHolder.Instance.GetCurrentGameData();

		var currentWidth = 0f;

		var order = gameData.Data.PlayerGuidsSorted;

		// Insertion sort by descending score, seeded with order[0], so at least one player is
		// required. Ties keep PlayerGuidsSorted order because an insert needs a strictly higher
		// score: A=5, B=8, C=5 gives [B, A, C].
		var sortOrder = new List<System.Guid>();
		sortOrder.Add(order[0]);

		for (int j = 1; j < order.Count; j++)
		{
			var player = gameData.Data.Players[order[j]];
			bool doneSorting = false;
			for (int i = 0; i < sortOrder.Count; i++)
			{
				// Stops after an insert; without this, the shifted list would compare the same
				// player again and insert it twice.
				if (doneSorting)
					break;

				var compareTo = gameData.Data.Players[sortOrder[i]];
				if (player.Score > compareTo.Score)
				{
					sortOrder.Insert(i, order[j]);
					doneSorting = true;
				}
			}
			if (!doneSorting)
				sortOrder.Add(order[j]);
		}

		// Equal scores share a rank and the next lower score takes its position, so scores 8, 5,
		// 5, 3 rank 1, 2, 2, 4.
		var rankOrder = new List<int>();
		var rank = 1;
		rankOrder.Add(rank);

		for (int j = 1; j < sortOrder.Count; j++)
		{
			var comparee = gameData.Data.Players[sortOrder[j]];
			var compareTo = gameData.Data.Players[sortOrder[j - 1]];

			if (comparee.Score < compareTo.Score)
			{
				rank = j + 1;
			}
			rankOrder.Add(rank);
		}
		
		// Maps each sorted rank back to the player's slot. At game over every rank-1 player gets a
		// crown, so ties show several.
		for (int j = 0; j < order.Count; j++)
		{
			var player = gameData.Data.Players[order[j]];

			for (int i = 0; i < sortOrder.Count; i++)
			{
				if (order[j] == sortOrder[i])
				{
					endRanking[j].text = rankOrder[i] + string.Empty;
					if (rankOrder[i] == 1 && gameOver)
					{
						crowns[j].SetActive(true);
					}
				}
			}
			endScore[j].text = player.Score + string.Empty;
			var timerGroup = timers[j].transform.parent.GetComponent<CanvasGroup>();
			// Timers are hidden in hotseat games and for the active local player; other slots show
			// their turn time quota.
			if (gameData.Data.MetaGameInfos.GameType == GameType.SinglePlayerHotseat || order[j] == MainGameScreenManager.Instance.ActiveLocalPlayer)
			{
				timerGroup.alpha = 0;
			}
			else
			{
				timerGroup.alpha = 1;
				timers[j].text = (gameData.Data.MetaGameInfos.PlayerTurnTimeQuotas[order[j]]).ToString();
			}
		}


		// One card per completed round, laid out left to right; each card's Setup returns its
		// width, which advances currentWidth.
		for (int j = 0; j < gameData.Data.CurrentRoundIndex; j++)
		{
			var go = TrashMan.spawn(roundHistoryPrefab);
			go.transform.SetParent(content);
			go.transform.localScale = Vector3.one;
			var r = go.GetComponent<RectTransform>();
			r.offsetMin = Vector2.zero;
			r.offsetMax = Vector2.zero;
			var rPos = r.anchoredPosition;
			rPos.x = currentWidth;
			r.anchoredPosition = rPos;
			currentWidth += go.GetComponent<RoundHistory>().Setup(j);
		}

		if (gameOver || gameData.Data.MetaGameInfos.GameEnded)
		{
			var go = TrashMan.spawn(endGameHistoryPrefab);
			go.transform.SetParent(content);
			go.transform.localScale = Vector3.one;
			var r = go.GetComponent<RectTransform>();
			r.offsetMin = Vector2.zero;
			r.offsetMax = Vector2.zero;
			var rPos = r.anchoredPosition;
			rPos.x = currentWidth;
			r.anchoredPosition = rPos;
			// Passes 5 when fewer than five players are listed, otherwise 4.
			currentWidth += go.GetComponent<EndGameHistory>().Setup(gameData.Data.PlayerGuidsSorted.Count < 5 ? 5 : 4);
		}

		var size = content.sizeDelta;
		size.x = currentWidth;
		content.sizeDelta = size;
		// Snaps the panel to y = -760 before tweening it to 0, so each Show slides in from the
		// same place.
		var position = GetComponent<RectTransform>().anchoredPosition;
        position.y = -760;
		GetComponent<RectTransform>().anchoredPosition = position;

        position.y = 0;

		animating = true;

		// The overlay becomes interactable and blocks raycasts only after it has fully faded in.
		Go.to(hideBlock, ParameterHolder.Instance.GUIMovementDuration, 
			new GoTweenConfig()
				.floatProp("alpha", 1)
				.onComplete(a =>
				{
					hideBlock.interactable = true;
					hideBlock.blocksRaycasts = true;
				})
		);

		SoundManager.Instance.Play("MenuSlide");
		Go.to(GetComponent<RectTransform>(), ParameterHolder.Instance.GUIMovementDuration, 
			new GoTweenConfig()
				.vector2Prop("anchoredPosition", position)
				.onComplete(tween =>
				{
					animating = false;
				})
		);
	}

	public void Hide()
	{
		if (animating)
			return;

		// Slides to y = 760, the opposite side; the next Show snaps back to -760 first.
		var position = GetComponent<RectTransform>().anchoredPosition;
		position.y = 760;

		animating = true;

		Go.to(hideBlock, ParameterHolder.Instance.GUIMovementDuration, 
			new GoTweenConfig()
				.floatProp("alpha", 0)
				.onComplete(a =>
				{
					hideBlock.interactable = false;
					hideBlock.blocksRaycasts = false;
				})
		);

		SoundManager.Instance.Play("MenuSlide");
		Go.to(GetComponent<RectTransform>(), ParameterHolder.Instance.GUIMovementDuration, 
			new GoTweenConfig()
				.vector2Prop("anchoredPosition", position)
				.onComplete(tween =>
				{
					animating = false;
				})
		);
	}

	List<Vector2> CalculatePositions(int playerCount)
	{
		var positions = new List<Vector2>();
		// Rows are 90 apart and centred on 0, with anchor = 180 - 45 * (5 - n). Five players get
		// 180, 90, 0, -90, -180 and three get 90, 0, -90.
		var sizeMod = 45 * (5 - playerCount);
		var anchor = 180 - sizeMod;
		for (int i = 0; i < playerCount; i++)
		{
			positions.Add(Vector2.up * (anchor - (90 * i)));
		}
		return positions;
	}

	void ClickProfile(System.Guid playerId)
	{
		var gameData = GameHolder.Instance.GetCurrentGameData();
		var player = gameData.Data.Players[playerId];
		SoundManager.Instance.Play("Click2");

		SmallProfileManager.Instance.Init(
			gameData.AiPlayers.Contains(player.Id),
			gameData.IsLocal,
			player.Id,
			player.Name,
			player.ImageUrl,
			player.Id == AccountInformationHolder.Instance.Id, true, false);

		zfTransitionQueueManager.Instance.Play("EnterSmallProfile");
	}
}
