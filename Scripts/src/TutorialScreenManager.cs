/*
 * Drives the tutorial speech panel. Show picks the speaking character, fetches a localized text by
 * step number and swaps it in during the tweener's Exit transition, then plays an Enter
 * transition. Clicked advances the main tutorial through MainGameScreenManager, except for steps
 * 400 and above: these are one-time tooltips that ShowTooltip raises and Clicked simply hides.
 * Highlight animations are switched with an "Animating" bool, and DisableAnims clears all of them
 * before every step.
 */
using garvoVo.Logic;
using I2.Loc;
using UI;
using UI.Resource;
using UnityEngine;
using UnityEngine.UI;

public class TutorialScreenManager : zfMonoBehaviourSingleton<TutorialScreenManager>
{
	protected override void Awake()
	{
		this.tweener = base.GetComponent<zfUGUITweener>();
		base.Awake();
	}

	private void Start()
	{
		// The Blocker starts hidden. Show turns it on only inside its Exit callback, and Hide
		// turns it off.
		this.Blocker.SetActive(false);
	}

	/// <summary>
	/// Each animator targeted here is also switched on by one of the Show…Animation methods, so
	/// every highlight is cleared when a new step is shown or the tutorial is left.
	/// </summary>
	public void DisableAnims()
	{
		this.NurseryAnimator.SetBool("Animating", false);
		this.PlantingFieldAnimator0.SetBool("Animating", false);
		this.PlantingFieldAnimator1.SetBool("Animating", false);
		foreach (Animator animator in this.PlantingFieldAnimator0.GetComponentsInChildren<Animator>())
		{
			animator.SetBool("Animating", false);
		}
		foreach (Animator animator in this.PlantingFieldAnimator1.GetComponentsInChildren<Animator>())
		{
			animator.SetBool("Animating", false);
		}
		this.GardnerAnimator.SetBool("Animating", false);
		foreach (Animator animator in this.NurseryPlantsAnimators)
		{
			animator.SetBool("Animating", false);
		}
		foreach (Animator animator in this.NurseryFuturePlantsAnimators)
		{
			animator.SetBool("Animating", false);
		}
		this.CatTokenAnimator.SetBool("Animating", false);
		this.FlowerPotTokenAnimator.SetBool("Animating", false);
		this.WheelBarrowToken.SetBool("Animating", false);
		this.WheelBarrowPreview.SetBool("Animating", false);
	}

	/// <summary>
	/// The block flag is stored inverted. Passing true shows the Blocker and lets Clicked respond,
	/// while passing false hides the Blocker and makes Clicked ignore taps.
	/// </summary>
	public void Show(int tutorialstep, int totalsteps, bool block, bool michael, int startstep = 0, string positionSuffix = "")
	{
		this.block = !block;
		this.ExitButton.SetActive(true);
		this.Michael.SetActive(michael);
		this.Uwe.SetActive(!michael);
		this.DisableAnims();
		this.currentstep = tutorialstep;
		// The step number is zero-padded to three digits, so step 7 gives "tut007" and step 402
		// gives "tut402".
		string key = "tut" + tutorialstep.ToString("000");
		// The text, Blocker, counter and Shown are applied only in the callback handed to the Exit
		// transition, not at call time.
		this.tweener.StartTransition("Exit", delegate
		{
			this.Blocker.SetActive(block);
			this.Content2.text = (this.Content.text = ScriptLocalization.Get(key));
			// The counter is relative to startstep, so step 5 of 12 with startstep 2 reads "4/10".
			TopPanelManager.Instance.SetTutorialState((tutorialstep + 1 - startstep) + "/" + (totalsteps - startstep));
			this.Shown = true;
			// "Hidden" skips the Enter transition. The default empty suffix plays plain "Enter",
			// and tooltips use "TopRight" or "BottomLeft".
			if (positionSuffix != "Hidden")
			{
				this.tweener.StartTransition("Enter" + positionSuffix, null);
			}
		});
	}

	public void ExitClicked()
	{
		// Confirming clears the highlights and returns to the main menu, while declining does
		// nothing.
		YesNoActionPanelManager.Instance.Init(ScriptLocalization.Get("EndTutorialText"), delegate
		{
			this.DisableAnims();
			MainGameScreenManager.Instance.ToMainMenuClicked();
		}, delegate
		{
		}, false, false, false, false);
	}

	public void Hide()
	{
		this.Shown = false;
		this.Blocker.SetActive(false);
		this.tweener.StartTransition("Exit", null);
	}

	public void Clicked()
	{
		// Taps are dropped while the one-second debounce runs or while the inverted block flag
		// from Show is set.
		if (this.blockclick || this.block)
		{
			return;
		}
		this.blockclick = true;
		Run.After(1f, delegate
		{
			this.blockclick = false;
		});
		// Steps 400 and above are the ShowTooltip messages, which close instead of advancing.
		if (this.currentstep >= 400)
		{
			this.Hide();
		}
		else
		{
			MainGameScreenManager.Instance.AdvanceTutorial();
		}
	}

	public void ShowNurseryAnimation()
	{
		this.NurseryAnimator.SetBool("Animating", true);
	}

	public void ShowPlantingFieldsAnimation()
	{
		this.PlantingFieldAnimator0.SetBool("Animating", true);
		this.PlantingFieldAnimator1.SetBool("Animating", true);
	}

