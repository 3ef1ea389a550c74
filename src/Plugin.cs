/*
 * Rebuilds a card-game boss fight when the plugin loads, then keeps it changed through Harmony
 * hooks. Awake edits the shared card definitions, both encounter blueprints and the boss dialogue,
 * loads a replacement music clip from an embedded asset bundle, and patches the game only as its
 * final step. During the fight, the cannon-aim coroutine is replaced outright and records the
 * target slots and icon prefab on the sequencer. The giant-card hook then reads those same
 * sequencer fields to put the icons back. The upkeep hook and the music hook act independently,
 * sharing only the static clip.
 */
using BepInEx;
using HarmonyLib;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DiskCardGame;
using UnityEngine;

namespace TrueRoyalBuff
{
    [HarmonyPatch]
    [BepInPlugin(GUID, NAME, VERSION)]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Used both as the plugin identity and as the Harmony instance id in Awake.
        /// </summary>
        public const string GUID = "norrivia.inscryption.trueroyalbuff";
        public const string NAME = "True Royal Buff";
        public const string VERSION = "4.1.2022";

        /// <summary>
        /// Set once in Awake and read by ReplaceMusic; until Awake has run it is null, and the
        /// music hook would then fail on clip.name.
        /// </summary>
        public static AudioClip clip;

        /// <summary>
        /// Both blueprints are fetched by a static initializer, so they are loaded the first time
        /// the Plugin type is touched, before Awake edits them in place.
        /// </summary>
        public static EncounterBlueprintData data = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part1/PirateSkullBossP1");
        public static EncounterBlueprintData dataP2 = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part1/PirateSkullBossP2");

        /// <summary>
        /// List.Find returns the first definition whose asset name matches exactly, or null when
        /// none does, so every caller in Awake would throw on a misspelt name. The object returned
        /// is the shared definition in AllData, so edits to it reach every later use of that card.
        /// </summary>
        public static CardInfo TrueLoad(string name)
        {
            return ScriptableObjectLoader<CardInfo>.AllData.Find(x => x.name == name);
        }

        /// <summary>
        /// Sets every blueprint field explicitly so that no default is left. The card is resolved
        /// by name through CardLoader. The difficulty window from -1 to 99999 takes in any ordinary
        /// difficulty level, and difficultyReplace false keeps the null replacement from being
        /// chosen.
        /// </summary>
        public static EncounterBlueprintData.CardBlueprint CreateCardBlueprint(string name)
        {
            return new EncounterBlueprintData.CardBlueprint
            {
                minDifficulty = -1,
                maxDifficulty = 99999,
                replacement = null,
                difficultyReplace = false,
                difficultyReq = -2,
                randomReplaceChance = -1,
                card = CardLoader.GetCardByName(name)
            };
        }

