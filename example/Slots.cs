/*
 * Builds the slot mini-game scene from code. It gives every public field of SlotsAudio a
 * one-second clip and makes a sector prefab. It fills three reels that all point at that prefab,
 * then wires SlotsController to its buttons, texts and locker animations. It adds the timer and
 * the progress bar, where ShineCurve moves the marker that SlotsProgress also holds. Anim builds
 * each Animation, with its first clip as the default.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The slot mini-game: the controller with its buttons and lockers, the progress bar, the
    /// timer, three reels (ids 0-2, 300 tall) and the sector prefab they fill themselves with.
    /// </summary>
    public static void SLOT_MINI_GAME()
    {
        GameObject root = Build.Root("Slots");
        SlotsAudio audio = Build.Add<SlotsAudio>(Build.Go("Audio", root));
        // GetFields with no flags returns the public fields, so each one is filled; each clip
        // takes its field's name.
        foreach (System.Reflection.FieldInfo f in typeof(SlotsAudio).GetFields())
        {
            f.SetValue(audio, new AudioClip { name = f.Name, length = 1 });
        }

        // The sector is built as a root of its own, not under Slots. It is then replaced by its
        // prefab, so the reels receive the prefab rather than this object.
        GameObject sector = Build.Root("Sector");
        Build.Add<Animation>(sector);
        // Front and back each get a ComponentSpriteScript, so loaded sprites can be set on either
        // image.
        Build.Add<SlotsSector>(sector,
            "componentSprite", Build.Add<ComponentSpriteScript>(Build.Image(sector, "Front").gameObject),
            "backComponentSprite", Build.Add<ComponentSpriteScript>(Build.Image(sector, "Back").gameObject),
            "rectTransform", sector.transform);
        sector = Build.Prefab(sector);

        GameObject reels = Build.Go("Reels", root);
        // The loop runs for i = 0, 1 and 2, giving reelId 0 to 2 and the names Reel0 to Reel2.
        for (int i = 0; i < 3; i++)
        {
            GameObject reel = Build.Go("Reel" + i, reels, 300);
            GameObject locker = Build.Go("Locker", reel);
            // Every reel shares the one sector prefab, but each has its own locker with a rank
            // image and text.
            Build.Add<SlotsReel>(reel, "reelId", i, "SlotsSectorPrefab", sector, "rectTransform", reel.transform,
                "SymbolAnimation", new AnimationClip { name = "SymbolAnim", length = 1 }, "locker", locker,
                "lockerImg", Build.Add<ComponentSpriteScript>(Build.Image(locker, "Rank").gameObject),
                "lockerText", Build.Text(locker, "RankText"));
        }

        GameObject wheelsLocker = Build.Image(root, "WheelsLocker").gameObject;
        wheelsLocker.GetComponent<Image>().sprite = Build.Sprite("wheels_lock");
        // Both clips are half a second long, and the open clip, named first, becomes the default.
        Animation lockerAnim = Anim(wheelsLocker, 0.5f, SlotsController.SlotOpenAnimName, SlotsController.SlotCloseAnimName);
        Text reward = Build.Text(root, "SpinReward");
        Animation rewardAnim = Anim(reward.gameObject, 0.5f, "AwardText");
        Button play = Build.Button(root, "PlayButton");
        // Play starts non-interactable, with a locker image placed over it.
        play.interactable = false;
        Image playLocker = Build.Image(play.gameObject, "Locker");
        playLocker.sprite = Build.Sprite("play_lock");
        Button buy = Build.Button(root, "BuySpinsButton");
        Build.Add<SlotsController>(root, "upgradeButton", Build.Button(root, "UpgradeButton", null, false), "closeButton", Build.Button(root, "CloseButton"),
            "playButton", play, "buyExtraSpinsButton", buy, "playButtonLocker", playLocker,
            "availableText", Build.Text(play.gameObject, "Spins"), "SpinReward", reward, "UpgradePointsText", Build.Text(root, "UpgradePoints"),
            "ExtraSpinsPriceText", Build.Text(buy.gameObject, "Price"), "wheelsLocker", wheelsLocker, "wheelsLockerAnim", lockerAnim,
            "awardTextAnim", rewardAnim, "slotItemsInfoScript", Build.Add<SlotItemsInfoScript>(Build.Go("ItemsInfo", root)));

        GameObject timer = Build.Go("Timer", root);
        Build.Add<SlotsTimer>(timer, "timerText", Build.Text(timer, "Text"));

        // The progress bar: a 200-tall mask over the bar and a shine whose marker the shine clip
        // raises from -50 to the top (ShineCurve plays that curve here).
        GameObject progress = Build.Go("Progress", root);
        GameObject shine = Build.Go("Shine", progress);
        // The shine clip lasts 10 seconds, and the marker starts at -50. At 250 a second it
        // reaches 0 after 0.2 seconds.
        Animation shineAnim = Anim(shine, 10, "Shine");
        RectTransform marker = (RectTransform)Build.Go("Marker", shine).transform;
        marker.anchoredPosition = new Vector2(0, -50);
        Build.Add<ShineCurve>(shine, "marker", marker);
        GameObject award = Build.Go("UpgradeAward", progress);
        // The mask is 200 tall, and progressPosition is the same marker that ShineCurve moves.
        Build.Add<SlotsProgress>(progress, "Mask", Build.Go("Mask", progress, 200).transform, "Stub", Build.Go("Stub", progress),
            "ProgressBar", Build.Go("Bar", progress), "CounterText", Build.Text(progress, "Counter"), "ProgressAwardText", Build.Text(award, "Points"),
            "ShineAnim", shineAnim, "UpgradePointsAnim", Anim(award, 0.5f, "UpgradePoints"), "shines", new[] { Build.Image(shine, "Glow") },
            "progressPosition", marker, "upgradePoints", award.transform);
        Build.Done(root);
    }

    /// <summary>An Animation holding clips of this length; the first is its default clip.</summary>
    static Animation Anim(GameObject go, float length, params string[] names)
    {
        // Needs at least one name, since names[0] is read below.
        Animation anim = Build.Add<Animation>(go);
        foreach (string name in names)
        {
            // Each clip is added under its own name, so GetClip finds the first one by name.
            anim.AddClip(new AnimationClip { name = name, length = length }, name);
        }
        anim.clip = anim.GetClip(names[0]);
        return anim;
    }

    /// <summary>The shine clip's curve, which the engine stand-in does not play: while the clip plays, the marker rises 250 a second.</summary>
    public class ShineCurve : MonoBehaviour
    {
        /// <summary>
        /// The marker raised while the shine clip plays.
        /// </summary>
        public RectTransform marker;

        /// <summary>
        /// Needs an Animation on the same object, as Anim adds to the shine. Scaling by deltaTime
        /// keeps the speed per second; at 60 frames a second the marker rises about 4.17 a frame.
        /// </summary>
        void Update()
        {
            if (GetComponent<Animation>().isPlaying)
            {
                marker.anchoredPosition = marker.anchoredPosition + new Vector2(0, 250 * Time.deltaTime);
            }
        }
    }
}
