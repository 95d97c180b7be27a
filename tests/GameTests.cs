/*
 * Plays the example's scene through Scene's input methods and asserts on what it shows, saves and
 * prints. For each test xUnit builds a new instance: the constructor sends Console output to a
 * StringWriter, points PlayerPrefs at a fresh temp file, resets the static SliceMovement.center
 * and launches the Google scene; Dispose unloads the engine and deletes the file. TapWhen turns
 * the moving slice's offset from the stack centre into timed taps, and Perfect, Cut_Both_Axes and
 * GameOver are conditions on that offset. Parallel runs are off because the engine, PlayerPrefs,
 * Console and the pop-up statics are shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene from an empty PlayerPrefs store, as a person would.
public class GameTests : IDisposable
{
    /// <summary>
    /// Tests search this for log text, such as "not paid" or "AdMob: interstitial".
    /// </summary>
    StringWriter output = new StringWriter();
    Scene scene;

    public GameTests()
    {
        Console.SetOut(output);
        // Launch keeps this same file, so a relaunch within one test sees what was saved before
        // it.
        PlayerPrefs.file = Path.GetTempFileName();
        // The centre is static and would otherwise carry a previous test's stack position into
        // Offset.
        SliceMovement.center = Vector3.zero;
        Launch(App_Stores.Google);
    }

    public void Dispose()
    {
        // The engine may already be unloaded, since TutorialAndBackKey quits it itself.
        if (Engine.loaded)
        {
            Engine.Unload();
        }
        File.Delete(PlayerPrefs.file);
    }

    /// <summary>
    /// Any loaded scene is unloaded first. The wait of 2 seconds passes the 1.5-second loading
    /// delay, so tests start on the main menu.
    /// </summary>
    void Launch(App_Stores store)
    {
        if (Engine.loaded)
        {
            Engine.Unload();
        }
        scene = Scene.Load(store);
        scene.Wait(2);
    }

    /// <summary>
    /// Relies on Find skipping inactive objects, as in Unity, so a hidden panel reads as not shown.
    /// </summary>
    static bool Shown(string name)
    {
        return GameObject.Find(name) != null;
    }

    /// <summary>
    /// First throws when the panel has no Text of that name, which fails the test there.
    /// </summary>
    static string Text(string panel, string name)
    {
        return GameObject.Find(panel).GetComponentsInChildren<Text>().First(t => t.name == name).text;
    }

    Sprite ImageOf(string name)
    {
        return GameObject.Find(name).GetComponent<Image>().sprite;
    }

    /// <summary>
    /// The slice moves on one axis and is lined up on the other, so adding the x and z differences
    /// gives its distance along the moving axis: a slice at x 3, z 0 with the centre at zero gives
    /// 3.
    /// </summary>
    float Offset()
    {
        Transform slice = scene.Slice();
        return Math.Abs(slice.position.x - SliceMovement.center.x + slice.position.z - SliceMovement.center.z);
    }

    // The moving slice starts lined up with the stack's top on the axis it does not move on.
    float Lateral()
    {
        // Measured from the origin, so this is 0 only while the stack's top is centred there, as
        // the restart and revive tests expect.
        return Math.Min(Math.Abs(scene.Slice().position.x), Math.Abs(scene.Slice().position.z));
    }

    /// <summary>
    /// Steps frame by frame until the wanted offset is seen, then taps and returns that offset.
    /// There is no frame limit, so a condition the movement never meets keeps it stepping.
    /// </summary>
    float TapWhen(Func<float, bool> wanted)
    {
        float offset = Offset();
        for (; !wanted(offset); offset = Offset())
        {
            Engine.Step(Scene.Frame);
        }
        scene.Tap();
        return offset;
    }

    void Play()
    {
        Assert.True(scene.Click("play_Btn"));
        scene.Wait(1);
    }

    void Perfect()
    {
        // The tests rely on an offset of at most 0.2 being placed as a perfect: full size and
        // snapped to the stack.
        TapWhen(o => o <= 0.2f);
    }

    void Cut_Both_Axes()
    {
        // Two placements, each cutting 2 to 4 units off.
        TapWhen(o => o > 2f && o < 4f);
        TapWhen(o => o > 2f && o < 4f);
    }

    void GameOver()
    {
        // An offset of at least the slice's width leaves no overlap with the stack. The 3-second
        // wait lets the game-over screen come up.
        TapWhen(o => o >= scene.Slice().localScale.x);
        scene.Wait(3);
    }

    [Fact]
    public void Launch_LeavesTheMainMenuWithTheSavedPlayerAndTheDefaultGradient()
    {
        Assert.True(Shown("Main_Gui"));
        Assert.False(Shown("Loading_Gui") || Shown("Game_Gui") || Shown("Shop_Gui"));
        Level_Manager level = scene.level_Manager;
        Assert.Equal("Cylinder", level.DefaultBase.GetComponent<MeshFilter>().mesh.name);
        Assert.Equal("Cylinder", GameObject.Find("Column3").GetComponent<MeshFilter>().mesh.name);
        Assert.Equal((Color)level.Gradients[level.defaultIndex].topGradient, level.spriteGradient.GetColor("_ColorTop"));
        float height = GameObject.Find("Column0Parent").transform.localScale.y;
        scene.Wait(0.2f);
        Assert.NotEqual(height, GameObject.Find("Column0Parent").transform.localScale.y);
        Assert.Equal("soundIsOn", ImageOf("sound_Toggle").name);
        Assert.Equal("no_Ads", ImageOf("noAds_Btn").name);
    }

    [Fact]
    public void Play_ShowsTheGameAtTheGameSizeAndMovesTheFirstSlice()
    {
        Play();
        Assert.True(Shown("Game_Gui") && !Shown("Main_Gui"));
        Assert.Equal(9f, scene.camera.orthographicSize);
        Vector3 position = scene.Slice().position;
        scene.Wait(0.1f);
        Assert.NotEqual(position, scene.Slice().position);
    }

    [Fact]
    public void Stack_KeepsThePartOverTheStackAndCountsTheScore()
    {
        Play();
        float speed = scene.sliceManager.speed;
        float offset = TapWhen(o => o > 2f && o < 4f);
        // The first placed slice sits at y 5.25.
        Transform placed = scene.sliceManager.sliceParent.GetComponentsInChildren<Transform>().Where(t => t.position.y == 5.25f).Single();
        // One side stays 12 and the other loses the offset. With an offset of 3 the scales sum to
        // 12 + 9 = 21, and the kept part's centre moves 3 / 2 = 1.5.
        Assert.Equal(24f - offset, placed.localScale.x + placed.localScale.z, 3);
        Assert.Equal(offset / 2f, Math.Abs(placed.position.x + placed.position.z), 3);
        Assert.Equal("1", Text("Game_Gui", "score_Txt"));
        Assert.Equal(speed + scene.sliceManager.incrSpeed, scene.sliceManager.speed);
        Assert.Single(GameObject.FindObjectsOfType<SliceMovement>(), s => !s.GetComponent<Rigidbody>().isKinematic);
        Assert.NotEqual(placed.GetComponent<MeshRenderer>().material.color, scene.Slice().GetComponent<MeshRenderer>().material.color);
        for (int i = 0; i < 3; i++)
        {
            Perfect();
        }
        // The camera rises above its start height of 8 as the stack grows.
        Assert.True(scene.camera.transform.position.y > 8f);
        Assert.Equal("4", Text("Game_Gui", "score_Txt"));
        // the run of perfects is kept across runs until a miss, so this run ends as every run does
        GameOver();
    }

    [Fact]
    public void Perfect_SnapsWinsAConsumableAndCountsTheRunOfPerfects()
    {
        Play();
        Perfect();
        Perfect();
        // After the second perfect, the placed slice is at 5.25 + 1.5 = 6.75.
        Transform placed = scene.sliceManager.sliceParent.GetComponentsInChildren<Transform>().Where(t => t.position.y == 6.75f).Single();
        Assert.Equal(new Vector3(12, 1.5f, 12), placed.localScale);
        Assert.Equal(0f, placed.position.x + placed.position.z);
        Assert.Equal(2, scene.level_Manager.PerfectParticles[1].bursts.Length);
        Assert.True(Shown("Text3D"));
        // Each perfect wins one consumable, and the two are saved at game over.
        Assert.Equal(2, scene.ui_Manager.Consumables);
        GameOver();
        Assert.Equal(2, PlayerPrefs_Saves.LoadConsumables());
    }

    [Fact]
    public void GameOver_SavesTheBestScoreWidensTheCameraAndShowsTheScreen()
    {
        Play();
        for (int i = 0; i < 6; i++)
        {
            Perfect();
        }
        GameOver();
        Assert.Equal(6, PlayerPrefs_Saves.LoadBestScore());
        Assert.Contains("reported best score 6", output.ToString());
        // After game over, the camera's lower edge (its height minus its size) reaches the base.
        Assert.True(scene.camera.transform.position.y - scene.camera.orthographicSize <= scene.level_Manager.Base.position.y);
        Assert.True(Shown("GameOver_Gui") && Shown("revive_Btn") && Shown("consumables_Btn"));
        Assert.Equal("6", Text("GameOver_Gui", "score_Txt"));
        Assert.Equal("6", Text("GameOver_Gui", "bestScore_Txt"));
        Assert.Equal("6", Text("GameOver_Gui", "reward_Txt"));
        // No interstitial shows after the first game over; the second game over shows an AdMob
        // one.
        Assert.DoesNotContain("interstitial", output.ToString());
        Assert.True(scene.Click("restart_Btn"));
        scene.Wait(1);
        GameOver();
        Assert.Equal(6, PlayerPrefs_Saves.LoadBestScore());
        Assert.Contains("AdMob: interstitial", output.ToString());
        // A score of 6 opens no rate pop-up.
        Assert.Null(MobileNativeRateUs.open);
    }

    [Fact]
    public void RatePopUp_AsksAtFortyUntilAnsweredRateOrNo()
    {
        Play();
        // Score is set directly to reach 40 without placing 40 slices. REMIND lets the pop-up ask
        // again; DECLINED stops it, so a score of 41 opens none.
        scene.ui_Manager.Score = 40;
        GameOver();
        MobileNativeRateUs.open.Answer(MNDialogResult.REMIND);
        Assert.True(scene.Click("restart_Btn"));
        scene.Wait(1);
        scene.ui_Manager.Score = 40;
        GameOver();
        MobileNativeRateUs.open.Answer(MNDialogResult.DECLINED);
        Assert.True(scene.Click("restart_Btn"));
        scene.Wait(1);
        scene.ui_Manager.Score = 41;
        GameOver();
        Assert.Null(MobileNativeRateUs.open);
    }

    [Fact]
    public void Restart_StartsANewRunWithANewGradient()
    {
        Play();
        for (int i = 0; i < 2; i++)
        {
            Cut_Both_Axes();
            GameOver();
            Assert.True(scene.Click("restart_Btn"));
            scene.Wait(1);
            Assert.Equal("0", Text("Game_Gui", "score_Txt"));
            Assert.Single(scene.sliceManager.sliceParent.GetComponentsInChildren<SliceMovement>());
            Assert.Equal(0f, Lateral());
            Assert.Equal(new Vector3(0, 8, 0), scene.camera.transform.position);
            Assert.Equal(9f, scene.camera.orthographicSize);
            Level_Manager level = scene.level_Manager;
            // Single fails unless exactly one gradient's top colour is the applied one, and that
            // same entry's rim colour must be applied too.
            Gradients_Info gradient = level.Gradients.Single(g => ((Color)g.topGradient).Equals(level.spriteGradient.GetColor("_ColorTop")));
            Assert.Equal((Color)gradient.rimColor, level.vertexRimColor.GetColor("_RimColor"));
        }
    }

    [Fact]
    public void Menu_GoesBackToTheMainMenuSize()
    {
        Play();
        GameOver();
        Assert.True(scene.Click("menu_Btn"));
        scene.Wait(1);
        Assert.True(Shown("Main_Gui") && !Shown("GameOver_Gui"));
        Assert.Equal(14f, scene.camera.orthographicSize);
    }

    [Fact]
    public void Revive_RecentersTheStackAndPlaysOnOnce()
    {
        Play();
        Cut_Both_Axes();
        GameOver();
        Transform lost = scene.sliceManager.LoseSlice;
        Assert.True(scene.Click("revive_Btn"));
        // The lost slice is hidden at once, before any frame runs.
        Assert.False(lost.gameObject.activeSelf);
        scene.Wait(3.5f);
        // Skip(1) drops sliceParent's own transform, which GetComponentsInChildren lists first.
        // Every slice below the moving one must then be centred, with x + z = 0.
        Assert.All(scene.sliceManager.sliceParent.GetComponentsInChildren<Transform>().Skip(1).Where(t => t.position.y < scene.Slice().position.y), t => Assert.Equal(0f, t.position.x + t.position.z, 3));
        Assert.Equal(9f, scene.camera.orthographicSize);
        Assert.Equal(new Vector3(12, 1.5f, 12), scene.Slice().localScale);
        Assert.Equal(0f, Lateral());
        Assert.Equal("3", Text("Game_Gui", "score_Txt"));
        Perfect();
        Assert.Equal("4", Text("Game_Gui", "score_Txt"));
        GameOver();
        // A second revive is refused, so Click returns false.
        Assert.False(scene.Click("revive_Btn"));
    }

    [Fact]
    public void EarnConsumables_AddsTheRewardOnce()
    {
        Play();
        Perfect();
        TapWhen(o => o > 2f && o < 4f);
        GameOver();
        Assert.True(scene.Click("consumables_Btn"));
        Assert.Contains("rewarded video", output.ToString());
        // This is one consumable from the perfect plus the reward for a run that scored 2.
        Assert.Equal(1 + 2, PlayerPrefs_Saves.LoadConsumables());
        Assert.False(scene.Click("consumables_Btn"));
    }

    [Fact]
    public void Shop_BuysWithEnoughSelectsAndKeepsItAfterARestart()
    {
        // Saved before the shop opens, so the shop shows 60.
        PlayerPrefs_Saves.SaveConsumables(60);
        Assert.True(scene.Click("shop_Btn"));
        scene.Wait(1);
        Assert.Equal("60", Text("Shop_Gui", "consumables_Txt"));
        Assert.True(scene.Click("Button Cube"));
        scene.Wait(1);
        // Buying Cube for 50 out of 60 leaves 10.
        Assert.Equal(10, PlayerPrefs_Saves.LoadConsumables());
        Assert.True(Shown("Main_Gui") && !Shown("Shop_Gui"));
        Assert.Equal("Cube", scene.level_Manager.DefaultBase.GetComponent<MeshFilter>().mesh.name);

        // Relaunching on the same PlayerPrefs file keeps Cube selected and unlocked.
        Launch(App_Stores.Google);
        Assert.Equal("Cube", scene.level_Manager.DefaultBase.GetComponent<MeshFilter>().mesh.name);
        Assert.True(scene.Click("shop_Btn"));
        scene.Wait(1);
        Assert.DoesNotContain(GameObject.Find("Button Cube").GetComponentsInChildren<Image>(), i => i.name == "Lock");
        Assert.True(scene.Click("Button Prism"));
        // Three frames catch the lock's colour after it has left white. Prism at 200 costs more
        // than the 10 left, so nothing is spent.
        scene.Wait(0.05f);
        Assert.Contains("Sound: PlayerCancel", output.ToString());
        Assert.NotEqual(new Color(1, 1, 1), GameObject.Find("Button Prism").GetComponentsInChildren<Image>().First(i => i.name == "Lock").color);
        Assert.Equal(10, PlayerPrefs_Saves.LoadConsumables());
        Assert.True(scene.Click("Button Cylinder"));
        scene.Wait(1);
        Assert.Equal("Cylinder", PlayerPrefs_Players.LoadSelectedPlayer_Name());
    }

    [Fact]
    public void TutorialAndBackKey()
    {
        Assert.True(scene.Click("tutorial_Btn"));
        Assert.True(Shown("Tutorial_Gui"));
        Assert.True(scene.Click("skip_Btn"));
        Assert.False(Shown("Tutorial_Gui"));
        scene.Click("tutorial_Btn");
        // Back closes the tutorial and leaves the shop. Presses in a game and on the game-over
        // screen leave the engine loaded, and only the press on the main menu unloads it.
        scene.Back();
        Assert.False(Shown("Tutorial_Gui"));
        scene.Click("shop_Btn");
        scene.Wait(1);
        scene.Back();
        scene.Wait(1);
        Assert.True(Shown("Main_Gui") && !Shown("Shop_Gui"));
        Play();
        scene.Back();
        GameOver();
        scene.Back();
        Assert.True(Engine.loaded);
        Assert.True(scene.Click("menu_Btn"));
        scene.Wait(1);
        scene.Back();
        Assert.False(Engine.loaded);
    }

    [Fact]
    public void Sound_SwitchesTheListenerAndStaysOffAfterARestart()
    {
        Assert.True(scene.Click("sound_Toggle"));
        // Sound off sets the listener volume to 0 and is saved, so it stays off after a relaunch.
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal("soundIsOff", ImageOf("sound_Toggle").name);
        Launch(App_Stores.Google);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal("soundIsOff", ImageOf("sound_Toggle").name);
        Assert.True(scene.Click("sound_Toggle"));
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void NoAds_GoogleAnswersUnpaidOtherStoresComingSoon()
    {
        // On Google the button calls InAppManager, which refuses while answerPaid is false. On
        // Amazon a message pop-up opens instead.
        Assert.True(scene.Click("noAds_Btn"));
        Assert.Contains("not paid", output.ToString());
        Assert.True(PlayerPrefs_Saves.LoadCanShowAds());
        Assert.Equal("no_Ads", ImageOf("noAds_Btn").name);
        Launch(App_Stores.Amazon);
        Assert.True(scene.Click("noAds_Btn"));
        Assert.NotNull(MobileNativeMessage.open);
    }

    [Fact]
    public void NoAdsBought_RewardsWithoutVideoAndNoInterstitial()
    {
        // Once paid, ads are off, so the consumables reward comes without a rewarded video: 1 from
        // the perfect plus 1 for a score of 1.
        scene.inAppManager.answerPaid = true;
        Assert.True(scene.Click("noAds_Btn"));
        Assert.Equal("pro_Ads", ImageOf("noAds_Btn").name);
        Play();
        Perfect();
        GameOver();
        Assert.True(scene.Click("consumables_Btn"));
        Assert.Equal(2, PlayerPrefs_Saves.LoadConsumables());
        Assert.True(scene.Click("restart_Btn"));
        scene.Wait(1);
        GameOver();
        Assert.DoesNotContain("rewarded video", output.ToString());
        Assert.DoesNotContain("interstitial", output.ToString());
    }

    [Fact]
    public void LeaderboardAndRate()
    {
        Play();
        Perfect();
        GameOver();
        Assert.True(scene.Click("rate_Btn"));
        Assert.Contains("Open URL: market://", output.ToString());
        Assert.True(scene.Click("menu_Btn"));
        scene.Wait(1);
        Assert.True(scene.Click("leaderBoard_Btn"));
        Assert.Contains("Leaderboard: best score 1", output.ToString());
    }

    [Fact]
    public void AdminDevice_PrintsTheIdAndGrantsNothingHere()
    {
        // The admin object's showID makes the launch print the id, and the device is granted no
        // consumables.
        Assert.Contains("YOUR ID IS " + SystemInfo.deviceUniqueIdentifier, output.ToString());
        Assert.Equal(0, PlayerPrefs_Saves.LoadConsumables());
    }
}
