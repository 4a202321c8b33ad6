/*
 * Binds the generic reload command to this game's Game, Player and Statistics types. The extra
 * setup step is left empty, and a HUD refresh serves as the extra start animation. The constructor
 * casts the untyped game argument to Game, so a non-null argument of another type throws
 * InvalidCastException.
 */
using Assets.Scripts.Commands;
using Assets.Scripts.Commands.Display;
using garvoVo.Logic.BaseController;
using garvoVo.Logic.BaseModel;
using garvoVo.Logic.Base.Controller;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.IXS.Controller;
using garvoVo.Logic.IXS.Model;
using Promises;
using UnityEngine;
using _GarvoVoLibs;
using garvoVo.Logic.IXS.AI;
using Assets.Scripts.AIBehaveRuntime;
using garvoVo.BaseLogic.Base.garvoVoMessaging;
using garvoVo.Logic.Base.Controllers;

public class DisplayReloadGameCommand : Assets.Scripts.Commands.DisplayReloadGameCommandBase<Game,Player,Statistics>
{
    public DisplayReloadGameCommand(object game, bool isLocal) : base((Game)game, isLocal)
    {
    }

    protected override void AdditonalSetup()
    {
        
    }

    protected override Promise AdditionalStartGameAnimations()
    {
        var def = new Deferred();
        // Resolves only after UpdateHUDInfos completes.
        MainGameScreenManager.Instance.UpdateHUDInfos().Done(() => def.Resolve());
        return def.Promise();
    }
}
