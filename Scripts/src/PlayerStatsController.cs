/*
 * Drives one player's side panel, which shows the avatar, animated gold and score counters, a
 * per-round score board, a rank badge, a waiting/ready status icon, and nudge animations when the
 * panel is clicked. Setup binds a Player and resets the counters. Later calls such as Income,
 * Score and ShowShopPreview change the float counters locally until the next Setup overwrites them
 * from the model. Most animations return a Promise, resolved by a Go tween or coroutine callback,
 * so callers can chain steps. The score board has three slots filled from the right, and the same
 * round/player-count table appears twice: once as letters for display and once as ids for lookup.
 */
using UnityEngine;
using UnityEngine.UI;
using garvoVo.Logic.IXS.Model;
using System;
using System.Collections.Generic;
using System.Collections;
using GalleLix.Util;
using Assets.Scripts.Shared;
using Promises;

public class PlayerStatsController : MonoBehaviour
{
    [SerializeField]
    private RawImage avatar;

    [SerializeField]
    private Text goldText;
    [SerializeField]
    private Text scoreText;

    /// <summary>
    /// No code in this class reads or writes loadedImage.
    /// </summary>
    private bool loadedImage = false;
    /// <summary>
    /// Holds the deferred of the latest AnimateCurvePosition call; a new call replaces it, and the
    /// running coroutine resolves whatever it holds when the coroutine ends.
    /// </summary>
    private Deferred animDef;

    private Player player;

    /// <summary>
    /// Set while a punch or highlight tween runs, so ShowPlayerMap does not start a second nudge on
    /// top of it.
    /// </summary>
    private bool animating = false;
    public bool Interactable { get; set; }

    /// <summary>
    /// Floats that can differ from the Player model between Setup calls; they are shown truncated
    /// to int.
    /// </summary>
    private float currentCoins = 0f;
    private float currentScore = 0f;

    [SerializeField]
    private Transform shopPreviewTarget;
    private GameObject shopPreviewToken;

    [SerializeField]
    private RectTransform scoreBoard;

    [SerializeField]
    private Image[] scoreCardBanner;
    [SerializeField]
    private Text[] scoreCardTitles;
    [SerializeField]
    private Text[] scoreCardScores;

    /// <summary>
    /// Per-slot totals for the score board, always three entries, indexed by GetScoreCardIndex.
    /// </summary>
    private List<int> scores;

    [SerializeField]
    private CanvasGroup playerStatus;
    [SerializeField]
    private Image waitingIcon;
    [SerializeField]
    private Image readyIcon;

    [SerializeField]
    private GameObject activeMarker;
    /// <summary>
    /// Both this flag and the run counter stop the rotation coroutine; see RotateAnimation.
    /// </summary>
    private bool animateWaiting = false;
    private int waitingRuns = 0;

    [SerializeField]
    private Image badgeImage;
    [SerializeField]
    private Text badgeRank;

    public void Init()
    {
        playerStatus.alpha = 0;
        activeMarker.SetActive(false);
    }

    private bool scoreBoardOpen = false;

