/*
 * Builds a small fake game state, then prints what the pirate skull boss fight looks like once the
 * TrueRoyalBuff Plugin component has been added. SetUp must run first. It registers plain 1/1
 * cards, one-line dialogue events, the singletons, four player slots and the boss music loop, and
 * only then adds Plugin. Main then reads back the cards and encounter blueprints, plays the boss
 * loop, runs upkeep and cannon targeting for turns 1 and 2, and ends with the giant card phase.
 * Every coroutine runs to its end inside StartCoroutine, so each printed count is final when it is
 * read.
 */
using System;
using System.Linq;
using DiskCardGame;
using TrueRoyalBuff;
using UnityEngine;

namespace Example
{
    public class Program
    {
        public static void Main()
        {
            SetUp();
            foreach (string name in new[] { "SkeletonPirate", "MoleSeaman", "!GIANTCARD_SHIP" })
            {
                // The lookup gives null for a name SetUp did not register; all three names here
                // were registered.
                CardInfo card = CardLoader.GetCardByName(name);
                Console.WriteLine("{0}: {1} {2}/{3}, abilities [{4}], traits [{5}]", name, card.displayedName, card.baseAttack, card.baseHealth, string.Join(", ", card.abilities), string.Join(", ", card.traits));
            }
            foreach (string boss in new[] { "PirateSkullBossP1", "PirateSkullBossP2" })
            {
                // The same path always returns the same cached object, so changes made to it
                // before Main runs show up here.
                EncounterBlueprintData data = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part1/" + boss);
                // turns[0] needs at least one turn. The stub creates blueprints with an empty turn
                // list, so this line relies on the blueprints having been filled before Main reads
                // them.
                Console.WriteLine("{0}: {1} turns, first turn [{2}]", boss, data.turns.Count, string.Join(", ", data.turns[0].Select(x => x.card.name)));
            }

            AudioController audio = Singleton<AudioController>.Instance;
            audio.SetLoopAndPlay("boss_pirateskull_base");
            Console.WriteLine("music playing: " + audio.currentLoop.name);

            // The cast works because SetUp put a PirateSkullBattleSequencer into SpecialSequencer;
            // any other sequencer would throw InvalidCastException.
            PirateSkullBattleSequencer sequencer = (PirateSkullBattleSequencer)TurnManager.Instance.SpecialSequencer;
            for (int turn = 1; turn <= 2; turn++)
            {
                TurnManager.Instance.TurnNumber = turn;
                bool responds = sequencer.RespondsToUpkeep(true);
                // The icon count is taken before targeting, so the printed difference is the
                // number of icons this one call added.
                int icons = sequencer.targetIcons.Count;
                sequencer.StartCoroutine(sequencer.ChooseCannonTargetsSequence());
                Console.WriteLine("upkeep {0}: responds {1}, {2} slots targeted, {3} icons placed", turn, responds, sequencer.cannonTargetSlots.Count, sequencer.targetIcons.Count - icons);
            }
            Console.WriteLine("pack cards: " + string.Join(", ", Singleton<PirateSkullBossOpponent>.Instance.POSSIBLE_PACK_CARDS));
            Console.WriteLine("lines shown: " + string.Join(" / ", Singleton<TextDisplayer>.Instance.shownLines));

            sequencer.StartCoroutine(Singleton<PirateSkullBossOpponent>.Instance.StartGiantCardPhase());
            Console.WriteLine("icons after the giant card phase: " + sequencer.targetIcons.Count);
        }

        public static void SetUp()
        {
            foreach (string name in new[] { "SkeletonPirate", "MoleSeaman", "!GIANTCARD_SHIP", "Shark", "Urayuli" })
            {
                // Every card starts as 1/1 with no abilities or traits, so any other values
                // printed later were set after SetUp.
                ScriptableObjectLoader<CardInfo>.AllData.Add(new CardInfo { name = name, displayedName = name, baseAttack = 1, baseHealth = 1 });
            }
            foreach (string id in new[] { "PirateSkullIntro2", "PirateSkullIntro3", "PirateSkullIntro4", "PirateSkullRodentPack", "PirateSkullAimCannons", "PirateSkullPreCharge" })
            {
                DialogueEvent dialogueEvent = new DialogueEvent { id = id };
                // Each event gets one placeholder line from speaker 0. The same LineSet object is
                // also put into repeatLines.
                dialogueEvent.mainLines.lines.Add(new DialogueEvent.Line { text = "...", speakerIndex = 0 });
                dialogueEvent.repeatLines.Add(dialogueEvent.mainLines);
                DialogueDataUtil.Data.events.Add(dialogueEvent);
            }
            // BoardManager.Instance is the same static field as Singleton<BoardManager>.Instance,
            // because BoardManager derives from that closed generic type.
            Singleton<BoardManager>.Instance = Add<BoardManager>();
            for (int i = 0; i < 4; i++)
            {
                BoardManager.Instance.playerSlots.Add(Add<CardSlot>());
            }
            Singleton<TurnManager>.Instance = Add<TurnManager>();
            TurnManager.Instance.SpecialSequencer = Add<PirateSkullBattleSequencer>();
            Singleton<PirateSkullBossOpponent>.Instance = Add<PirateSkullBossOpponent>();
            Singleton<PirateSkullBossCannons>.Instance = Add<PirateSkullBossCannons>();
            Singleton<ViewManager>.Instance = Add<ViewManager>();
            Singleton<TextDisplayer>.Instance = Add<TextDisplayer>();
            Singleton<AudioController>.Instance = Add<AudioController>();
            // Without this clip, SetLoopAndPlay finds nothing, and reading currentLoop.name in
            // Main throws.
            AudioController.Instance.Loops.Add(new AudioClip { name = "boss_pirateskull_base" });

            // Plugin is added last. The stub's AddComponent calls Awake at once, so anything Awake
            // does finds the cards, dialogue and singletons already in place.
            new GameObject { name = Plugin.NAME }.AddComponent<Plugin>();
        }

        private static T Add<T>() where T : Component, new()
        {
            return new GameObject { name = typeof(T).Name }.AddComponent<T>();
        }
    }
}
