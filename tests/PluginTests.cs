/*
 * xUnit tests that check what the plugin changed in the stubbed game: card stats, boss encounter
 * blueprints, dialogue, upkeep response and pack cards, cannon targeting, music and the giant card
 * phase. Program.SetUp runs once in the static constructor, so every test shares one set of static
 * singletons and a single Plugin instance. Because of that, each test first resets the fields it
 * depends on. A test that swaps a singleton out restores it in a finally block, so the tests stay
 * independent whatever order they run in.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PluginTests
    {
        /// <summary>
        /// This is the one sequencer SetUp created, shared by every test.
        /// </summary>
        private static readonly PirateSkullBattleSequencer sequencer;

        /// <summary>
        /// This runs once, before the first test touches the class, so the plugin is added only
        /// once for all tests.
        /// </summary>
        static PluginTests()
        {
            Program.SetUp();
            sequencer = (PirateSkullBattleSequencer)TurnManager.Instance.SpecialSequencer;
        }

        private static void ChooseTargets()
        {
            sequencer.StartCoroutine(sequencer.ChooseCannonTargetsSequence());
        }

        /// <summary>
        /// Assert.Single fails if a slot has no icon or more than one, so this checks for exactly
        /// one icon parented to each player slot, at local position (0, 0.25, 0).
        /// </summary>
        private static void AssertOneIconUnderEachSlot()
        {
            foreach (CardSlot slot in BoardManager.Instance.playerSlots)
            {
                GameObject icon = Assert.Single(sequencer.targetIcons, x => x.transform.parent == slot.transform);
                Assert.Equal(new Vector3(0f, 0.25f, 0f), icon.transform.localPosition);
            }
        }

        [Fact]
        public void CardBuffs()
        {
            // SetUp gave every card empty lists, so this exact one-item list must come from the
            // plugin.
            Assert.Equal(new[] { Trait.KillsOnStrike }, CardLoader.GetCardByName("SkeletonPirate").traits);
            CardInfo mole = CardLoader.GetCardByName("MoleSeaman");
            Assert.Equal("Mole Undyingman", mole.displayedName);
            Assert.Equal(0, mole.baseAttack);
            Assert.Equal(420, mole.baseHealth);
            Assert.Equal(new[] { Ability.StrafeSwap, Ability.Reach }, mole.abilities);
            CardInfo ship = CardLoader.GetCardByName("!GIANTCARD_SHIP");
            Assert.Equal("april fools idiot", ship.displayedName);
            Assert.Equal(69420, ship.baseAttack);
            Assert.Equal(69420, ship.baseHealth);
            Assert.Equal(new[] { Ability.PreventAttack, Ability.Sniper, Ability.Deathtouch }, ship.abilities);
        }

        [Fact]
        public void BossEncounters()
        {
            // Each pair is a blueprint name and the one card every slot of that blueprint is
            // expected to hold.
            foreach (string[] pair in new[] { new[] { "PirateSkullBossP1", "Shark" }, new[] { "PirateSkullBossP2", "Urayuli" } })
            {
                EncounterBlueprintData data = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part1/" + pair[0]);
                string card = pair[1];
                Assert.Equal(-1, data.minDifficulty);
                Assert.Equal(99999, data.maxDifficulty);
                Assert.Equal(17, data.turns.Count);
                // All 17 turns must hold exactly four blueprints, each for the paired card; a turn
                // of any other length fails.
                Assert.All(data.turns, turn => Assert.Equal(new[] { card, card, card, card }, turn.Select(x => x.card.name)));
            }
        }

        [Fact]
        public void BossDialogue()
        {
            // SetUp gave each event exactly one line from speaker 0 and a filled repeatLines. So
            // these counts, the empty repeatLines and speaker 1 all show that the events were
            // rewritten.
            Dictionary<string, int> lineCounts = new Dictionary<string, int>
            {
                { "PirateSkullIntro2", 3 }, { "PirateSkullIntro3", 1 }, { "PirateSkullIntro4", 1 },
                { "PirateSkullRodentPack", 1 }, { "PirateSkullAimCannons", 1 }, { "PirateSkullPreCharge", 3 }
            };
            foreach (KeyValuePair<string, int> pair in lineCounts)
            {
                DialogueEvent dialogueEvent = DialogueDataUtil.Data.GetEvent(pair.Key);
                Assert.Empty(dialogueEvent.repeatLines);
                Assert.Equal(pair.Value, dialogueEvent.mainLines.lines.Count);
                Assert.All(dialogueEvent.mainLines.lines, line => Assert.Equal(1, line.speakerIndex));
            }
            Assert.Equal("it is me", DialogueDataUtil.Data.GetEvent("PirateSkullIntro2").mainLines.lines[2].text);
            Assert.Equal("wow look trash cards", DialogueDataUtil.Data.GetEvent("PirateSkullRodentPack").mainLines.lines[0].text);
        }

        [Fact]
        public void CannonsEveryUpkeep()
        {
            PirateSkullBossOpponent boss = Singleton<PirateSkullBossOpponent>.Instance;
            // The pack is seeded with one value, so the check after RespondsToUpkeep shows that
            // the call replaced the whole array.
            boss.POSSIBLE_PACK_CARDS = new[] { "Squirrel" };
            Assert.True(sequencer.RespondsToUpkeep(true));
            Assert.Equal(new[] { "RingWorm", "PeltHare", "DausBell", "AquaSquirrel" }, boss.POSSIBLE_PACK_CARDS);

            // With the boss instance removed, RespondsToUpkeep must still return true, even on the
            // opponent's upkeep. The finally block puts the boss back for later tests.
            Singleton<PirateSkullBossOpponent>.Instance = null;
            try
            {
                Assert.True(sequencer.RespondsToUpkeep(false));
            }
            finally
            {
                Singleton<PirateSkullBossOpponent>.Instance = boss;
            }
        }

        [Fact]
        public void CannonTargeting()
        {
            // Every field the targeting run touches is reset here, because earlier tests may have
            // left icons, the dialogue flag, the view lock or the aimed flag set.
            sequencer.targetIconPrefab = null;
            sequencer.targetIcons.Clear();
            sequencer.playedCannonTargetDialogue = false;
            ViewManager.Instance.Controller.LockState = ViewLockState.Unlocked;
            PirateSkullBossCannons.Instance.aimed = false;
            List<string> shown = TextDisplayer.Instance.shownLines;
            shown.Clear();

            ChooseTargets();
            Assert.Equal(BoardManager.Instance.playerSlots, sequencer.cannonTargetSlots);
            AssertOneIconUnderEachSlot();
            // The stub Instantiate names a copy after its original plus "(Clone)", so the icons
            // are copies of an object named CannonTargetIcon.
            Assert.Equal("CannonTargetIcon(Clone)", sequencer.targetIcons[0].name);
            Assert.Equal(ViewLockState.Locked, ViewManager.Instance.Controller.LockState);
            Assert.True(PirateSkullBossCannons.Instance.aimed);
            Assert.Equal(new[] { "iamnothittingmycards iamnothittingmycards iamnothittingmycards iamnothittingmycards iamnothittingmycards" }, shown);

            // A second run must add four more icons to the four already kept (eight in all)
            // without showing the dialogue again.
            ChooseTargets();
            Assert.Equal(8, sequencer.targetIcons.Count);
            Assert.Single(shown);
        }

        [Fact]
        public void BossMusic()
        {
            AudioController audio = AudioController.Instance;
            audio.SetLoopAndPlay("boss_pirateskull_base");
            // Asking for the boss loop must give a clip named coolnewroyalmusic. Then another loop
            // name must still resolve to its own clip.
            Assert.Equal("coolnewroyalmusic", audio.currentLoop.name);

            audio.Loops.Add(new AudioClip { name = "cabin_ambient" });
            audio.SetLoopAndPlay("cabin_ambient");
            Assert.Equal("cabin_ambient", audio.currentLoop.name);
        }

        [Fact]
        public void GiantCardPhase()
        {
            // Clearing first and targeting once leaves exactly four icons. The stub's
            // StartGiantCardPhase clears targetIcons, yet four icons must remain afterwards, one
            // under each slot.
            sequencer.targetIcons.Clear();
            ChooseTargets();
            sequencer.StartCoroutine(PirateSkullBossOpponent.Instance.StartGiantCardPhase());
            Assert.Equal(4, sequencer.targetIcons.Count);
            AssertOneIconUnderEachSlot();
        }
    }
}