    public Promise SetupScoreBoard(int round)
    {
        var def = new Deferred();
        var game = GameHolder.Instance.GetCurrentGameData();

        var activeScoring = new List<string>();

        // Games with fewer than 5 players use rounds 0–5, and larger games use rounds 0–4. Any
        // other round leaves the list empty, which hides every slot and sizes the board to its
        // base width of 74.
        if (game.Data.PlayerGuidsSorted.Count < 5)
        {
            switch (round)
            {
                case 0:
                    activeScoring.Add("A");
                    break;
                case 1:
                    activeScoring.Add("B");
                    break;
                case 2:
                    activeScoring.Add("A");
                    activeScoring.Add("C");
                    break;
                case 3:
                    activeScoring.Add("B");
                    activeScoring.Add("D");
                    break;
                case 4:
                    activeScoring.Add("A");
                    activeScoring.Add("C");
                    activeScoring.Add("D");
                    break;
                case 5:
                    activeScoring.Add("B");
                    activeScoring.Add("C");
                    activeScoring.Add("D");
                    break;
            }
        }
        else
        {
            switch (round)
            {
                case 0:
                    activeScoring.Add("A");
                    activeScoring.Add("B");
                    break;
                case 1:
                    activeScoring.Add("A");
                    activeScoring.Add("C");
                    break;
                case 2:
                    activeScoring.Add("B");
                    activeScoring.Add("D");
                    break;
                case 3:
                    activeScoring.Add("A");
                    activeScoring.Add("C");
                    activeScoring.Add("D");
                    break;
                case 4:
                    activeScoring.Add("B");
                    activeScoring.Add("C");
                    activeScoring.Add("D");
                    break;
            }
        }

        // Active cards fill the rightmost slots. With three slots and two cards, i = 2 maps to
        // card 1, i = 1 to card 0, and i = 0 gets index -1 and is hidden.
        for (int i = scoreCardTitles.Length - 1; i >= 0; i--)
        {
            int index = i - (scoreCardTitles.Length - activeScoring.Count);

            scoreCardTitles[i].transform.parent.gameObject.SetActive(index >= 0);

            if (index >= 0)
            {
                scoreCardBanner[i].color = ScoringController.Instance.scoringColors[GetIDFromTitle(activeScoring[index])];
                scoreCardTitles[i].text = activeScoring[index];
                scoreCardScores[i].text = "0";
            }
        }

        // Reset to three zeros to match the three slots that GetScoreCardIndex assumes.
        scores = new List<int>();
        scores.Add(0);
        scores.Add(0);
        scores.Add(0);

        badgeImage.gameObject.SetActive(false);

        SoundManager.Instance.Play("MenuSlide");
        // Width grows by 27 per active card; for example, three cards give 74 + 81 = 155.
        Go.to(scoreBoard, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().vector2Prop("sizeDelta", new Vector2(74 + activeScoring.Count * 27, 40)));

        scoreBoardOpen = true;

        // Resolves after twice the movement duration, not on tween completion, which leaves time
        // for the slide to settle.
        Run.After(ParameterHolder.Instance.GUIMovementDuration * 2, () =>
        {
            def.Resolve();
        });

        return def.Promise();
    }

    public void AddScoreToBoard(int score)
    {
        // Points are recorded only while the board is open and scoring is not scrolling; otherwise
        // they are dropped from the board but still counted in Score.
        if (scoreBoardOpen && !ScoringController.Instance.scrollScoring)
        {
            int round = ScoringController.Instance.GetRound();
            int scoringCard = ScoringController.Instance.GetHighlightedScoringCard();

            int index = GetScoreCardIndex(scoringCard, round);
            scores[index] += score;
            scoreCardScores[index].text = scores[index] + "";
        }
    }

    public void HideScoreBoard()
    {
        SoundManager.Instance.Play("MenuSlide");
        // scoreBoardOpen stays true until the shrink finishes, so scores arriving during the slide
        // still land on the board.
        Go.to(scoreBoard, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().vector2Prop("sizeDelta", Vector2.one * 20).onComplete((a) =>
        {
            scoreBoardOpen = false;
        }));
    }

    public Promise AddBadge(int rank)
    {
        var def = new Deferred();
        // Cleared at once, unlike HideScoreBoard, so no further scores reach the board while the
        // badge appears.
        scoreBoardOpen = false;

        //Sets colour
        if (rank == 1)
            badgeImage.color = new Color(1, 1, 0);
        else if (rank == 2)
            badgeImage.color = new Color(1, 1, 1);
        else
            badgeImage.color = new Color(1, 0.6f, 0.2f);

        SoundManager.Instance.Play("MenuSlide");
        // The board shrinks first, then the badge grows from zero to 30. The promise resolves as
        // soon as that growth ends, while the punch towards 60 is still playing.
        Go.to(scoreBoard, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().vector2Prop("sizeDelta", Vector2.one * 20).onComplete((b) =>
        {
            badgeRank.text = rank + "";
            badgeImage.gameObject.SetActive(true);
            badgeImage.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

            SoundManager.Instance.Play("PlaceCoin");
            Go.to(badgeImage.GetComponent<RectTransform>(), ParameterHolder.Instance.GUIMovementDuration * 0.25f, new GoTweenConfig().vector2Prop("sizeDelta", Vector2.one * 30).onComplete((c) =>
            {
                Go.to(badgeImage.GetComponent<RectTransform>(), ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().vector2Prop("sizeDelta", Vector2.one * 60).setEaseType(GoEaseType.Punch));
                def.Resolve();
            }));
        }));

        return def.Promise();
    }

