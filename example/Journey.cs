/*
 * Builds the journey slot screen as one inactive root whose Slots child holds the reels, vault,
 * bet, win lines, play button and three hidden windows. The sector and chain prefabs are made
 * first and shared by all three reels. Each part's script is added as its children are made, and
 * JourneySlots is added last, collecting the parts through GetComponent lookups on objects built
 * above. Activating the root at the end runs Awake with every field already set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The journey's slot screen: three reels, the vault, the bet, the play button with its swipe
    /// area, the win lines and the pay table, quest info and lack-of-tokens windows.
    /// </summary>
    public static void JOURNEY()
    {
        GameObject journey = Build.Root("Journey");
        JourneyAudio audio = Build.Add<JourneyAudio>(journey);
        // Every public field of JourneyAudio gets a one-second clip named after the field. This
        // loop does not filter by field type, so each public field must accept an AudioClip.
        foreach (var f in typeof(JourneyAudio).GetFields())
        {
            f.SetValue(audio, new AudioClip { name = f.Name, length = 1 });
        }

        GameObject slots = Build.Go("Slots", journey);
        // The Animator is added disabled, so it does not animate the slots at start.
        Build.Add<Animator>(slots).enabled = false;
        Build.Add<CanvasGroup>(slots);

        // Sector and Chain are made as separate roots rather than children, so they stay out of
        // the journey's hierarchy and are turned into prefabs.
        ComponentSpriteScript sector = Build.Add<ComponentSpriteScript>(Build.Root("Sector"));
        Build.Add<Image>(sector.gameObject);
        Build.Add<Animation>(sector.gameObject, "clip", new AnimationClip { name = "Win", length = 1 });
        Build.Prefab(sector.gameObject);
        GameObject chain = Build.Root("Chain");
        // The chain prefab carries four chain sprites and a Current and a Next Image.
        Build.Add<JourneySlotsChain>(chain, "chains", Build.Sprites("chains0", "chains1", "chains2", "chains3"),
            "currentImage", Build.Image(chain, "Current"), "nextImage", Build.Image(chain, "Next"));
        Build.Prefab(chain);
        List<JourneySlotsReel> reels = new List<JourneySlotsReel>();
        GameObject reelsRoot = Build.Go("Reels", slots);
        for (int i = 0; i < 3; i++)
        {
            // Each reel is 300 high, three times Go's default height. It gets its own Sectors and
            // Chains roots while sharing the two prefabs.
            GameObject reel = Build.Go("Reel" + i, reelsRoot, 300);
            reels.Add(Build.Add<JourneySlotsReel>(reel, "sectorPrefab", sector, "chainPrefab", chain.GetComponent<JourneySlotsChain>(),
                "sectorsRoot", Build.Go("Sectors", reel).transform, "chainsRoot", Build.Go("Chains", reel).transform));
        }
        GameObject swipe = Build.Go("SwipeArea", slots);
        Build.Add<JourneySlotsPlayButtonSwipeArea>(swipe);

        Text win = Build.Text(slots, "Win");
        Build.Add<Animator>(win.gameObject);
        GameObject vault = Build.Go("Vault", slots);
        Build.Add<JourneyVaultQuest>(vault, "fill", Build.Image(vault, "Fill"), "progressText", Build.Text(vault, "Progress"),
            "locker", Build.Go("Locker", vault), "fillAnim", Build.Add<Animation>(vault, "clip", new AnimationClip { name = "Fill", length = 1 }));
        GameObject bet = Build.Go("Bet", slots);
        Build.Add<JourneySlotsBet>(bet, "betText", Build.Text(bet, "Text"),
            "HigherBetButton", Build.Add<JourneyBetButton>(Build.Button(bet, "Higher", "+", false).gameObject),
            "LowerBetButton", Build.Add<JourneyBetButton>(Build.Button(bet, "Lower", "-", false).gameObject));
        GameObject lines = Build.Go("Lines", slots);
        List<GameObject> lineObjects = new List<GameObject>();
        // Makes five win lines, all hidden at start, which are handed over as one list.
        for (int i = 0; i < 5; i++)
        {
            lineObjects.Add(Build.Go("Line" + i, lines));
            lineObjects[i].SetActive(false);
        }
        Build.Add<JourneySlotLines>(lines, "lineObjects", lineObjects);

        GameObject play = Build.Go("PlayButton", slots);
        Image basic = Build.Image(play, "Basic");
        Image free = Build.Image(play, "FreeSpins");
        // The free-spins image starts invisible through its CanvasGroup's zero alpha. The same
        // CanvasGroup is fetched again below as freeSpinsCanvas.
        Build.Add<CanvasGroup>(free.gameObject).alpha = 0;
        Build.Add<JourneySlotsPlayButton>(play, "basicImage", basic, "freeSpinsImage", free, "freeSpinsText", Build.Text(free.gameObject, "Count"),
            "basicCanvas", Build.Add<CanvasGroup>(basic.gameObject), "freeSpinsCanvas", free.GetComponent<CanvasGroup>(),
            "swipeArea", swipe.GetComponent<JourneySlotsPlayButtonSwipeArea>());

        // Window makes a child that starts hidden, so the quest-info, pay-table and lack-of-tokens
        // windows stay closed after the root is activated.
        GameObject info = Window(slots, "QuestInfo");
        Build.Add<JourneyLevelQuestInfoScript>(info, "image", Build.Add<ComponentSpriteScript>(Build.Image(info, "Image").gameObject),
            "description", Build.Text(info, "Description"), "closeButton", Build.Button(info, "Close"));
        GameObject payTable = Window(slots, "PayTable");
        List<ComponentSpriteScript> symbols = new List<ComponentSpriteScript>();
        List<Text> prizes = new List<Text>();
        // Makes four pay-table symbols, each with a Prize text as its child, so symbols[i] and
        // prizes[i] share an index.
        for (int i = 0; i < 4; i++)
        {
            symbols.Add(Build.Add<ComponentSpriteScript>(Build.Image(payTable, "Symbol" + i).gameObject));
            prizes.Add(Build.Text(symbols[i].gameObject, "Prize"));
        }
        Build.Add<JourneyPayTableScript>(payTable, "symbols", symbols, "prizes", prizes, "closeButton", Build.Button(payTable, "Close"));
        GameObject lack = Window(slots, "LackOfTokens");
        Build.Add<JourneyLackOfTokensScript>(lack, "items", new List<Text> { Build.Text(lack, "Item0"), Build.Text(lack, "Item1"), Build.Text(lack, "Item2") },
            "closeButton", Build.Button(lack, "Close"));

        // Added last because its GetComponent calls read components added above. Moving this call
        // earlier would leave those fields null.
        Build.Add<JourneySlots>(slots, "reels", reels, "WinText", win, "winTextAnim", win.GetComponent<Animator>(),
            "vaultQuest", vault.GetComponent<JourneyVaultQuest>(), "Bet", bet.GetComponent<JourneySlotsBet>(),
            "lines", lines.GetComponent<JourneySlotLines>(), "anim", slots.GetComponent<Animator>(), "canvas", slots.GetComponent<CanvasGroup>(),
            "CloseButton", Build.Button(slots, "Close"), "PayTableButton", Build.Button(slots, "PayTableButton"),
            "QuestInfoButton", Build.Button(slots, "QuestInfoButton"), "VaultButton", Build.Button(vault, "Button"),
            "BalanceText", Build.Text(slots, "Balance"), "LevelQuestTimerText", Build.Text(slots, "LevelQuestTimer"),
            "levelProgress", Build.Add<Slider>(Build.Go("LevelProgress", slots)), "playButton", play.GetComponent<JourneySlotsPlayButton>(),
            "levelQuestInfo", info.GetComponent<JourneyLevelQuestInfoScript>(), "lackOfCoins", lack.GetComponent<JourneyLackOfTokensScript>(),
            "payTableInfo", payTable.GetComponent<JourneyPayTableScript>());
        Build.Done(journey);
    }

    /// <summary>A window of the slot screen, closed until shown.</summary>
    static GameObject Window(GameObject slots, string name)
    {
        GameObject window = Build.Go(name, slots);
        window.SetActive(false);
        return window;
    }
}