        /// <summary>
        /// Each step below edits game data in place, and the Harmony patches are applied only at
        /// the end, so an exception in any earlier step leaves the fight with no hooks at all.
        /// </summary>
        public void Awake()
        {
            // The manifest name joins the default namespace and the embedded file name; a wrong
            // name makes the stream null and the bundle load fail.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TrueRoyalBuff.trueroyalbuff"))
            {
                // The asset is read while the stream is still open inside the using block; the
                // stream is disposed only after the clip has been loaded.
                clip = AssetBundle.LoadFromStream(stream).LoadAsset<AudioClip>("coolnewroyalmusic");
            }
            // Traits and abilities are appended to the existing lists, so whatever the card
            // already had is kept alongside the new entries.
            TrueLoad("SkeletonPirate").traits.Add(Trait.KillsOnStrike);
            // Base attack 0 with 420 health, plus a strafe ability and Reach, turns this card into
            // a blocker instead of an attacker.
            CardInfo card = TrueLoad("MoleSeaman");
            card.displayedName = "Mole Undyingman";
            card.baseHealth = 420;
            card.baseAttack = 0;
            card.abilities.Add(Ability.StrafeSwap);
            card.abilities.Add(Ability.Reach);

            // The giant card also gets PreventAttack added next to its own abilities, so its huge
            // attack value only matters when that ability does not apply.
            CardInfo ship = TrueLoad("!GIANTCARD_SHIP");
            ship.displayedName = "april fools idiot";
            ship.baseHealth = 69420;
            ship.baseAttack = 69420;
            ship.abilities.Add(Ability.PreventAttack);
            ship.abilities.Add(Ability.Sniper);
            ship.abilities.Add(Ability.Deathtouch);

            // Replaces the first blueprint's whole turn plan rather than adding to it: 17 turns of
            // four Shark blueprints each, 68 cards in all. The difficulty window is widened in the
            // same way as in CreateCardBlueprint.
            data.minDifficulty = -1;
            data.maxDifficulty = 99999;
            data.turns = new List<List<EncounterBlueprintData.CardBlueprint>>
            {
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark"), CreateCardBlueprint("Shark") }
            };

            // Same layout for the second blueprint: 17 turns of four Urayuli, again 68 cards.
            dataP2.minDifficulty = -1;
            dataP2.maxDifficulty = 99999;
            dataP2.turns = new List<List<EncounterBlueprintData.CardBlueprint>>
            {
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") },
                new List<EncounterBlueprintData.CardBlueprint> { CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli"), CreateCardBlueprint("Urayuli") }
            };

            // Each of the dialogue edits that follow looks up an event by id, empties repeatLines
            // so that only the new mainLines remain, and assigns speaker index 1 to every line. A
            // missing id would make the following assignment throw.
            DialogueEvent dialogueEvent = DialogueDataUtil.Data.GetEvent("PirateSkullIntro2");
            dialogueEvent.repeatLines = new List<DialogueEvent.LineSet>();
            dialogueEvent.mainLines = new DialogueEvent.LineSet
            {
                lines = new List<DialogueEvent.Line>
                {
                    new DialogueEvent.Line
                    {
                        // An empty specialInstruction means the line carries no extra instruction,
                        // only its text.
                        specialInstruction = "",
                        text = "human",
                        speakerIndex = 1
                    },
                    new DialogueEvent.Line
                    {
                        specialInstruction = "",
                        text = "do you not recognize me?",
                        speakerIndex = 1
                    },
                    new DialogueEvent.Line
                    {
                        specialInstruction = "",
                        text = "it is me",
                        speakerIndex = 1
                    }
                }
            };

            // A single line replaces whatever lines this event used to hold.
            dialogueEvent = DialogueDataUtil.Data.GetEvent("PirateSkullIntro3");
            dialogueEvent.repeatLines = new List<DialogueEvent.LineSet>();
            dialogueEvent.mainLines = new DialogueEvent.LineSet
            {
                lines = new List<DialogueEvent.Line>
                {
                    new DialogueEvent.Line
                    {
                        specialInstruction = "",
                        text = "SABKS UNDERSALE!1!!1!!!",
                        speakerIndex = 1
                    }
                }
            };

            // Same single-line replacement for the fourth intro event.
            dialogueEvent = DialogueDataUtil.Data.GetEvent("PirateSkullIntro4");
            dialogueEvent.repeatLines = new List<DialogueEvent.LineSet>();
            dialogueEvent.mainLines = new DialogueEvent.LineSet
            {
                lines = new List<DialogueEvent.Line>
                {
                    new DialogueEvent.Line
                    {
                        specialInstruction = "",
                        text = "your goningt o hav bad tim",
                        speakerIndex = 1
                    }
                }
            };

            // This event's text is replaced as well; the pack it refers to is filled from the list
            // set in EnableShootyShootyAimyAimy.
            dialogueEvent = DialogueDataUtil.Data.GetEvent("PirateSkullRodentPack");
            dialogueEvent.repeatLines = new List<DialogueEvent.LineSet>();
            dialogueEvent.mainLines = new DialogueEvent.LineSet
            {
                lines = new List<DialogueEvent.Line>
                {
                    new DialogueEvent.Line
                    {
                        specialInstruction = "",
                        text = "wow look trash cards",
                        speakerIndex = 1
                    }
                }
            };

            // DoShootyShootyAimyAimy plays this event during aiming, so the new line is shown at
            // most once per sequencer.
            dialogueEvent = DialogueDataUtil.Data.GetEvent("PirateSkullAimCannons");
            dialogueEvent.repeatLines = new List<DialogueEvent.LineSet>();
            dialogueEvent.mainLines = new DialogueEvent.LineSet
            {
                lines = new List<DialogueEvent.Line>
                {
                    new DialogueEvent.Line
                    {
                        specialInstruction = "",
                        text = "iamnothittingmycards iamnothittingmycards iamnothittingmycards iamnothittingmycards iamnothittingmycards",
                        speakerIndex = 1
                    }
                }
            };

            // Three lines played in the order listed.
            dialogueEvent = DialogueDataUtil.Data.GetEvent("PirateSkullPreCharge");
            dialogueEvent.repeatLines = new List<DialogueEvent.LineSet>();
            dialogueEvent.mainLines = new DialogueEvent.LineSet
            {
                lines = new List<DialogueEvent.Line>
                {
                    new DialogueEvent.Line
                    {
                        specialInstruction = "",
                        text = "you think you won but you can't even remotely imagine how absolutely fatally wrong you are you dumb",
                        speakerIndex = 1
                    },
                    new DialogueEvent.Line
                    {
                        specialInstruction = "",
                        text = "i can still use my sbekiel uttuck",
                        speakerIndex = 1
                    },
                    new DialogueEvent.Line
                    {
                        specialInstruction = "",
                        text = "brepare bo bet bobliterated by by bhip bull bof bones",
                        speakerIndex = 1
                    }
                }
            };

            // PatchAll finds every HarmonyPatch method declared in this assembly, including the
            // nested attributes below.
            var harmony = new Harmony(GUID);
            harmony.PatchAll();
         }

        /// <summary>
        /// A pass-through postfix: Harmony hands the game's own enumerator in as res and uses the
        /// enumerator returned here instead. Because res is never yielded, the original aiming
        /// routine never runs. The slots and icon prefab stored on the sequencer here are later
        /// read by ResurrectTargetIcons. Fixed waits add up to 1.15 s plus 0.05 s per slot, so four
        /// slots take 1.35 s, dialogue excluded.
        /// </summary>
        [HarmonyPatch(typeof(PirateSkullBattleSequencer), "ChooseCannonTargetsSequence")]
        [HarmonyPostfix]
        public static IEnumerator DoShootyShootyAimyAimy(IEnumerator res, PirateSkullBattleSequencer __instance)
        {
            // Locks the camera so the player cannot move it while the icons are being placed.
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;

            Singleton<PirateSkullBossCannons>.Instance.AimCannons();
            yield return new WaitForSeconds(0.3f);
            int seed = SaveManager.SaveFile.GetCurrentRandomSeed() + TurnManager.Instance.TurnNumber;
            // The prefab is loaded lazily and cached on the sequencer, so it is loaded once and
            // then reused by later calls and by ResurrectTargetIcons.
            if (__instance.targetIconPrefab == null)
            {
                __instance.targetIconPrefab = ResourceBank.Get<GameObject>("Prefabs/Cards/SpecificCardModels/CannonTargetIcon");
            }
            // Every player slot is marked as a target, not a selection of them; four player slots
            // give four icons.
            __instance.cannonTargetSlots = Singleton<BoardManager>.Instance.PlayerSlotsCopy;
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
            yield return new WaitForSeconds(0.25f);
            // Each icon is a child of its slot, so it follows the slot's transform; the 0.25
            // offset lifts it above the slot surface.
            foreach (CardSlot slot in __instance.cannonTargetSlots)
            {
                yield return new WaitForSeconds(0.05f);
                GameObject icon = Instantiate(__instance.targetIconPrefab, slot.transform);
                icon.transform.localPosition = new Vector3(0f, 0.25f, 0f);
                icon.transform.localRotation = Quaternion.identity;
                // Icons are added to the sequencer's list, so whatever code clears that list also
                // clears the ones made here.
                __instance.targetIcons.Add(icon);
            }
            yield return new WaitForSeconds(0.3f);
            // The flag lives on the sequencer, so the line is spoken on the first aim only; a new
            // sequencer resets it.
            if (!__instance.playedCannonTargetDialogue)
            {
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("PirateSkullAimCannons", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                __instance.playedCannonTargetDialogue = true;
            }
            yield return new WaitForSeconds(0.3f);
        }

        /// <summary>
        /// Forces the upkeep trigger to report true every time it is asked, whatever the original
        /// result was.
        /// </summary>
        [HarmonyPatch(typeof(PirateSkullBattleSequencer), "RespondsToUpkeep")]
        [HarmonyPostfix]
        public static void EnableShootyShootyAimyAimy(ref bool __result)
        {
            // Runs each time the upkeep check is made; with no boss instance present only the
            // forced result applies.
            PirateSkullBossOpponent boss = Singleton<PirateSkullBossOpponent>.Instance;
            if (boss != null)
            {
                // Replaces the pool of card names available to the boss's pack with these four
                // entries.
                boss.POSSIBLE_PACK_CARDS = new string[] {"RingWorm","PeltHare","DausBell","AquaSquirrel"};
            }
            __result = true;
        }

        /// <summary>
        /// A prefix that changes the loop name before the original method runs, so the original
        /// plays the injected clip instead of the named loop.
        /// </summary>
        [HarmonyPatch(typeof(AudioController), "SetLoopAndPlay")]
        [HarmonyPrefix]
        public static void ReplaceMusic(AudioController __instance, ref string loopName)
        {
            // Only this one loop name is redirected; every other loop passes through unchanged.
            if (loopName == "boss_pirateskull_base")
            {
                // The clip is added to Loops so that the original method can find it when it looks
                // up clip.name.
                __instance.Loops.Add(clip);
                loopName = clip.name;
            }
        }

        /// <summary>
        /// Also a pass-through postfix: it yields the original enumerator first, so the giant-card
        /// phase finishes before any icons appear.
        /// </summary>
        [HarmonyPatch(typeof(PirateSkullBossOpponent), "StartGiantCardPhase")]
        [HarmonyPostfix]
        public static IEnumerator ResurrectTargetIcons(IEnumerator res, PirateSkullBossOpponent __instance)
        {
            yield return res;
            // Reads the slots and prefab stored by DoShootyShootyAimyAimy, so that routine must
            // already have run during this fight.
            PirateSkullBattleSequencer seq = TurnManager.Instance.SpecialSequencer as PirateSkullBattleSequencer;
            // Places an icon on each remembered slot with the same 0.05 s stagger, position and
            // rotation used during aiming.
            foreach (CardSlot slot in seq.cannonTargetSlots)
            {
                yield return new WaitForSeconds(0.05f);
                GameObject icon = Instantiate(seq.targetIconPrefab, slot.transform);
                icon.transform.localPosition = new Vector3(0f, 0.25f, 0f);
                icon.transform.localRotation = Quaternion.identity;
                seq.targetIcons.Add(icon);
            }
        }
    }
}
