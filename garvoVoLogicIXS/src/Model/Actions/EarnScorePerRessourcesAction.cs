/*
 * Action typed EarnScorePerRessources. It holds a resource type, a Region flag, a required amount,
 * the score gained, a field id and a float OldScore.
 */
using System;

namespace garvoVo.Logic.IXS.Model.Actions
{
	[Serializable]
	public class EarnScorePerRessourcesAction : IXSActionBase
	{
		public LandscapeObjectType RessourceType { get; set; }
		public bool Region { get; set; }
		public int RequiredRessourceAmount { get; set; }
		public int GainedScore { get; set; }
		public int FieldId { get; set; }
		public float OldScore { get; set; }
		
		public EarnScorePerRessourcesAction()
		{
			Type = ActionType.EarnScorePerRessources;
		}
	}
}