    public Promise CashInBadge(int gold)
    {
        var def = new Deferred();

        // The badge shrinks away first. With positive gold, a token spawned at the badge carries
        // the amount to the player through GainIncome, which needs player to have been bound by
        // Setup. Zero or negative gold resolves with no token.
        Go.to(badgeImage.GetComponent<RectTransform>(), ParameterHolder.Instance.GUIMovementDuration * 0.25f, new GoTweenConfig().vector2Prop("sizeDelta", Vector2.zero).onComplete((a) =>
        {
            badgeImage.gameObject.SetActive(false);

            if (gold <= 0)
                def.Resolve();
            else
            {
                GameObject token = Prefabholder.Instance.GetGoldToken().spawn();
                token.transform.SetParent(MovementLayerManager.Instance.transform);
                token.transform.localScale = Vector3.one;
                token.transform.position = badgeImage.transform.position;

                Text txt = token.GetComponentInChildren<Text>();
                txt.text = gold + "";

                TokenAnimationHelper.Instance.GainIncome(player.Id, gold, token, true)
                .Done(() =>
                {
                    def.Resolve();
                });
            }
        }));

        return def.Promise();
    }

    /// <summary>
    /// Index into ScoringController.scoringColors; an unknown title falls back to 0.
    /// </summary>
    private int GetIDFromTitle(string title)
    {
        switch (title)
        {
            case "A": return 0;
            case "B": return 1;
            case "C": return 2;
            case "D": return 3;
            default: return 0;
        }
    }

    /// <summary>
    /// Must mirror the table in SetupScoreBoard, with ids instead of letters. The match position is
    /// shifted right by 3 minus the active count. For example, with fewer than 5 players, round 3
    /// and card 3, the list is [1, 3], the match is at i = 1, and the slot is 1 + 1 = 2.
    /// </summary>
    private int GetScoreCardIndex(int scoringCard, int round)
    {
        var game = GameHolder.Instance.GetCurrentGameData();

        var activeScoring = new List<int>();

        if (game.Data.PlayerGuidsSorted.Count < 5)
        {
            switch (round)
            {
                case 0:
                    activeScoring.Add(0);
                    break;
                case 1:
                    activeScoring.Add(1);
                    break;
                case 2:
                    activeScoring.Add(0);
                    activeScoring.Add(2);
                    break;
                case 3:
                    activeScoring.Add(1);
                    activeScoring.Add(3);
                    break;
                case 4:
                    activeScoring.Add(0);
                    activeScoring.Add(2);
                    activeScoring.Add(3);
                    break;
                case 5:
                    activeScoring.Add(1);
                    activeScoring.Add(2);
                    activeScoring.Add(3);
                    break;
            }
        }
        else
        {
            switch (round)
            {
                case 0:
                    activeScoring.Add(0);
                    activeScoring.Add(1);
                    break;
                case 1:
                    activeScoring.Add(0);
                    activeScoring.Add(2);
                    break;
                case 2:
                    activeScoring.Add(1);
                    activeScoring.Add(3);
                    break;
                case 3:
                    activeScoring.Add(0);
                    activeScoring.Add(2);
                    activeScoring.Add(3);
                    break;
                case 4:
                    activeScoring.Add(1);
                    activeScoring.Add(2);
                    activeScoring.Add(3);
                    break;
            }
        }

        for (int i = 0; i < activeScoring.Count; i++)
        {
            if (activeScoring[i] == scoringCard)
            {
                return i + (3 - activeScoring.Count);
            }
        }

        // A card that is not active this round is logged and falls back to the last slot.
        _GarvoVoLibs.Db.LogError("SCORING ERROR: " + scoringCard + " Round: " + round + " Players: " + game.Data.PlayerGuidsSorted.Count);

        return 2;
    }

    /// <summary>
    /// Valid only after ShowShopPreview has created the token; it is moved to the movement layer so
    /// it can fly elsewhere.
    /// </summary>
    public GameObject GetCoinToken()
    {
        shopPreviewToken.transform.SetParent(MovementLayerManager.Instance.transform);
        return shopPreviewToken;
    }

    /// <summary>
    /// Shows oldGold + purchaseValue directly and leaves currentCoins unchanged, so a later Income
    /// or ShowShopPreview counts from the earlier value.
    /// </summary>
    public void Purchase(int oldGold,int purchaseValue)
    {
        goldText.text = (oldGold +purchaseValue)+"";
    }

