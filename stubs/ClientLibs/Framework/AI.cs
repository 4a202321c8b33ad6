// Replacement of the maker's client framework: the client's computer opponents (IAIObject, a
// component wrapping one AI) and their holder (AIHolderBase), which keeps one AI object per seat.
// Small working replacement written from its callers; only the called members.
using System.Collections.Generic;

/// <summary>A component wrapping one AI, made ready for a seat and a game by Init.</summary>
public interface IAIObject<TAI, TGame>
{
    TAI AI { get; }

    void Init(int playernumber, TGame game, bool forceinit);

    void Init(int playernumber);

    void ResetInitialization();
}

namespace Assets.Scripts.AIBehaveRuntime
{
    /// <summary>The AI objects by seat number (the seat's index in the game's sorted players).</summary>
    public class AIHolderBase<TAIObject, TAI, TGame> : zfMonoBehaviourSingleton<AIHolderBase<TAIObject, TAI, TGame>>, IAIHolder where TAIObject : IAIObject<TAI, TGame>
    {
        /// <summary>Lets the AI play the local seats too.</summary>
        public bool AlwaysAI;

        /// <summary>The AI object of each seat, by seat number.</summary>
        public readonly Dictionary<int, TAIObject> AIs = new Dictionary<int, TAIObject>();

        public IEnumerable<int> Seats
        {
            get { return AIs.Keys; }
        }

        protected override void Awake()
        {
            base.Awake();
            IAIHolder.Current = this;
        }

        /// <summary>The seat's AI object, made ready for the game if it is not yet.</summary>
        public TAIObject SelectedAI(int playernumber, TGame game)
        {
            InitAI(playernumber, game, false);
            return AIs[playernumber];
        }

        public void InitAI(int index, TGame game, bool force)
        {
            AIs[index].Init(index, game, force);
        }

        public void InitAIs(TGame game, bool force)
        {
            foreach (var seat in AIs.Keys)
            {
                InitAI(seat, game, force);
            }
        }
    }

    /// <summary>The AI holder as code that knows no game types reaches it.</summary>
    public interface IAIHolder
    {
        static IAIHolder Current { get; set; }

        /// <summary>The seat numbers that have an AI object.</summary>
        IEnumerable<int> Seats { get; }
    }
}
