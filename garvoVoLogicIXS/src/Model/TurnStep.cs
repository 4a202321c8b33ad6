using System;

namespace garvoVo.Logic.IXS.Model
{
	/// <summary>
	/// A step of the game's turn history.
	/// </summary>
	[Serializable]
	public class TurnStep
	{
	}
}
