using garvoVo.Logic.IXS.Model;

/// <summary>
/// The open IXS games of this client and the one on screen: the framework's game holder bound to
/// the rules' Game, Player and Statistics.
/// </summary>
public class GameHolder : GameHolderBase<Game, Player, Statistics>
{
}
