/*
 * Runs the game end to end through `Player`, which takes text commands such as "click name",
 * "press", "release" and "wait seconds". Each test then checks the screens, HUD texts, feet and
 * level state by looking up scene objects by name. xUnit builds a new `GameTests` for each test,
 * so the constructor clears `PlayerPrefs` and starts `Player` before every test. `Level` and
 * `Walker` read static singletons, so the assembly attribute turns off parallel runs and tests run
 * one at a time. Most tests call `Play` first, then use `Step` or raw press and wait commands, and
 * assert afterwards.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game, played through the player: its scene, its commands and the stand-in's player loop.
/// </summary>
public class GameTests
{
    /// <summary>
    /// `Walker` reads `Level.CurrentPlayer` on every access, so it follows any change to that
    /// field, including the null set in the touch test.
    /// </summary>
    private static LevelController Level => LevelController.Instance;
    private static WalkController Walker => Level.CurrentPlayer;

    /// <summary>
    /// Prefs are cleared before `Player.Start`. A test that seeds `Prefs` has to call
    /// `Player.Start` again after seeding.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        Player.Start();
    }

    private static T Screen<T>() where T : GUIScreen => GUIController.Instance.FoundScreen<T>();

    /// <summary>
    /// Returns the first component in `GetComponentsInChildren` order whose name matches exactly.
    /// If none matches it returns null, and the caller's member access throws instead of failing an
    /// assertion.
    /// </summary>
    private static T Part<T>(Component root, string name) where T : Component =>
        Array.Find(root.GetComponentsInChildren<T>(), c => c.name == name);

    private static TextMeshProUGUI Hud(string name) => Part<TextMeshProUGUI>(Screen<ScreenGameplay>(), name);

    /// <summary>
    /// Looks under the walker for a `Transform` by name and returns its `GameObject`, so the test
    /// can check whether an effect is active.
    /// </summary>
    private static GameObject FX(string name) => Part<Transform>(Walker, name).gameObject;

    /// <summary>
    /// The half-second wait gives the title time to switch to gameplay before the test sends any
    /// input.
    /// </summary>
    private static void Play()
    {
        Player.Do("click startButton");
        Player.Do("wait 0.5");
    }

    /// <summary>
    /// `hold` sets how long the foot stays lifted, and so how far it travels. The final wait lets
    /// the landing resolve before the test checks anything.
    /// </summary>
    private static void Step(float hold)
    {
        Player.Do("press");
        // With the invariant culture, a hold of 0.7 is sent as "wait 0.7" and not "wait 0,7" under
        // a comma-decimal culture.
        Player.Do(FormattableString.Invariant($"wait {hold}"));
        Player.Do("release");
        Player.Do("wait 0.5");
    }

    [Fact]
    public void TitleShowsRecordAndLevelsAndSpringsInUntilHidden()
    {
        // With `LevelCount` set to 3, the title should show 3 as the current level and 4 as the
        // next. Both prefs are set before the restart below.
        Prefs.Record = 5;
        Prefs.LevelCount = 3;
        Player.Start();
        Player.Do("wait 1");

        var title = Screen<ScreenGameStart>();
        Assert.True(title.gameObject.activeSelf);
        Assert.Equal("5", Part<TextMeshProUGUI>(title, "txtBestScore").text);
        Assert.Equal("3", Part<TextMeshProUGUI>(title, "curLevel").text);
        Assert.Equal("4", Part<TextMeshProUGUI>(title, "nextLevel").text);
        Assert.Equal(1f, Part<Button>(title, "settingsButton").transform.localScale.x, 2);
        Assert.Equal(1f, Part<Button>(title, "noAdsButton").transform.localScale.x, 2);
        Assert.Equal(1f, Part<TextMeshProUGUI>(title, "txtBestScore").transform.parent.localScale.x, 2);
        Assert.Equal(-80f, Part<RectTransform>(title, "slider").localPosition.y, 1);
        Assert.True(Part<RectTransform>(title, "crossPromoPanel").gameObject.activeSelf);
        Assert.False(GMUnified.GMHZ_Show.Instance.isBannerShown);

        // Clicking start shrinks the settings and no-ads buttons to scale 0 straight away. No wait
        // is issued before the check.
        Player.Do("click startButton");
        Assert.Equal(0f, Part<Button>(title, "settingsButton").transform.localScale.x);
        Assert.Equal(0f, Part<Button>(title, "noAdsButton").transform.localScale.x);
    }

    [Fact]
    public void AdsDisabledHideCrossPromoAndBanner()
    {
        Prefs.IsAdsDisable = true;
        Player.Start();
        Play();

        Assert.False(Part<RectTransform>(Screen<ScreenGameStart>(), "crossPromoPanel").gameObject.activeSelf);
        Assert.False(GMUnified.GMHZ_Show.Instance.isBannerShown);
    }

    [Fact]
    public void SettingsOpenOverTitleAndCloseBackToIt()
    {
        Player.Do("click settingsButton");
        Assert.True(Screen<ScreenSettingsPopup>().gameObject.activeSelf);
        Assert.False(Screen<ScreenGameStart>().gameObject.activeSelf);

        Player.Do("click closeButton");
        Assert.False(Screen<ScreenSettingsPopup>().gameObject.activeSelf);
        Assert.True(Screen<ScreenGameStart>().gameObject.activeSelf);
    }

    [Fact]
    public void PlayShowsHudAndRechecksPlatformsWithoutScoring()
    {
        // The right foot is placed off its start before `Play`. Play must then re-check which
        // platform each foot is on, setting `currentPlatformRight` to 1, while `Prefs.Score` stays
        // 0.
        Walker.rightFoot.MovePosition(new Vector3(0.2f, 0, 1.5f));
        Play();

        Assert.False(Screen<ScreenGameStart>().gameObject.activeSelf);
        Assert.True(Screen<ScreenGameplay>().gameObject.activeSelf);
        Assert.Equal("0", Hud("scoreTxt").text);
        Assert.Equal("1", Hud("curLevel").text);
        Assert.Equal("2", Hud("nextLevel").text);
        Assert.False(Part<Image>(Screen<ScreenGameplay>(), "fadeImage").gameObject.activeSelf);
        Assert.True(GMUnified.GMHZ_Show.Instance.isBannerShown);
        Assert.Equal(1, Level.currentPlatformRight);
        Assert.Equal(0.125f, Part<Image>(Screen<ScreenGameplay>(), "lvlProgress").fillAmount, 3);
        Assert.Equal(0, Prefs.Score);
    }

    [Fact]
    public void PressLiftsTheRightFootAndReleaseLowersIt()
    {
        Play();
        // A 0.2 s press must lift the right foot above 0.05. After release and 0.3 s, the foot
        // must be back at height 0 and the left foot must not have moved.
        Player.Do("press");
        Player.Do("wait 0.2");
        Assert.True(Walker.rightFoot.position.y > 0.05f);

        Player.Do("release");
        Player.Do("wait 0.3");
        Assert.Equal(0f, Walker.rightFoot.position.y);
        Assert.Equal(0f, Walker.leftFoot.position.z);
    }

    [Fact]
    public void PressDuringAStepDoesNothing()
    {
        Play();
        Player.Do("press");
        Player.Do("wait 0.5");
        // The second press comes while the first step is still lifted. The left foot staying at z
        // 0 shows that the press was ignored.
        Player.Do("press");
        Player.Do("wait 0.5");

        Assert.Equal(0f, Walker.leftFoot.position.z);
        Assert.True(Walker.rightFoot.position.z > 1f);
    }

    [Fact]
    public void TouchesAreIgnoredWithNoPlayerOrOnceFinished()
    {
        Play();
        // With `isFinish` set, a full `Step(1)` must leave the right foot at its start z of -1.5.
        Level.isFinish = true;
        Step(1);
        Assert.Equal(-1.5f, Walker.rightFoot.position.z);

        Level.isFinish = false;
        Level.CurrentPlayer = null;
        // With no current player, pointer events with null data must not throw. The test passes if
        // these two calls return.
        SceneBuilder.Input.OnPointerDown(null);
        SceneBuilder.Input.OnPointerUp(null);
    }

    [Fact]
    public void LandingPastAPlatformPlaysTheStepAndScores()
    {
        // Clears the last sound so the "step" assertion can only come from this test's landing.
        AudioSource.lastPlayed = null;
        Play();
        float labelY = Hud("scoreAdd").transform.localPosition.y;
        Step(1);

        Assert.Equal("step", AudioSource.lastPlayed.name);
        Assert.Equal(1, Level.currentPlatformRight);
        Assert.Equal(0, Level.currentPlatformLeft);
        Assert.Equal("1", Hud("scoreTxt").text);
        Assert.Equal("+1", Hud("scoreAdd").text);
        // The "+1" label must have risen above the height it had before the step.
        Assert.True(Hud("scoreAdd").transform.localPosition.y > labelY);
        Assert.Equal("1", Hud("record").text);
        Assert.Equal(0.125f, Part<Image>(Screen<ScreenGameplay>(), "lvlProgress").fillAmount, 3);
        Assert.True(Screen<ScreenGameplay>().gameObject.activeSelf);

        // Steps alternate feet, so the second step puts the left foot on platform 2 and raises the
        // score to 2.
        Step(1);
        Assert.Equal(2, Level.currentPlatformLeft);
        Assert.Equal(2, Prefs.Score);
    }

    [Fact]
    public void ScoreAboveRecordBecomesRecordAndPopsBannersOnce()
    {
        // With a record of 1, the first step only ties it, so the score text stays white and no
        // banner shows. The second step beats the record.
        Prefs.Record = 1;
        Play();
        Step(1);
        Assert.Equal(Color.white, Hud("scoreTxt").color);
        Assert.False(Hud("newRecord").gameObject.activeSelf);

        Step(1);
        Assert.Equal(2, Prefs.Record);
        Assert.Equal(0f, Hud("scoreTxt").color.r, 2);
        Assert.True(Hud("scoreTxt").transform.localScale.x > 1.1f);
        Assert.True(Hud("newRecord").gameObject.activeSelf);
        var loseRecord = Screen<ScreenLose>().newRecord;
        Assert.True(loseRecord.activeSelf);
        // The lose screen's record badge is animating, so its scale after 0.2 s must differ from
        // the scale read here.
        float scale = loseRecord.transform.localScale.x;
        Player.Do("wait 0.2");
        Assert.NotEqual(scale, loseRecord.transform.localScale.x);

        // A third record-beating step updates the record to 3. By then the HUD banner has faded to
        // alpha 0, so it pops only once.
        Step(1);
        Player.Do("wait 0.3");
        Assert.Equal(3, Prefs.Record);
        Assert.Equal(0f, Hud("newRecord").color.a);
    }

    [Fact]
    public void LongStepLoses()
    {
        Play();
        Player.Do("press");
        // Holding for 2 s stretches the step past the allowed foot distance, and the game ends
        // with both foot effects on.
        Player.Do("wait 2");

        Assert.True(Level.isFinish);
        Assert.True(Walker.isLose);
        Assert.True(FX("rightFootFX").activeSelf);
        Assert.True(FX("leftFootFX").activeSelf);
    }

    [Fact]
    public void LongStepIsCheckedBetweenStepsOnAMovingPlatform()
    {
        Play();
        for (int i = 0; i < 5; i++) Step(1);
        Assert.Equal(5, Level.currentPlatformRight);
        Assert.False(Level.isFinish);

        // After five steps the right foot stands on the moving platform 5. Lowering
        // `maxFootDistance` to 1 lets the loss show up while no key is held.
        Walker.maxFootDistance = 1f;
        Player.Do("wait 1.6");
        Assert.True(Walker.isLose);
        Assert.Equal(0.6f, Part<Image>(Screen<ScreenGameplay>(), "fadeImage").color.a, 2);
    }

    [Fact]
    public void GodModeKeepsLongStepAndLostPlatformFromLosing()
    {
        Play();
        // In god mode, landing on a lost platform and then holding for 2 s must not end the game.
        // The left foot stays fixed while the right one is held.
        Level.isGodMode = true;
        Walker.isLosePlatform = true;
        Step(1);
        Walker.isLosePlatform = false;
        Player.Do("press");
        Player.Do("wait 2");
        float z = Walker.leftFoot.position.z;
        Player.Do("wait 0.5");

        Assert.Equal(z, Walker.leftFoot.position.z);
        Assert.True(Walker.rightFoot.position.z > 1f);
        Assert.False(Level.isFinish);
        Assert.False(FX("leftFootFX").activeSelf);
    }

    [Fact]
    public void LandingShortOfTheNextPlatformLoses()
    {
        Play();
        // A 0.7 s hold lands short of the next platform. Only the right foot's effect turns on.
        Step(0.7f);

        Assert.True(Level.isFinish);
        Assert.True(FX("rightFootFX").activeSelf);
        Assert.False(FX("leftFootFX").activeSelf);
    }

    [Fact]
    public void LandingOnALostPlatformLoses()
    {
        Play();
        Walker.isLosePlatform = true;
        Step(1);

        Assert.True(Level.isFinish);
        Assert.True(Walker.isLose);
    }

    [Fact]
    public void MovingPlatformGoesBackAndForthAndCarriesItsFoot()
    {
        Play();
        for (int i = 0; i < 5; i++) Step(1);
        // The test records the foot's offset from platform 5 and the platform's z. The offset must
        // stay the same while the platform moves, to 3 places. After 4 s in all, the platform is
        // back at its start z, to 2 places.
        var platform = Level.GetCurrentPlatform(true).transform;
        float offset = Walker.rightFoot.position.z - platform.position.z;
        float z = platform.position.z;

        Player.Do("wait 0.5");
        Assert.NotEqual(z, platform.position.z);
        Assert.Equal(offset, Walker.rightFoot.position.z - platform.position.z, 3);

        Player.Do("wait 3.5");
        Assert.Equal(z, platform.position.z, 2);

        // With both feet on moving platforms, a foot lands on the next moving one and stays there.
        Level.GetNextPlatform(true).AddComponent<MoveOnLine>();
        // After two more steps onto platforms given `MoveOnLine`, the right foot is on platform 7
        // and the game has not ended.
        Step(1);
        Level.GetNextPlatform(false).AddComponent<MoveOnLine>();
        Step(1);
        Assert.Equal(7, Level.currentPlatformRight);
        Assert.False(Walker.isLose);
    }

    [Fact]
    public void LosingMakesARagdollDimsTheHudAndRestartsFromTitle()
    {
        // A leftover score of 4 is seeded so the restart can be seen to reset it to 0.
        Prefs.Score = 4;
        Play();
        Player.Do("press");
        Player.Do("wait 2");
        Player.Do("release");

        // These checks cover the ragdoll switch on the right foot: gravity on, not kinematic, no
        // constraints, the "Ragdoll" tag, layer 13, collider off, and a 40-degree swing limit on
        // the leg joint.
        Assert.False(Walker.rightFoot.isKinematic);
        Assert.True(Walker.rightFoot.useGravity);
        Assert.Equal(RigidbodyConstraints.None, Walker.rightFoot.constraints);
        Assert.Equal("Ragdoll", Walker.rightFoot.tag);
        Assert.Equal(13, Walker.rightFoot.gameObject.layer);
        Assert.False(Walker.rightFoot.GetComponent<Collider>().enabled);
        Assert.Equal(40f, Part<CharacterJoint>(Walker, "RightLeg").swing1Limit.limit);

        Player.Do("wait 1.5");
        Assert.Equal(0.6f, Part<Image>(Screen<ScreenGameplay>(), "fadeImage").color.a, 2);
        Assert.True(Screen<ScreenLose>().gameObject.activeSelf);
        Assert.False(Screen<ScreenGameplay>().gameObject.activeSelf);

        Player.Do("click restartButton");
        Assert.Equal(0, Prefs.Score);
        Assert.True(Screen<ScreenGameStart>().gameObject.activeSelf);
        Assert.False(Level.isFinish);
    }

    [Fact]
    public void ReachingTheLastPlatformFinishesTheLevelOnce()
    {
        Play();
        // Nine steps reach platform 9, which finishes the level. The fade is past half alpha at
        // 0.9 s. By 1.2 s the title shows level 2, and `LevelCount` has gone from 1 to 2.
        for (int i = 0; i < 9; i++) Step(1);

        Assert.True(Level.isFinish);
        Assert.Equal(9, Level.currentPlatformRight);
        Player.Do("wait 0.9");
        Assert.True(Part<Image>(Screen<ScreenGameplay>(), "fadeImage").color.a > 0.5f);
        Player.Do("wait 0.3");
        Assert.True(Screen<ScreenGameStart>().gameObject.activeSelf);
        Assert.Equal("2", Part<TextMeshProUGUI>(Screen<ScreenGameStart>(), "curLevel").text);
        Assert.Equal(2, Prefs.LevelCount);
    }

    [Fact]
    public void HudCheckPointProgressAndEffects()
    {
        Play();
        var hud = Screen<ScreenGameplay>();
        // The checkpoint label shows green after 0.5 s. After 2.5 s in all, it is hidden and
        // scaled to zero.
        hud.CheckPoint();
        Player.Do("wait 0.5");
        Assert.True(Hud("checkPoint").gameObject.activeSelf);
        Assert.Equal(Color.green, Hud("checkPoint").color);
        Player.Do("wait 2");
        Assert.False(Hud("checkPoint").gameObject.activeSelf);
        Assert.Equal(Vector3.zero, Hud("checkPoint").transform.localScale);

        // Progress follows the smoke effect's z: 6.375 gives 0.5 and 20 gives exactly 1.
        Walker.smokeFX.transform.position = new Vector3(0, 0, 6.375f);
        Assert.Equal(0.5f, hud.CalculateProgress(), 3);
        Walker.smokeFX.transform.position = new Vector3(0, 0, 20);
        Assert.Equal(1f, hud.CalculateProgress());

        // `EffectFX` turns the foot effects on and `EffectFXOff` turns them off. The test checks
        // one foot for each call.
        Walker.EffectFX();
        Assert.True(FX("leftFootFX").activeSelf);
        Walker.EffectFXOff();
        Assert.False(FX("rightFootFX").activeSelf);
    }
}
