using garvoVo.Logic.IXS.Model;
using UnityEngine;

/// <summary>
/// <para>The <c>HelpLayer</c> handles and shows a brief version of the game rule in the different game phases.</para>
/// </summary>
public class HelpLayer : zfMonoBehaviourSingleton<HelpLayer>
{
    /// <summary>
    /// <para>Reference to our canvas groups for fading control.</para>
    /// </summary>
    private CanvasGroup group;

    // Text panels that contain information on the corresponding rules
    [SerializeField]
    private GameObject pricingHelp;
    [SerializeField]
    private GameObject purchaseHelp;
    [SerializeField]
    private GameObject constructionHelp;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// <para>Sets up the <c>HelpLayer</c>, stores references of required components and fades out.</para>
	/// </summary>
	public void Setup() {
		// Must run before Activate, ShowHelp or Hide, which all use group.
		this.group = base.GetComponent<CanvasGroup>();

        this.group.alpha = 0f;
        this.group.interactable = false;
	}

	/// <summary>
	/// <para>Activates the <c>HelpLayer</c></para>
	/// </summary>
	public void Activate(bool activate) {
        SoundManager.Instance.Play("Click");

        this.group.interactable = activate;
		// Raycast blocking follows the visible state, so a hidden layer does not catch clicks.
		this.group.blocksRaycasts = activate;   // NOTE: If we don't set this we have trouble hitting the buttons
	}

    public void ShowHelp()
    {
        var gd = GameHolder.Instance.GetCurrentGameData();

        // Exactly one panel matches the current phase; any other phase shows none.
        pricingHelp.SetActive(gd.Data.GamePhase == GamePhase.SetPricePhase);
        purchaseHelp.SetActive(gd.Data.GamePhase == GamePhase.PurchasingPhase);
        constructionHelp.SetActive(gd.Data.GamePhase == GamePhase.ConstructionPhase);

        // Transition in
        Go.to(group, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 1f).onComplete((tween) => {
            // Made interactive only after the fade in ends, so it cannot be clicked half visible.
            this.Activate(true);
        }));
    }

    public void Hide()
    {
        Go.to(group, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 0f).onComplete((tween) => {
            //Activate as last to trigger after fadeout
            this.Activate(false);
        }));
    }
}
