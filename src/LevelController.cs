using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The level and the run: each foot's platform, score, finish and lose. Platforms are in walking
/// order, start first and finish last.
/// </summary>
public class LevelController : Singleton<LevelController>
{
    public WalkController CurrentPlayer = null;
    [SerializeField] private GameObject[] platforms = null;
    [SerializeField] private GameObject ragdoll = null;
    public bool isGodMode;
    public int ambientCount;

    public int currentPlatformLeft;
    public int currentPlatformRight;
    public bool isFinish;

    public int countPlatforms => platforms.Length;
    public Vector3 startPos => platforms[0].transform.position;
    public Vector3 finishPos => platforms[countPlatforms - 1].transform.position;

    private ScreenGameplay Hud => Singleton<GUIController>.Instance.FoundScreen<ScreenGameplay>();

    #region MONO

    void Start()
    {
        CurrentPlayer.SetLongStepCallback(Lose);
        CurrentPlayer.SetOnLoseStepCallback(Lose);
    }
    #endregion

    #region PLATFORMS

    public GameObject GetCurrentPlatform(bool isRight)
    {
        return platforms[isRight ? currentPlatformRight : currentPlatformLeft];
    }

    /// <summary>
    /// The last platform stands for itself as the next one.
    /// </summary>
    public GameObject GetNextPlatform(bool isRight)
    {
        return platforms[Mathf.Min((isRight ? currentPlatformRight : currentPlatformLeft) + 1, countPlatforms - 1)];
    }

    /// <summary>
    /// Moves the foot's platform on, never past the last. Reaching the last finishes the level.
    /// </summary>
    public void SetNextPlatform(bool isRight)
    {
        int next = Mathf.Min((isRight ? currentPlatformRight : currentPlatformLeft) + 1, countPlatforms - 1);
        if (isRight) currentPlatformRight = next;
        else currentPlatformLeft = next;

        if (next == countPlatforms - 1 && !isFinish)
        {
            isFinish = true;
            Prefs.LevelCount++;
            Hud.Fade();
            // Restarts once the HUD has faded to black.
            Invoke("Restart", 1.45f);
        }
    }
    #endregion

    #region RUN

    public void UpScore()
    {
        Prefs.Score++;
        bool isNewRecord = Prefs.Score > Prefs.Record;
        if (isNewRecord) Prefs.Record = Prefs.Score;

        Hud.UpdScore(isNewRecord);
        Hud.UpdRecord();
        Hud.UpdFill();
    }

    /// <summary>
    /// Ends the level once, as both feet may fail the same check.
    /// </summary>
    public void Lose()
    {
        if (isFinish) return;

        isFinish = true;
        CurrentPlayer.isLose = true;
        CurrentPlayer.SetupPlayerToRagdoll(ragdoll);
        Hud.FadeDeath();
        // Shows the lose screen once the HUD has dimmed.
        Invoke("ShowLongStep", 1.5f);
    }

    /// <summary>
    /// Called on every release. Shows the lose screen only once the player has lost.
    /// </summary>
    public void ShowLongStep()
    {
        if (CurrentPlayer.isLose)
        {
            Singleton<GUIController>.Instance.ShowScreen<ScreenLose>(true);
        }
    }

    public void Restart()
    {
        SceneManager.LoadScene(0);
    }
    #endregion
}