    public void Income(int gold)
    {
        currentCoins += gold;
        goldText.text = ((int)currentCoins) + "";
    }

    public void Score(int score, bool scoreCard)
    {
        currentScore += score;
        scoreText.text = ((int)currentScore) + "";

        if (scoreCard)
            AddScoreToBoard(score);
    }

    /// <summary>
    /// The avatar is requested only when setup is true, and the texture arrives asynchronously.
    /// Gold and score are always re-read from the model, which discards any local changes made
    /// since the previous Setup.
    /// </summary>
    public void Setup(Player player, bool setup)
    {
        if (setup)
        {
            ProfilePicsRepo.Instance.GetProfilePic(player.ImageUrl).Done((tuple) =>
            {
                avatar.texture = tuple.Item2;
            });
        }

        goldText.text = player.Gold + "";
        scoreText.text = player.Score + "";

        currentCoins = player.Gold;
        currentScore = player.Score;
        this.player = player;
    }

    public void SetPosition(Vector2 pos)
    {
        GetComponent<RectTransform>().anchoredPosition = pos;
    }

    public Promise AnimatePosition(Vector2 pos)
    {
        var def = new Deferred();

        Go.to(GetComponent<RectTransform>(), ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().vector2Prop("anchoredPosition", pos).onComplete((tween) =>
        {
            def.Resolve();
        }));

        return def.Promise();
    }

    public Promise AnimateCurvePosition(Vector2 pos)
    {
        animDef = new Deferred();
        StartCoroutine(AnimateBezier(pos));

        return animDef.Promise();
    }

    /// <summary>
    /// Quadratic Bezier with a fixed control point at (200, 0) in anchored space, run over twice
    /// the movement duration. Vector2.Lerp clamps t to [0, 1], so a last step that overshoots 1
    /// still ends exactly on endPos.
    /// </summary>
    private IEnumerator AnimateBezier(Vector2 endPos)
    {
        float timer = 0;
        RectTransform rect = GetComponent<RectTransform>();
        Vector2 startPos = rect.anchoredPosition;

        SoundManager.Instance.Play("Drag");

        while (timer < 1f)
        {
            timer += Time.deltaTime / (ParameterHolder.Instance.GUIMovementDuration * 2f);
            rect.anchoredPosition = LerpBezierPosition(startPos, endPos, Vector2.right * 200, timer);

            yield return null;
        }

        SoundManager.Instance.Play("Drop");

        animDef.Resolve();
    }

    private Vector2 LerpBezierPosition(Vector2 start, Vector2 end, Vector2 control, float t)
    {
        Vector2 a = Vector2.Lerp(start, control, t);
        Vector2 b = Vector2.Lerp(control, end, t);

        return Vector2.Lerp(a, b, t);
    }

    public void ShowPlayerMap()
    {
        // Ignored while the panel is not interactable or while a tile is being dragged.
        if (!Interactable || (TileDragController.draggedObject != null && TileDragController.draggedObject.DragState != DragState.Idle))
            return;

        // During the tutorial, clicks count only at steps 6 and 7.
        if (MainGameScreenManager.Instance.Tutorial == (int)TutorialType.Tutorial && MainGameScreenManager.Instance.TutorialStep != 6 && MainGameScreenManager.Instance.TutorialStep != 7)
            return;

        bool switchMap = false;
        var g = GameHolder.Instance.GetCurrentGameData();
        if (g.Data.GamePhase == GamePhase.PurchasingPhase)
        {
            // Tiles sitting in purchase slots are returned before the view changes map.
            TileSlotController.Instance.ReturnAllTiles();
        }

        // switchMap is set through the out parameter when SwitchToMap returns, so the check after
        // this call already sees it; the Done callback reads the same captured variable.
        MapController.Instance.SwitchToMap(player, "button", out switchMap).Done(() =>
         {
             if (switchMap)
                 MapZoom.Instance.ZoomToManual();
         });

        if (switchMap)
        {
            if (MainGameScreenManager.Instance.Tutorial == (int)TutorialType.Tutorial)
            {
                if (MainGameScreenManager.Instance.TutorialStep == 6 || MainGameScreenManager.Instance.TutorialStep == 7)
                    TutorialHelper.Instance.AdvanceTutorial(false);
            }

            if (!animating)
            {
                ActivatePlayer();
            }
        }
        else
        {
            SoundManager.Instance.Play("TileRotate");
            if (!animating)
            {
                WrongInput();
            }
        }
    }

