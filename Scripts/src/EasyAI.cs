/*
 * Wraps three AI implementations as MonoBehaviours behind a common interface. Init with a game
 * builds the AI only on the first call, unless forceinit is set. ResetInitialization clears the
 * flag so that the next Init builds a fresh AI. Only the random variant also accepts Init with
 * just a player number, since it is built without a game.
 */
using garvoVo.Logic.IXS.AI;
using UnityEngine;

/// <summary>
/// Client side simulation of AI
/// </summary>
public class EasyAI:MonoBehaviour, IAIObject<IIXSAI, garvoVo.Logic.IXS.Model.Game>
{
	private bool initialized;
	/// <summary>
	/// Copied into the AI at Init, so a later change reaches the AI only after it is rebuilt.
	/// </summary>
	public int AIPersonality;

	#region IAIObject implementation
	public IIXSAI AI { get; private set; }

	public void Init(int playernumber, garvoVo.Logic.IXS.Model.Game game, bool forceinit)
	{
		if(initialized && !forceinit)
			return;
		initialized = true;
		// playernumber is not passed on; the AI is always built with 0.
		AI = new IXSEasyAI(game, 0);
		((IXSEasyAI)AI).aiPersonality = AIPersonality;
	}
	public void Init(int playernumber)
	{
		// The easy AI needs the game, so this overload is not supported.
		throw new System.Exception("Shouldnt go here");
	}
	public void ResetInitialization()
	{
		initialized = false;
	}
	#endregion
}

/// <summary>
/// Client side simulation of AI
/// </summary>
public class HardAI:MonoBehaviour, IAIObject<IIXSAI, garvoVo.Logic.IXS.Model.Game>
{
	private bool initialized;


	#region IAIObject implementation
	public IIXSAI AI { get; private set; }

	public void Init(int playernumber, garvoVo.Logic.IXS.Model.Game game, bool forceinit)
	{
		if(initialized && !forceinit)
			return;
		initialized = true;
		// This overload ignores playernumber and builds the hard AI from the game alone.
		AI = new IXSHardAI(game);
	}
	public void Init(int playernumber)
	{
		throw new System.Exception("Shouldnt go here");
	}
	public void ResetInitialization()
	{
		initialized = false;
	}
	#endregion
}

/// <summary>
/// Client side simulation of AI
/// </summary>
public class RandomAI:MonoBehaviour, IAIObject<IIXSAI, garvoVo.Logic.IXS.Model.Game>
{
	private bool initialized;


	#region IAIObject implementation
	public IIXSAI AI { get; private set; }

	public void Init(int playernumber, garvoVo.Logic.IXS.Model.Game game, bool forceinit)
	{
		if(initialized && !forceinit)
			return;
		initialized = true;
		AI = new IXSRandomAI();
	}
	public void Init(int playernumber)
	{
		// Unlike the other overload, this one has no force option, so it does nothing once the AI
		// is built until ResetInitialization is called.
		if (initialized)
			return;
		initialized = true;
		AI = new IXSRandomAI();
	}
	public void ResetInitialization()
	{
		initialized = false;
	}
	#endregion
}
