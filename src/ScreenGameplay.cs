/*
 * In-game HUD that shows the score, the best record, the level numbers, a progress bar based on
 * platforms, a check-point label and a full-screen fade. Its public methods are the entry points:
 * UpdScore floats a +1 label, UpdFill moves the bar, CheckPoint flashes its label, and Fade and
 * FadeDeath darken the screen. Most effects are LeanTween value tweens whose callbacks set a fill
 * amount or a colour alpha on each update, and completion callbacks restore the resting state.
 * While isFirstNew is true, a record-beating score also shows this screen's new-record banner and
 * turns on the new-record object on ScreenLose; after that it does not.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScreenGameplay : GUIScreen
{
    [SerializeField] private TextMeshProUGUI scoreTxt            = null;
    [SerializeField] private TextMeshProUGUI scoreAdd            = null;
    [SerializeField] private TextMeshProUGUI newRecord           = null;
    [SerializeField] private TextMeshProUGUI record              = null;
    [SerializeField] private TextMeshProUGUI curLevel            = null;
    [SerializeField] private TextMeshProUGUI nextLevel           = null;
    [SerializeField] private TextMeshProUGUI checkPoint                = null;

    [SerializeField] private Image lvlProgress                   = null;
    [SerializeField] private Image fadeImage                     = null;
    public bool isFirstNew = true;

    /// <summary>
    /// Resting local position of the +1 label, captured in Start. UpdScore and CompleteFade put the
    /// label back here, so repeated animations start from the same point.
    /// </summary>
    private Vector3 startAddScore;
    private void Start()
    {
        startAddScore = scoreAdd.transform.localPosition;
        checkPoint.transform.localScale = Vector3.zero;
        scoreTxt.text                   = Prefs.Score.ToString();

        UpdRecord();

        UpdLevelBar();
    }

    protected override void OnShow()
    {
        if (!Prefs.IsAdsDisable) GMUnified.GMHZ_Show.Instance.ShowBanner(false);

        UpdLevelBar();

        fadeImage.color = new Color(0, 0, 0, 0);
        fadeImage.gameObject.SetActive(false);

        // Invoke finds the method by its name string, so UpdAfterDeath must keep this name; it
        // runs 0.1 s after the screen is shown.
        Invoke("UpdAfterDeath", 0.1f);
    }

    public void UpdAfterDeath()
    {
        // CheckFootPlatform runs first, so any platform advance it makes happens before UpdFill
        // reads the current platform values.
        LevelController.Instance.CurrentPlayer.CheckFootPlatform();
        UpdFill();
    }

    protected override void OnHide()
    {
        // NewRecordSet can leave the banner's alpha at 0, so it is reset to opaque white before
        // being hidden.
        newRecord.color = Color.white;
        newRecord.gameObject.SetActive(false);

    }

    #region RU

    public void UpdLevelBar()
    {

        curLevel.text = Prefs.LevelCount.ToString();
        nextLevel.text = (Prefs.LevelCount + 1).ToString();
    }

    public void UpdFill(){

        // The bar follows whichever side is further along. With 12 platforms and current index 5,
        // the target is 5 / (12 - 2) = 0.5, tweened from the present fill over 0.4 s;
        // Image.fillAmount clamps its value to 0..1.
        float curPlatform = Mathf.Max(LevelController.Instance.currentPlatformLeft, LevelController.Instance.currentPlatformRight);

        LeanTween.value(gameObject, SetLevelProgress, lvlProgress.fillAmount, curPlatform / (LevelController.Instance.countPlatforms - 2), 0.4f).setEaseLinear();
    }

    /// <summary>
    /// Fraction of the start-to-finish z distance already covered by the player's smokeFX object.
    /// For example, start 0, finish 100 and smoke at 30 give finishDistance 70 and (100 - 70) / 100
    /// = 0.3. Once the smoke is past the finish, the result is 1.
    /// </summary>
    public float CalculateProgress()
    {
        float startDistance = Mathf.Abs(LevelController.Instance.finishPos.z - LevelController.Instance.startPos.z);
        float finishDistance = (LevelController.Instance.finishPos.z - LevelController.Instance.CurrentPlayer.smokeFX.transform.position.z);
        if (finishDistance < 0)
        {
            return 1;
        }

        return (startDistance - finishDistance) / startDistance;
    }

    public void Fade()
    {
        fadeImage.gameObject.SetActive(true);
        fadeImage.color = new Color(0, 0, 0, 0);
        // Fades the overlay to opaque black over 0.9 s after a 0.55 s delay.
        LeanTween.value(gameObject, UpdFillFade, 0f, 1f, 0.9f).setDelay(0.55f).setEaseLinear();
    }

    private void UpdFillFade(float f)
    {
        fadeImage.color = new Color(0, 0, 0, f);
    }

    public void FadeDeath()
    {
        fadeImage.gameObject.SetActive(true);
        fadeImage.color = new Color(0, 0, 0, 0);
        // Stops at 0.6 alpha, tweened over 1 s after a 0.5 s delay, so the scene stays partly
        // visible behind the overlay.
        LeanTween.value(gameObject, UpdFillFadeDeath, 0f, 0.6f, 1f).setDelay(0.5f).setEaseLinear();
    }

    private void UpdFillFadeDeath(float f)
    {
        fadeImage.color = new Color(0, 0, 0, f);
    }

   

    public void CheckPoint()
    {
        checkPoint.gameObject.SetActive(true);
        checkPoint.color = Color.green;
        LeanTween.scale(checkPoint.gameObject, Vector3.one, 0.5f).setEaseSpring();
        // The label springs in, stays fully green for 1.7 s, then fades out over 0.55 s.
        // CompleteCheckPoint then hides it and zeroes its scale, so the next spring starts from
        // nothing.
        LeanTween.value(gameObject, UpdFillCheckPoint, 1f, 0f, 0.55f).setDelay(1.7f).setOnComplete(CompleteCheckPoint);
    }

    private void UpdFillCheckPoint(float f)
    {
        checkPoint.color = new Color(0, 1, 0, f);
    }

    private void CompleteCheckPoint()
    {
        checkPoint.gameObject.SetActive(false);
        checkPoint.transform.localScale = Vector3.zero;
    }

    private void SetLevelProgress(float t)
    {
        lvlProgress.fillAmount = t;
    }

    #endregion

    #region Score

    /// <summary>
    /// Shows the stored Prefs.Score as it is now and floats a +1 label up 170 units while it fades
    /// and shrinks. With isNewRecord, the +1 label turns green, and the score text grows to 1.3x
    /// and turns green. CompleteGreen then brings the score text back to normal size and white.
    /// </summary>
    public void UpdScore(bool isNewRecord = false)
    {
        scoreTxt.text    = Prefs.Score.ToString();
        scoreAdd.text    = "+1";
        scoreAdd.gameObject.SetActive(true);
        scoreAdd.transform.localScale = Vector3.one;

        if(isNewRecord)
        {
            scoreAdd.color = Color.green;
            LeanTween.scale(scoreTxt.gameObject, Vector3.one * 1.3f, 0.5f);

            LeanTween.value(gameObject, SetGreenScore, 0f, 1f, 0.5f).setOnComplete(CompleteGreen);

            // The ScreenLose object keeps ping-ponging in scale with no end. This screen's banner
            // springs in, then its alpha falls from 1 to 0 over 1 s after a 0.5 s delay.
            if(isFirstNew)
            {
                Singleton<GUIController>.Instance.FoundScreen<ScreenLose>().newRecord.SetActive(true);
                LeanTween.scale(Singleton<GUIController>.Instance.FoundScreen<ScreenLose>().newRecord, Vector3.one, 0.55f).setLoopPingPong();

                newRecord.transform.localScale = Vector3.zero;
                newRecord.gameObject.SetActive(true);
                LeanTween.scale(newRecord.gameObject, Vector3.one, 0.5f).setEaseSpring();
                LeanTween.value(gameObject, NewRecordSet, 1f, 0f, 1f).setDelay(0.5f);

                isFirstNew = false;
            }
        }

        // Stops earlier tweens on the label so overlapping scores do not fight over it, and puts it
        // back where it starts.
        LeanTween.cancel(scoreAdd.gameObject);
        scoreAdd.transform.localPosition = startAddScore;
        LeanTween
            .moveY(scoreAdd.gameObject.GetComponent<RectTransform>(), scoreAdd.transform.localPosition.y + 170, 0.7f)
            .setEaseInSine()
            .setOnComplete(CompleteFade);
        LeanTween.value(gameObject, SetFloatScore, 1f, 0f, 0.8f);

        LeanTween.scale(scoreAdd.gameObject, Vector3.zero, 0.7f).setDelay(0.15f);
    }

    private void NewRecordSet(float t)
    {
        newRecord.color = new Color(newRecord.color.r, newRecord.color.g, newRecord.color.b, t);
    }

    private void SetGreenScore(float t)
    {
        // The colour is lerped from its current value on each update, not from a fixed start
        // colour, so it nears green faster than t alone suggests; at t = 1 it is exactly green.
        scoreTxt.color = Color.Lerp(scoreTxt.color, Color.green, t);
    }

    private void SetWhiteScore(float t)
    {
        scoreTxt.color = Color.Lerp(scoreTxt.color, Color.white, t);
    }

    private void CompleteGreen()
    {
        LeanTween.scale(scoreTxt.gameObject, Vector3.one, 0.5f);
        LeanTween.value(gameObject, SetWhiteScore, 0f, 1f, 0.5f);
    }

    private void SetFloatScore(float t)
    {
        scoreAdd.color = new Color(scoreAdd.color.r, scoreAdd.color.g, scoreAdd.color.b, t);
    }

    private void CompleteFade()
    {
        // The colour is reset to white because a new-record score turns the label green.
        scoreAdd.color = Color.white;
        scoreAdd.transform.localScale = Vector3.one;
        scoreAdd.gameObject.SetActive(false);

        scoreAdd.transform.localPosition = startAddScore;
    }
    #endregion

    #region Record

    public void UpdRecord()
    {
        record.text = Prefs.Record.ToString();
    }

    #endregion

    private void OnFinishLevel()
    {
    }

    private void OnFailLevel()
    {
    }
}
