/*
 * Drives the game through Example's text commands on the stub engine and checks scene objects,
 * prefs and logged lines. Each test first calls Open, which reboots the player through
 * Engine.Start with fresh prefs, keys, clock and random seed, then loads the scene it needs. Run
 * captures everything written to the console while its commands run, so log lines can be asserted.
 * Frame counts are in 1/60 s steps at timeScale 1, so 300 frames are five seconds and 1200 are
 * twenty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AudienceNetwork;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;

// The scene, prefs and clock are static, as in the Unity player: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    // Runs example/'s commands and returns what the game wrote meanwhile.
    static string Run(params string[] commands)
    {
        // Debug.Log writes to Console.Out, so swapping in a StringWriter collects the game's
        // lines. Example.Run catches every exception, so the old writer is always put back.
        var (console, said) = (Console.Out, new StringWriter());
        Console.SetOut(said);
        foreach (var command in commands) Example.Run(command);
        Console.SetOut(console);
        return said.ToString();
    }

    // Loads the scene; its scripts start with the next frame.
    static void Open(string scene)
    {
        Example.Boot();
        Run("frames 1");
        // The requested load is queued before the next frame, so at that frame's load step it
        // stands ahead of any load that a menu Start queues during the same frame.
        if (scene != "Menu") Run("load " + scene, "frames 1");
    }

    static T Get<T>(string name) where T : Component => Engine.Find(name).GetComponent<T>();
    static bool Active(string name) => Engine.Find(name).activeSelf;
    static inappurchase Menu => Get<inappurchase>("Menu");
    static bool[] Shown => Menu._Player.Select(p => p.playerObject.activeSelf).ToArray();
    static int Score => PlayerPrefs.GetInt("Score");
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void LoadingLoadsTheNextSceneOneFrameLater()
    {
        Example.Boot();
        // Boot builds scene 0 at once, before any frame runs.
        Assert.Equal("Loading", Scene);
        Run("frames 1");
        // Index 1 is Menu in Example's build list.
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void MenuOpensOnTheFirstWeaponGivesTheStartBonusOnceAndHoldsMainScene()
    {
        Open("Menu");
        Run("frames 1");
        // The menu shows weapon 0, the Rifle, and hides the other two.
        Assert.Equal(new[] { true, false, false }, Shown);
        Assert.Equal(new[] { "$: 1000", "Rifle", "30", "$: 0", "Rs 150", "Rs 250", "Rs 200" }, new[] { Menu.score_txt, Menu.name_txt,
            Menu.NoOfBultMagzine_txt, Menu.price, Menu.removeAdsPrice_txt, Menu.UnlockAllGunsPrice_txt, Menu.UnlockAllLevelsPrice_txt }.Select(t => t.text));
        Assert.DoesNotContain(new[] { Menu.xray_icon, Menu.watchVideo_pnl, Menu.purchase_pnl, Menu.setting_pnl, Menu.buy_btn }, g => g.activeSelf);
        PlayerPrefs.SetInt("Score", 5);
        // A score of 5 after the menu reload request shows that the start bonus of 1000, seen in
        // the first check, is not paid a second time.
        Run("load Menu", "frames 100");
        Assert.Equal(("Menu", 5), (Scene, Score));
    }

    [Fact]
    public void NextAndBckWrapBothWaysAndTheStatsFollow()
    {
        Open("Menu");
        // Bck from the first of three weapons wraps round to the last, the Magnum at index 2.
        Run("frames 1", "click Bck", "frames 1");
        Assert.Equal(new[] { false, false, true }, Shown);
        Assert.Equal(("Magnum", "8", "$: 1500", true), (Menu.name_txt.text, Menu.NoOfBultMagzine_txt.text, Menu.price.text, Menu.xray_icon.activeSelf));
        Run("click next");
        Assert.Equal(new[] { true, false, false }, Shown);
        Assert.False(Menu.xray_icon.activeSelf);
        // The Rifle's Range is 1 - 0.5 = 0.5, while the Sniper's is about 0.1.
        var range = Menu.Range_img.fillAmount;
        Run("click next", "frames 20");
        Assert.Equal(new[] { false, true, false }, Shown);
        Assert.True(Menu.xray_icon.activeSelf);
        // After 20 frames the Range bar is only partway toward the Sniper's 0.1: at least 0.11,
        // yet more than 0.2 below where it stood.
        Assert.InRange(Menu.Range_img.fillAmount, 0.11f, range - 0.2f);
        Run("frames 60");
        var sniper = Menu._Player[1];
        // After 80 frames in all, each bar is within 0.05 of the Sniper's stats as built by
        // Example.Weapon.
        Assert.Equal(new[] { sniper.Accuracy, sniper.Range, sniper.ReloadTime, sniper.FireRate },
            new[] { Menu.Accuracy_img, Menu.Range_img, Menu.ReloadTime_img, Menu.FireRate_img }.Select(i => i.fillAmount), (a, b) => Math.Abs(a - b) < 0.05f);
    }

    [Fact]
    public void BuyYesBuysWithEnoughScoreAndOffersAVideoOtherwise()
    {
        Open("Menu");
        // The Sniper costs 800 of the 1000 start score, leaving 200, and its pref then reads 1.
        Assert.Contains("haptic Success", Run("frames 1", "click next", "click BuyYes", "frames 1"));
        Assert.Equal((1, 200, true, false), (PlayerPrefs.GetInt("Sniper"), Score, Menu.play.activeSelf, Menu.buy_btn.activeSelf));
        // The Magnum's 1500 is more than the 200 left, so nothing is bought and the watch-video
        // panel opens.
        Assert.Contains("haptic Warning", Run("click next", "click BuyYes", "frames 1"));
        Assert.Equal((0, 200, false, true), (PlayerPrefs.GetInt("Magnum"), Score, Menu.play.activeSelf, Menu.watchVideo_pnl.activeSelf));
    }

    [Fact]
    public void AWatchedVideoRewardsAnEnabledMenuOnTheMainThread()
    {
        Open("Menu");
        Run("frames 1", "click WatchVideoYes");
        // The ad's completion is queued for the handler's next Update, so the reward of 500
        // arrives only with the next frame, turning 1000 into 1500.
        Assert.Equal(1000, Score);
        Run("frames 1");
        Assert.Equal(1500, Score);
        Menu.enabled = false;
        // With the menu disabled, a watched video leaves the score as it was.
        Run("click WatchVideoYes", "frames 1");
        Assert.Equal(1500, Score);
    }

    [Fact]
    public void PlayAndMainMenuLoadTheirScenes()
    {
        Open("Menu");
        Run("frames 1", "click Bck", "click Play", "frames 1");
        // playerIndex 2 is the Magnum chosen by Bck. The scene is checked by name, since MainScene
        // is build index 3.
        Assert.Equal(("MainScene", 2), (Scene, PlayerPrefs.GetInt("playerIndex")));
        // The menu's held MainScene load goes first, then LevelSelection.
        Run("load Menu", "frames 2", "click MainMenu", "frames 2");
        Assert.Equal("LevelSelection", Scene);
    }

    [Fact]
    public void SlidersSetTheVolumesAndVolumeMutesAndUnmutes()
    {
        Open("Menu");
        Run("slide music 0.3", "slide sound 0.6", "frames 1", "click Volume");
        // The first Volume click sets AudioListener's volume to 0 and shows volumeSprite[0], named
        // "muted" in Example.Menu.
        Assert.Equal((0.3f, 0.6f, 0f, "muted"), (Menu.musicManager.volume, Menu.soundClick.volume, AudioListener.volume, Menu.volumeBtn.image.sprite.name));
        Run("click Volume");
        // A second click restores volume 1 and the "sound on" sprite.
        Assert.Equal((1f, "sound on"), (AudioListener.volume, Menu.volumeBtn.image.sprite.name));
    }

    [Fact]
    public void RateUsAndMoreGamesOpenTheStoreAndExitGameQuits()
    {
        Open("Menu");
        var said = Run("click RateUs", "click MoreGames", "click ExitGame");
        // Only the start of each store URL is checked.
        Assert.Contains("open URL https://play.google.com/store/apps/details?id=", said);
        Assert.Contains("open URL https://play.google.com/store/apps/developer?id=", said);
        Assert.True(Engine.quit);
    }

    [Fact]
    public void ThePurchaseCallbackUnlocksAllGuns()
    {
        Open("Menu");
        Menu.UnLockAllGuns();
        // Each weapon's pref key is its object's name, so all three must read 1.
        Assert.All(Menu._Player, p => Assert.Equal(1, PlayerPrefs.GetInt(p.playerObject.name)));
    }

    [Fact]
    public void AStrollerWalksNearbySlowlyAndAlternatesWithStandingUnlessAlwaysIdle()
    {
        Open("MainScene");
        Run("frames 1");
        var agent = Get<NavMeshAgent>("Deer");
        // The destination must lie within 10 of the deer's start at (5, 0, 5) on both x and z.
        Assert.Equal(0.3f, agent.speed);
        Assert.Contains("isWalking=0.2", Get<Animator>("Deer").ToString());
        Assert.True(Math.Abs(agent.destination.x - 5) <= 10 && Math.Abs(agent.destination.z - 5) <= 10);
        // After 1200 frames, which is 20 s, the deer stands still with speed 0, and the
        // always-idle rabbit was never set to walk.
        Run("frames 1200");
        Assert.Equal((0f, false, false), (agent.speed, Get<Enemy>("Deer").isWalkAtStart, Get<Enemy>("Rabbit").isWalkAtStart));
        // About 20 s more, and the deer walks again.
        Run("frames 1210");
        Assert.True(Get<Enemy>("Deer").isWalkAtStart);
    }

    [Fact]
    public void AShotAnimalFleesFarThenStopsAndNotOnceDead()
    {
        Open("MainScene");
        Assert.Contains("Fox plays Fox attack", Run("frames 1", "animal Fox AttackRun", "frames 30"));
        var agent = Get<NavMeshAgent>("Fox");
        // The flee destination must be within 30 of the fox's start x of 6, and within 1 of the
        // walkable area by the stub's SamplePosition.
        Assert.Equal(1, agent.speed);
        Assert.Contains("isWalking=0.6", Get<Animator>("Fox").ToString());
        Assert.True(Math.Abs(agent.destination.x - 6) <= 30 && NavMesh.SamplePosition(agent.destination, out _, 1, ~0));
        Run("frames 1200");
        Assert.False(Get<Enemy>("Fox").isRunning);
        Assert.NotEqual(1, agent.speed);
        // Once dead, the rabbit plays no attack sound on AttackRun and does not start running.
        Assert.DoesNotContain("attack", Run("animal Rabbit Dead", "animal Rabbit AttackRun", "frames 1"));
        Assert.False(Get<Enemy>("Rabbit").isRunning);
    }

    [Fact]
    public void APointOffTheNavmeshIsRepickedOnTheNextFrame()
    {
        Open("MainScene");
        var area = NavMesh.areas[0];
        // With no walkable area SamplePosition fails. The asserts then expect timethink to stay 0
        // and the agent to keep its default speed of 3.5.
        NavMesh.areas.Clear();
        Run("frames 1", "animal Fox AttackRun", "frames 1");
        Assert.Equal((0f, 3.5f), (Get<Enemy>("Fox").timethink, Get<NavMeshAgent>("Fox").speed));
        NavMesh.areas.Add(area);
        Run("frames 1");
        Assert.Equal(1, Get<NavMeshAgent>("Fox").speed);
        // Once the area is back, the next frame gives speed 1 and a timethink between 5 and 6.
        Assert.InRange(Get<Enemy>("Fox").timethink, 5, 6);
    }

    [Fact]
    public void AnAttackerChasesThePlayerAndAttacksWithinReach()
    {
        Open("MainScene");
        Run("frames 1", "animal Bear AttackRun", "frames 1");
        var agent = Get<NavMeshAgent>("Bear");
        // The player stands at the origin, so the bear's destination is Vector3.zero.
        Assert.Equal((Vector3.zero, 1f), (agent.destination, agent.speed));
        // This spot is 5 from the bear's start at (-8, 0, 0). After 300 frames (5 s) the bear aims
        // at it, has speed 0 and is attacking.
        Get<Transform>("Player").position = new Vector3(-8, 0, 5);
        Run("frames 300");
        Assert.Equal((new Vector3(-8, 0, 5), 0f), (agent.destination, agent.speed));
        Assert.Contains("isAttacking=True", Get<Animator>("Bear").ToString());
    }

    [Fact]
    public void ADeadAnimalStopsLosesItsMapItemAndGoesFiveSecondsLater()
    {
        Open("MainScene");
        Assert.Contains("Fox plays Fox death", Run("frames 1", "animal Fox Dead", "frames 1"));
        Assert.Contains("isDead=triggered", Get<Animator>("Fox").ToString());
        // The null map item shows it was destroyed. The stub's Destroy lands at the timer step of
        // the following frame, which is why one frame runs first.
        Assert.Equal((0f, null, true), (Get<NavMeshAgent>("Fox").speed, Get<bl_MiniMapItem>("Fox"), Active("Fox")));
        // 300 frames are five seconds.
        Run("frames 300");
        Assert.False(Active("Fox"));
    }

    [Fact]
    public void OrgansStartHiddenAndActiveBodyPartsShowsTheFlaggedOnes()
    {
        Open("MainScene");
        var organs = new[] { "FoxHead", "FoxHeart", "FoxLung" };
        // Example builds the organs active, yet they are hidden by the time Open returns.
        Assert.DoesNotContain(organs, Active);
        Run("animal Fox ActiveBodyParts");
        // Example flags only the fox's head and heart, so its lung stays hidden.
        Assert.Equal(new[] { true, true, false }, organs.Select(Active));
    }

    [Fact]
    public void XRaySwapsTheMaterialAndXRayOffGivesItBack()
    {
        Open("MainScene");
        var renderer = Get<Renderer>("Fox");
        Run("frames 1", "animal Fox XRayOn");
        Assert.Equal("x-ray", renderer.material.name);
        Run("animal Fox XRayOff");
        Assert.Equal("Fox skin", renderer.material.name);
        Run("animal Fox DummyFunction");
        // After DummyFunction the x-ray material is back on, as asserted.
        Assert.Equal("x-ray", renderer.material.name);
    }

    [Fact]
    public void GroundCheckingFindsTheGroundBelowOrAGroundedController()
    {
        Open("MainScene");
        // The fox's controller spans y 0 to 0.2 above it, and the ground's top face is at y 0.
        Assert.Contains("GroundChecking: True", Run("frames 1", "animal Fox GroundChecking"));
        Get<Transform>("Fox").position = new Vector3(6, 0.15f, -4);
        // At y 0.15 the check fails, until isGrounded is set by hand below.
        Assert.Contains("GroundChecking: False", Run("animal Fox GroundChecking"));
        Get<CharacterController>("Fox").isGrounded = true;
        Assert.Contains("GroundChecking: True", Run("animal Fox GroundChecking"));
    }

    [Fact]
    public void TheRagdollLaunchesEveryBodyInIt()
    {
        Open("MainScene");
        Run("frames 1");
        var bodies = Get<Transform>("Ragdoll").GetComponentsInChildren<Rigidbody>();
        // Three bodies: the ragdoll's own and those of its two children.
        Assert.Equal(3, bodies.Length);
        Assert.All(bodies, body => Assert.Equal(new Vector3(0, 2, -3), body.velocity));
    }

    [Fact]
    public void AShellHitPlaysOneClipOnceAndSparksForThreeSeconds()
    {
        Open("MainScene");
        Assert.Matches("Shell plays shell hit [12] once", Run("frames 1", "collide Shell"));
        Assert.True(Active("ShellSpark(Clone)"));
        // 181 frames take the clock to at least 3 s, even with rounding in the sum of 1/60 steps.
        Run("frames 181");
        Assert.Null(Engine.Find("ShellSpark(Clone)"));
    }

    [Fact]
    public void ShellPitchFollowsSlowMotionDownToHalfAndAShellWithoutClipsMakesNoSound()
    {
        Open("MainScene");
        Time.timeScale = 0.8f;
        Run("frames 1");
        Assert.Equal(0.8f, Get<AudioSource>("Shell").pitch);
        Time.timeScale = 0.2f;
        Run("frames 1");
        // At timeScale 0.2 the pitch stops at 0.5 instead of following the time scale down.
        Assert.Equal(0.5f, Get<AudioSource>("Shell").pitch);
        // Open reboots and Engine.Start sets timeScale back to 1, so it is set again below.
        Open("MainScene");
        Get<ShellDrop>("Shell").Sounds = new AudioClip[0];
        Time.timeScale = 0.2f;
        Assert.DoesNotContain("plays", Run("frames 1", "collide Shell"));
        // With no clips nothing plays and the pitch keeps AudioSource's default of 1, yet the
        // spark still appears.
        Assert.Equal(1, Get<AudioSource>("Shell").pitch);
        Assert.True(Active("ShellSpark(Clone)"));
    }

    [Fact]
    public void ArrowKeysMoveThePlayerAlongWorldAxesAndCombine()
    {
        Open("MainScene");
        Run("hold UpArrow", "hold RightArrow", "frames 60", "release UpArrow", "release RightArrow", "hold LeftArrow", "hold DownArrow", "frames 30");
        var position = Get<Transform>("Player").position;
        // Up and right for 60 frames, then down and left for 30, leave a net 30 frames (0.5 s) on
        // each axis, so 1.5 units per axis means 3 units per second.
        Assert.Equal((1.5, 0, 1.5), (Math.Round(position.x, 3), position.y, Math.Round(position.z, 3)));
    }

    [Fact]
    public void AdHandlerRunsActionsFromAnyThreadInItsNextUpdate()
    {
        Open("Menu");
        var handler = Get<AdHandler>("Ads");
        var ran = new List<string>();
        var worker = new Thread(() => handler.ExecuteOnMainThread(() =>
        {
            ran.Add("by a thread");
            handler.ExecuteOnMainThread(() => ran.Add("by an action"));
        }));
        worker.Start();
        worker.Join();
        // The worker only queues the action; nothing runs until the handler's next Update.
        Assert.Empty(ran);
        Run("frames 1");
        // An action queued from inside a running action runs in the same Update, after the first
        // one.
        Assert.Equal(new[] { "by a thread", "by an action" }, ran);
        handler.RemoveFromParent();
        Run("frames 1");
        // After RemoveFromParent, the handler is gone from the Ads object by the next frame.
        Assert.Null(Get<AdHandler>("Ads"));
    }
}
