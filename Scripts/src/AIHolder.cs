/*
 * Binds the AI holder base to the IXS AI and game types, adding no members.
 */
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.Logic.IXS.AI;
using garvoVo.Logic.IXS.Model;
using UnityEngine;

public class AIHolder : AIHolderBase<IAIObject<IIXSAI, Game>,IIXSAI,Game>
{
}
