// Stand-in for DiskCardGame, Inscryption's game code: the cards, encounters, dialogue, board and the pirate skull boss fight
// that True Royal Buff changes, as plain state that the host sets up and reads back.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public enum Trait
    {
        KillsOnStrike
    }

    public enum Ability
    {
        StrafeSwap,
        Reach,
        PreventAttack,
        Sniper,
        Deathtouch
    }

    public class CardInfo : ScriptableObject
    {
        public string displayedName;
        public int baseAttack;
        public int baseHealth;
        public List<Trait> traits = new List<Trait>();
        public List<Ability> abilities = new List<Ability>();
    }

    public static class ScriptableObjectLoader<T> where T : ScriptableObject
    {
        public static List<T> AllData = new List<T>();
    }

    public static class CardLoader
    {
        public static CardInfo GetCardByName(string name)
        {
            return ScriptableObjectLoader<CardInfo>.AllData.Find(x => x.name == name);
        }
    }

    public static class ResourceBank
    {
        private static Dictionary<string, UnityEngine.Object> loaded = new Dictionary<string, UnityEngine.Object>();

        /// <summary>
        /// Creates and caches an empty object named after the last path segment, whereas the game's
        /// ResourceBank loads the resource through Unity's Resources.
        /// </summary>
        public static T Get<T>(string path) where T : UnityEngine.Object, new()
        {
            UnityEngine.Object resource;
            if (!loaded.TryGetValue(path, out resource))
            {
                resource = new T { name = path.Substring(path.LastIndexOf('/') + 1) };
                loaded[path] = resource;
            }
            return (T)resource;
        }
    }

    public class EncounterBlueprintData : ScriptableObject
    {
        public int minDifficulty;
        public int maxDifficulty;
        public List<List<CardBlueprint>> turns = new List<List<CardBlueprint>>();

        public class CardBlueprint
        {
            public int minDifficulty;
            public int maxDifficulty;
            public CardInfo replacement;
            public bool difficultyReplace;
            public int difficultyReq;
            public int randomReplaceChance;
            public CardInfo card;
        }
    }

    public class DialogueEvent
    {
        public string id;
        public LineSet mainLines = new LineSet();
        public List<LineSet> repeatLines = new List<LineSet>();

        public class LineSet
        {
            public List<Line> lines = new List<Line>();
        }

        public class Line
        {
            public string specialInstruction;
            public string text;
            public int speakerIndex;
        }
    }

    public class DialogueData
    {
        public List<DialogueEvent> events = new List<DialogueEvent>();

        public DialogueEvent GetEvent(string id)
        {
            return events.Find(x => x.id == id);
        }
    }

    public static class DialogueDataUtil
    {
        public static DialogueData Data = new DialogueData();
    }

    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance;
    }

    public class SaveFile
    {
        public int randomSeed;

        public int GetCurrentRandomSeed()
        {
            return randomSeed;
        }
    }

    public static class SaveManager
    {
        public static SaveFile SaveFile = new SaveFile();
    }

    public class SpecialBattleSequencer : MonoBehaviour
    {
    }

    public class TurnManager : Singleton<TurnManager>
    {
        public int TurnNumber;
        public SpecialBattleSequencer SpecialSequencer;
    }

    public enum ViewLockState
    {
        Unlocked,
        Locked
    }

    public enum View
    {
        Default
    }

    public class ViewController
    {
        public ViewLockState LockState;
    }

    public class ViewManager : Singleton<ViewManager>
    {
        public ViewController Controller = new ViewController();
        public View CurrentView;

        public void SwitchToView(View view, bool immediate, bool lockAfter)
        {
            CurrentView = view;
            if (lockAfter)
            {
                Controller.LockState = ViewLockState.Locked;
            }
        }
    }

    public class CardSlot : MonoBehaviour
    {
    }

    public class BoardManager : Singleton<BoardManager>
    {
        public List<CardSlot> playerSlots = new List<CardSlot>();

        public List<CardSlot> PlayerSlotsCopy
        {
            get { return new List<CardSlot>(playerSlots); }
        }
    }

    public class TextDisplayer : Singleton<TextDisplayer>
    {
        public enum MessageAdvanceMode
        {
            Input
        }

        public enum EventIntersectMode
        {
            Wait
        }

        public List<string> shownLines = new List<string>();

        /// <summary>
        /// Only records the text of each main line, yielding once per line and ignoring every
        /// argument but the event id, whereas the game's TextDisplayer shows the lines on screen.
        /// </summary>
        public IEnumerator PlayDialogueEvent(string eventId, MessageAdvanceMode advanceMode, EventIntersectMode intersectMode, string[] variableStrings, Action<DialogueEvent.Line> newLineCallback)
        {
            foreach (DialogueEvent.Line line in DialogueDataUtil.Data.GetEvent(eventId).mainLines.lines)
            {
                shownLines.Add(line.text);
                yield return null;
            }
        }
    }

    public class AudioController : Singleton<AudioController>
    {
        public List<AudioClip> Loops = new List<AudioClip>();
        public AudioClip currentLoop;

        /// <summary>
        /// Only stores the clip, which is null if no loop has that name, and plays nothing, whereas
        /// the game's AudioController starts the loop playing.
        /// </summary>
        public void SetLoopAndPlay(string loopName)
        {
            currentLoop = Loops.Find(x => x.name == loopName);
        }
    }

    public class PirateSkullBossCannons : Singleton<PirateSkullBossCannons>
    {
        public bool aimed;

        public void AimCannons()
        {
            aimed = true;
        }
    }

    public class PirateSkullBattleSequencer : SpecialBattleSequencer
    {
        public GameObject targetIconPrefab;
        public List<CardSlot> cannonTargetSlots = new List<CardSlot>();
        public List<GameObject> targetIcons = new List<GameObject>();
        public bool playedCannonTargetDialogue;

        public bool RespondsToUpkeep(bool playerUpkeep)
        {
            return false;
        }

        public IEnumerator ChooseCannonTargetsSequence()
        {
            cannonTargetSlots.Clear();
            yield break;
        }
    }

    public class PirateSkullBossOpponent : Singleton<PirateSkullBossOpponent>
    {
        public string[] POSSIBLE_PACK_CARDS;

        public IEnumerator StartGiantCardPhase()
        {
            PirateSkullBattleSequencer sequencer = TurnManager.Instance.SpecialSequencer as PirateSkullBattleSequencer;
            sequencer.targetIcons.Clear();
            yield return new WaitForSeconds(0.5f);
        }
    }
}