    public Promise ActivatePlayer()
    {
        var def = new Deferred();
        animating = true;

        // Punch towards 120 units to the right over 4 seconds, a longer and larger nudge than
        // WrongInput's 10 units.
        Vector3 activeLocation = transform.localPosition + Vector3.right * 120;
        Go.to(transform, 4f, new GoTweenConfig().localPosition(activeLocation).setEaseType(GoEaseType.Punch).onComplete((a) =>
          {
              animating = false;
              def.Resolve();
          }));

        return def.Promise();
    }

    public Promise WrongInput()
    {
        var def = new Deferred();
        animating = true;

        Vector3 wrongLocation = transform.localPosition + Vector3.right * 10;
        Go.to(transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().localPosition(wrongLocation).setEaseType(GoEaseType.Punch).onComplete((a) =>
        {
            animating = false;
            def.Resolve();
        }));

        return def.Promise();
    }

    public Promise HighlightPlayer()
    {
        var def = new Deferred();
        animating = true;

        Go.to(transform, 2f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.Punch).onComplete((a) =>
        {
            animating = false;
            // Scale is forced back to one after the punch so the panel never keeps a leftover
            // scale.
            transform.localScale = Vector3.one;
            def.Resolve();
        }));

        return def.Promise();
    }

    public Promise ShowShopPreview(int price)
    {
        var def = new Deferred();
        // The gold is removed from currentCoins now, before any purchase is confirmed. The token
        // stays under shopPreviewTarget until GetCoinToken re-parents it.
        shopPreviewToken = Prefabholder.Instance.GetGoldToken().spawn();
        shopPreviewToken.transform.SetParent(shopPreviewTarget);
        shopPreviewToken.transform.localScale = Vector3.one;
        shopPreviewToken.transform.position = goldText.transform.position;

        Text txt = shopPreviewToken.GetComponentInChildren<Text>();
        txt.text = price + "";

        currentCoins -= price;
        goldText.text = ((int)currentCoins) + "";

        // The promise resolves when the token reaches the target; the punch to 1.35 plays on
        // afterwards.
        Go.to(shopPreviewToken.transform, 0.125f, new GoTweenConfig().scale(1.25f).position(shopPreviewTarget.position).onComplete((a) =>
        {
            Go.to(shopPreviewToken.transform, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().scale(1.35f).setEaseType(GoEaseType.Punch));
            def.Resolve();
        }));

        return def.Promise();
    }

    public Transform GetCoinTarget()
    {
        return goldText.transform;
    }

    public Transform GetScoreTarget()
    {
        return scoreText.transform;
    }

    public void ShowWaitingIndicator(bool show)
    {
        if (show)
        {
            readyIcon.enabled = false;
            waitingIcon.enabled = true;

            // Only one rotation coroutine is started while one is flagged as running.
            if (!animateWaiting)
                StartCoroutine(RotateAnimation());

            Go.to(playerStatus, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", 1));
        }
        else
        {
            animateWaiting = false;
            Go.to(playerStatus, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", 0));
        }
    }

    private IEnumerator RotateAnimation()
    {
        animateWaiting = true;
        // A rotation started when the indicator is hidden and shown again within one frame takes
        // over from this one.
        int run = ++waitingRuns;

        float rot = 0;
        while (animateWaiting && run == waitingRuns)
        {
            // Spins at 55 degrees per second and wraps to 0 once past 360.
            rot += Time.deltaTime * 55.0f;

            if (rot > 360)
                rot = 0;

            waitingIcon.transform.localEulerAngles = Vector3.forward * rot;

            yield return null;
        }
    }

    public void SetActiveMarker()
    {
        activeMarker.SetActive(true);
    }

    /// <summary>
    /// Stops the rotation and swaps icons but leaves playerStatus at its current alpha.
    /// </summary>
    public void ShowPlayerReady()
    {
        animateWaiting = false;
        readyIcon.enabled = true;
        waitingIcon.enabled = false;

        activeMarker.SetActive(false);
    }
}
