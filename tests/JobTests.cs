using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AudienceNetwork;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The scene, prefs and clock are static, as in the Unity player: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    // Runs example/'s commands and returns what the game wrote meanwhile.
    static string Run(params string[] commands)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (var command in commands) Example.Run(command);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // Loads the scene; its scripts have not started yet.
    static void Open(string scene)
    {
        Example.Boot();
        Run("frames 1");
        if (scene != "Menu") Run("load " + scene, "frames 1");
    }

    static T Get<T>(string name) where T : Component => Engine.Find(name).GetComponent<T>();
    static bool Active(string name) => Engine.Find(name).activeSelf;
    static string Text(string name) => Get<Text>(name).text;
    static int Score => PlayerPrefs.GetInt("Score");
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void LoadingSceneLoadsTheNextSceneOneFrameLater()
    {
        Example.Boot();
        Assert.Equal("Loading", Scene);
        Run("frames 1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void MenuOpensOnTheFirstWeaponGivesTheStartBonusOnceAndHoldsMainScene()
    {
        Open("Menu");
        Run("frames 1");
        Assert.Equal(1000, Score);
        Assert.Equal(new[] { true, false, false }, new[] { "Rifle", "Sniper", "Magnum" }.Select(Active));
        Assert.Equal(new[] { "$: 1000", "Rifle", "30", "Rs 150", "Rs 250", "Rs 200" },
            new[] { "Score", "Name", "Bullets", "RemoveAdsPrice", "UnlockAllGunsPrice", "UnlockAllLevelsPrice" }.Select(Text));
        Assert.Equal("$: 0", Text("Price"));
        Assert.DoesNotContain(new[] { "XRayIcon", "WatchVideoPanel", "PurchasePanel", "SettingPanel", "Buy" }, Active);
        PlayerPrefs.SetInt("Score", 5);
        Run("load Menu", "frames 100");
        Assert.Equal("Menu", Scene);
        Assert.Equal(5, Score);
    }

    [Fact]
    public void NextAndBckWrapBothWaysAndShowOnlyThatWeapon()
    {
        Open("Menu");
        Run("frames 1", "click Bck", "frames 1");
        Assert.Equal(new[] { false, false, true }, new[] { "Rifle", "Sniper", "Magnum" }.Select(Active));
        Assert.Equal(new[] { "Magnum", "8", "$: 1500" }, new[] { "Name", "Bullets", "Price" }.Select(Text));
        Assert.True(Active("XRayIcon"));
        Run("click next");
        Assert.Equal(new[] { true, false, false }, new[] { "Rifle", "Sniper", "Magnum" }.Select(Active));
        Assert.False(Active("XRayIcon"));
        var range = Get<Image>("Range").fillAmount;
        Run("click next", "frames 20");
        Assert.Equal(1, Get<inappurchase>("Menu").playerIndex);
        Assert.True(Active("Sniper") && Active("XRayIcon"));
        Assert.InRange(Get<Image>("Range").fillAmount, 0.11f, range - 0.2f);
    }

    [Fact]
    public void BuyYesBuysWithEnoughScoreAndOffersAVideoOtherwise()
    {
        Open("Menu");
        var said = Run("frames 1", "click next", "click BuyYes", "frames 1");
        Assert.Contains("haptic Success", said);
        Assert.Equal((1, 200), (PlayerPrefs.GetInt("Sniper"), Score));
        Assert.True(Active("Play") && !Active("Buy"));
        said = Run("click next", "click BuyYes", "frames 1");
        Assert.Contains("haptic Warning", said);
        Assert.Equal((0, 200), (PlayerPrefs.GetInt("Magnum"), Score));
        Assert.True(Active("WatchVideoPanel") && Active("Buy") && !Active("Play"));
    }

    [Fact]
    public void AWatchedVideoRewardsAnEnabledMenuOnTheMainThread()
    {
        Open("Menu");
        Run("frames 1", "click Bck", "click BuyYes", "click WatchVideoYes");
        Assert.Equal(1000, Score);
        Run("frames 1");
        Assert.Equal(1500, Score);
        Assert.False(Active("WatchVideoPanel"));
        Get<inappurchase>("Menu").enabled = false;
        Run("click WatchVideoYes", "frames 1");
        Assert.Equal(1500, Score);
    }

    [Fact]
    public void PlayAndMainMenuLoadTheirScenes()
    {
        Open("Menu");
        Run("frames 1", "click Bck", "click Play", "frames 1");
        Assert.Equal(("MainScene", 2), (Scene, PlayerPrefs.GetInt("playerIndex")));
        Run("load Menu", "frames 1", "click MainMenu", "frames 1");
        Assert.Equal("LevelSelection", Scene);
    }

    [Fact]
    public void SlidersSetTheVolumesAndVolumeMutesAndUnmutes()
    {
        Open("Menu");
        Run("slide music 0.3", "slide sound 0.6", "frames 1", "click Volume");
        Assert.Equal((0.3f, 0.6f), (Get<AudioSource>("Music").volume, Get<AudioSource>("Click").volume));
        Assert.Equal((0f, "muted"), (AudioListener.volume, Get<Image>("VolumeButton").sprite.name));
        Run("click Volume");
        Assert.Equal((1f, "sound on"), (AudioListener.volume, Get<Image>("VolumeButton").sprite.name));
    }

    [Fact]
    public void RateUsAndMoreGamesOpenTheStoreAndExitGameQuits()
    {
        Open("Menu");
        var said = Run("click RateUs", "click MoreGames", "click ExitGame");
        Assert.Contains("open URL https://play.google.com/store/apps/details?id=", said);
        Assert.Contains("open URL https://play.google.com/store/apps/developer?id=", said);
        Assert.True(Engine.quit);
    }

    [Fact]
    public void ThePurchaseCallbackUnlocksAllGuns()
    {
        Open("Menu");
        Get<inappurchase>("Menu").UnLockAllGuns();
        Assert.All(new[] { "Rifle", "Sniper", "Magnum" }, weapon => Assert.Equal(1, PlayerPrefs.GetInt(weapon)));
    }

    [Fact]
    public void AStrollerWalksNearbySlowlyAndAlternatesWithStandingUnlessAlwaysIdle()
    {
        Open("MainScene");
        Run("frames 1");
        var agent = Get<NavMeshAgent>("Deer");
        Assert.Equal(0.3f, agent.speed);
        Assert.Contains("isWalking=0.2", Get<Animator>("Deer").ToString());
        Assert.InRange(agent.destination.x, -5, 15);
        Assert.InRange(agent.destination.z, -5, 15);
        Run("frames 1200");
        Assert.Equal(0, agent.speed);
        Assert.False(Get<Enemy>("Deer").isWalkAtStart || Get<Enemy>("Rabbit").isWalkAtStart);
        Run("frames 1210");
        Assert.True(Get<Enemy>("Deer").isWalkAtStart);
    }

    [Fact]
    public void AShotAnimalFleesFarThenStopsAndNotOnceDead()
    {
        Open("MainScene");
        var said = Run("frames 1", "animal Fox AttackRun", "frames 30");
        var agent = Get<NavMeshAgent>("Fox");
        Assert.Contains("Fox plays Fox attack", said);
        Assert.Equal(1, agent.speed);
        Assert.Contains("isWalking=0.6", Get<Animator>("Fox").ToString());
        Assert.InRange(agent.destination.x, -24, 36);
        Assert.True(NavMesh.SamplePosition(agent.destination, out _, 1, ~0));
        Run("frames 1200");
        Assert.False(Get<Enemy>("Fox").isRunning);
        Assert.NotEqual(1, agent.speed);
        said = Run("animal Rabbit Dead", "animal Rabbit AttackRun", "frames 1");
        Assert.DoesNotContain("attack", said);
        Assert.False(Get<Enemy>("Rabbit").isRunning);
    }

    [Fact]
    public void APointOffTheNavmeshIsRepickedOnTheNextFrame()
    {
        Open("MainScene");
        var area = NavMesh.areas[0];
        NavMesh.areas.Clear();
        Run("frames 1", "animal Fox AttackRun", "frames 1");
        Assert.Equal((0f, 3.5f), (Get<Enemy>("Fox").timethink, Get<NavMeshAgent>("Fox").speed));
        NavMesh.areas.Add(area);
        Run("frames 1");
        Assert.Equal(1, Get<NavMeshAgent>("Fox").speed);
        Assert.InRange(Get<Enemy>("Fox").timethink, 5, 6);
    }

    [Fact]
    public void AnAttackerChasesThePlayerAndAttacksWithinReach()
    {
        Open("MainScene");
        Run("frames 1", "animal Bear AttackRun", "frames 1");
        Assert.Equal((Vector3.zero, 1f), (Get<NavMeshAgent>("Bear").destination, Get<NavMeshAgent>("Bear").speed));
        Get<Transform>("Player").position = new Vector3(-8, 0, 5);
        Run("frames 300");
        Assert.Equal(new Vector3(-8, 0, 5), Get<NavMeshAgent>("Bear").destination);
        Assert.Equal(0, Get<NavMeshAgent>("Bear").speed);
        Assert.Contains("isAttacking=True", Get<Animator>("Bear").ToString());
    }

    [Fact]
    public void ADeadAnimalStopsLosesItsMapItemAndGoesFiveSecondsLater()
    {
        Open("MainScene");
        var said = Run("frames 1", "animal Fox Dead", "frames 1");
        Assert.Contains("Fox plays Fox death", said);
        Assert.Contains("isDead=triggered", Get<Animator>("Fox").ToString());
        Assert.Equal(0, Get<NavMeshAgent>("Fox").speed);
        Assert.Null(Get<bl_MiniMapItem>("Fox"));
        Assert.True(Active("Fox"));
        Run("frames 300");
        Assert.False(Active("Fox"));
    }

    [Fact]
    public void OrgansStartHiddenAndActiveBodyPartsShowsTheFlaggedOnes()
    {
        Open("MainScene");
        Assert.DoesNotContain(new[] { "FoxHead", "FoxHeart", "FoxLung" }, Active);
        Run("animal Fox ActiveBodyParts");
        Assert.Equal(new[] { true, true, false }, new[] { "FoxHead", "FoxHeart", "FoxLung" }.Select(Active));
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
        Assert.Equal("x-ray", renderer.material.name);
    }

    [Fact]
    public void GroundCheckingFindsTheGroundBelowOrAGroundedController()
    {
        Open("MainScene");
        Assert.Contains("GroundChecking: True", Run("frames 1", "animal Fox GroundChecking"));
        Get<Transform>("Fox").position = new Vector3(6, 0.15f, -4);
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
        Assert.Equal(3, bodies.Length);
        Assert.All(bodies, body => Assert.Equal(new Vector3(0, 2, -3), body.velocity));
    }

    [Fact]
    public void AShellHitPlaysOneClipOnceAndSparksForThreeSeconds()
    {
        Open("MainScene");
        var said = Run("frames 1", "collide Shell");
        Assert.Matches("Shell plays shell hit [12] once", said);
        Assert.Single(Engine.objects, g => g.name == "ShellSpark(Clone)" && g.activeSelf);
        Run("frames 181");
        Assert.Null(Engine.Find("ShellSpark(Clone)"));
    }

    [Fact]
    public void ShellPitchFollowsSlowMotionDownToHalfAndAShellWithoutClipsMakesNoSound()
    {
        Open("MainScene");
        var audio = Get<AudioSource>("Shell");
        Time.timeScale = 0.8f;
        Run("frames 1");
        Assert.Equal(0.8f, audio.pitch);
        Time.timeScale = 0.2f;
        Run("frames 1");
        Assert.Equal(0.5f, audio.pitch);

        Open("MainScene");
        Get<ShellDrop>("Shell").Sounds = new AudioClip[0];
        Time.timeScale = 0.2f;
        var said = Run("frames 1", "collide Shell");
        Assert.Equal(1, Get<AudioSource>("Shell").pitch);
        Assert.DoesNotContain("plays", said);
        Assert.NotNull(Engine.Find("ShellSpark(Clone)"));
    }

    [Fact]
    public void ArrowKeysMoveThePlayerAlongWorldAxesAndCombine()
    {
        Open("MainScene");
        Run("hold UpArrow", "hold RightArrow", "frames 60", "release UpArrow", "frames 60");
        var position = Get<Transform>("Player").position;
        Assert.Equal((6, 0, 3), (Math.Round(position.x, 3), position.y, Math.Round(position.z, 3)));
    }

    [Fact]
    public void AdHandlerRunsActionsFromAnyThreadInItsNextUpdate()
    {
        Open("Menu");
        var handler = Get<AdHandler>("Ads");
        var ran = new List<string>();
        var worker = new Thread(() => handler.ExecuteOnMainThread(() =>
        {
            ran.Add("queued by a thread");
            handler.ExecuteOnMainThread(() => ran.Add("queued by an action"));
        }));
        worker.Start();
        worker.Join();
        Assert.Empty(ran);
        Run("frames 1");
        Assert.Equal(new[] { "queued by a thread", "queued by an action" }, ran);
        handler.RemoveFromParent();
        Run("frames 1");
        Assert.Null(Get<AdHandler>("Ads"));
    }
}