	public void ShowPlantingFieldObjectsAnimation()
	{
		// GetComponentsInChildren includes the parent's own Animator. The two lines after the
		// loops switch the field animators back off, so only their descendants keep animating.
		foreach (Animator animator in this.PlantingFieldAnimator0.GetComponentsInChildren<Animator>())
		{
			animator.SetBool("Animating", true);
		}
		foreach (Animator animator in this.PlantingFieldAnimator1.GetComponentsInChildren<Animator>())
		{
			animator.SetBool("Animating", true);
		}
		this.PlantingFieldAnimator0.SetBool("Animating", false);
		this.PlantingFieldAnimator1.SetBool("Animating", false);
	}

	public void ShowGardnerAnimation()
	{
		this.GardnerAnimator.SetBool("Animating", true);
	}

	public void ShowNurseryPlantsAnimation()
	{
		foreach (Animator animator in this.NurseryPlantsAnimators)
		{
			animator.SetBool("Animating", true);
		}
	}

	public void ShowNurseryFuturePlantsAnimation()
	{
		foreach (Animator animator in this.NurseryFuturePlantsAnimators)
		{
			animator.SetBool("Animating", true);
		}
	}

	public void ShowCatTokenAnimation()
	{
		this.CatTokenAnimator.SetBool("Animating", true);
	}

	public void ShowFlowerPotTokenAnimation()
	{
		this.FlowerPotTokenAnimator.SetBool("Animating", true);
	}

	public void ShowWheelBarrowTokenAnimation()
	{
		this.WheelBarrowToken.SetBool("Animating", true);
	}

	public void ShowWheelBarrowPreviewAnimation()
	{
		this.WheelBarrowPreview.SetBool("Animating", true);
	}

	/// <summary>
	/// Does nothing during the tutorial. IDs 0 to 4 each show their message once per device: a
	/// missing PlayerPrefs key is created as 0, and showing the message sets it to 1. Any other ID
	/// is ignored.
	/// </summary>
	public void ShowTooltip(int tooltipID)
	{
		if (MainGameScreenManager.Instance.InTutorial)
		{
			return;
		}
		switch (tooltipID)
		{
		case 0:
			if (!PlayerPrefs.HasKey("Tooltip_GainCat"))
			{
				PlayerPrefs.SetInt("Tooltip_GainCat", 0);
			}
			if (PlayerPrefs.GetInt("Tooltip_GainCat") == 0)
			{
				this.Show(400, 0, true, true, 0, "TopRight");
				// Show re-enables ExitButton, so for tooltips it has to be hidden after the call.
				this.ExitButton.SetActive(false);
				PlayerPrefs.SetInt("Tooltip_GainCat", 1);
				return;
			}
			break;
		case 1:
			if (!PlayerPrefs.HasKey("Tooltip_ExtraCat"))
			{
				PlayerPrefs.SetInt("Tooltip_ExtraCat", 0);
			}
			if (PlayerPrefs.GetInt("Tooltip_ExtraCat") == 0)
			{
				this.Show(401, 0, true, false, 0, "BottomLeft");
				this.ExitButton.SetActive(false);
				PlayerPrefs.SetInt("Tooltip_ExtraCat", 1);
				return;
			}
			break;
		case 2:
			if (!PlayerPrefs.HasKey("Tooltip_BeeHive"))
			{
				PlayerPrefs.SetInt("Tooltip_BeeHive", 0);
			}
			if (PlayerPrefs.GetInt("Tooltip_BeeHive") == 0)
			{
				this.Show(402, 0, true, true, 0, "TopRight");
				this.ExitButton.SetActive(false);
				PlayerPrefs.SetInt("Tooltip_BeeHive", 1);
				return;
			}
			break;
		case 3:
			if (!PlayerPrefs.HasKey("Tooltip_ExtraPot"))
			{
				PlayerPrefs.SetInt("Tooltip_ExtraPot", 0);
			}
			if (PlayerPrefs.GetInt("Tooltip_ExtraPot") == 0)
			{
				this.Show(403, 0, true, false, 0, "BottomLeft");
				this.ExitButton.SetActive(false);
				PlayerPrefs.SetInt("Tooltip_ExtraPot", 1);
				return;
			}
			break;
		case 4:
			if (!PlayerPrefs.HasKey("Tooltip_Retraction"))
			{
				PlayerPrefs.SetInt("Tooltip_Retraction", 0);
			}
			if (PlayerPrefs.GetInt("Tooltip_Retraction") == 0)
			{
				this.Show(404, 0, true, true, 0, "TopRight");
				this.ExitButton.SetActive(false);
				PlayerPrefs.SetInt("Tooltip_Retraction", 1);
			}
			break;
		default:
			return;
		}
	}

	private zfUGUITweener tweener;

	public GameObject Uwe;

	public GameObject Michael;

	/// <summary>
	/// Show writes the same text to both Content and Content2.
	/// </summary>
	public Text Content;

	public Text Content2;

	public GameObject Blocker;

	/// <summary>
	/// Set to true once Show's Exit callback has run, and to false on Hide.
	/// </summary>
	public bool Shown;

	public GameObject ExitButton;

	public Animator NurseryAnimator;

	public Animator PlantingFieldAnimator0;

	public Animator PlantingFieldAnimator1;

	public Animator GardnerAnimator;

	public Animator[] NurseryPlantsAnimators;

	public Animator CatTokenAnimator;

	public Animator FlowerPotTokenAnimator;

	public Animator[] NurseryFuturePlantsAnimators;

	public Animator WheelBarrowToken;

	public Animator WheelBarrowPreview;

	private bool blockclick;

	private bool block;

	/// <summary>
	/// The last step passed to Show. Clicked uses it to tell tooltips (400 and above) from tutorial
	/// steps.
	/// </summary>
	private int currentstep;
}
