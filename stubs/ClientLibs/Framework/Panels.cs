// Replacement of the maker's client framework: the shared UI panels a game's screens use (the
// small profile, the yes/no question, the top bar, notifications and the achievements screen).
// Each shows what it is given in its texts. Small working replacement written from its callers;
// only the called members.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The small profile popup of one player.</summary>
public class SmallProfileManager : zfMonoBehaviourSingleton<SmallProfileManager>
{
    [SerializeField]
    private Text playerName;

    public void Init(bool isAI, bool isLocal, Guid playerId, string name, string imageUrl, bool isOwnProfile, bool showStats, bool showFriend)
    {
        playerName.text = isAI ? name + " (AI)" : name;
    }
}

namespace UI
{
    /// <summary>A question with a yes and a no button; each runs its action.</summary>
    public class YesNoActionPanelManager : zfMonoBehaviourSingleton<YesNoActionPanelManager>
    {
        [SerializeField]
        private Text question;
        private Action yes;
        private Action no;

        public void Init(string text, Action yesAction, Action noAction, bool a, bool b, bool c, bool d)
        {
            question.text = text;
            yes = yesAction;
            no = noAction;
            gameObject.SetActive(true);
        }

        public void YesClicked()
        {
            gameObject.SetActive(false);
            yes?.Invoke();
        }

        public void NoClicked()
        {
            gameObject.SetActive(false);
            no?.Invoke();
        }
    }
}

namespace UI.Resource
{
    /// <summary>The bar at the top of the game screen.</summary>
    public class TopPanelManager : zfMonoBehaviourSingleton<TopPanelManager>
    {
        [SerializeField]
        private Text tutorialState;

        public void SetTutorialState(string state)
        {
            tutorialState.text = state;
        }
    }
}

namespace Assets.Scripts.UIScripts
{
    /// <summary>Shows short messages.</summary>
    public class NotificationsManager : zfMonoBehaviourSingleton<NotificationsManager>
    {
        [SerializeField]
        private Text message;

        public void NewNotification(string text)
        {
            message.text = text;
        }
    }

    /// <summary>The achievements screen: which achievements show as set.</summary>
    public class AchievementsDisplayManager : zfMonoBehaviourSingleton<AchievementsDisplayManager>
    {
        private readonly HashSet<string> set = new HashSet<string>();

        public bool AchievementSet(string achievement)
        {
            return set.Contains(achievement);
        }

        public void SetAchievementIcon(bool isSet, string achievement)
        {
            if (isSet) set.Add(achievement);
            else set.Remove(achievement);
        }
    }
}
