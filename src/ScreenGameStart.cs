/*
 * Start menu screen that shows the best score and the current and next level numbers, and animates
 * its buttons and level slider into place. Start hides the buttons and the best-score panel by
 * setting their scale to zero, and lifts the slider by an eighth of the screen height. OnShow
 * springs them back in with LeanTween. OnHide returns them to the hidden state so the next OnShow
 * can animate again. The settings button pushes a settings popup over this screen, and the start
 * button switches to the gameplay screen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScreenGameStart : GUIScreen
{
    [SerializeField] private Button noAdsButton = null;
    [SerializeField] private Button settingsButton = null;
    [SerializeField] private Button startButton = null;
    public GameObject crossPromoPanel                 = null;
    [SerializeField] private TextMeshProUGUI txtBestScore               = null;


    [SerializeField] private GameObject slider = null;

    [SerializeField] private TextMeshProUGUI curLevel            = null;
    [SerializeField] private TextMeshProUGUI nextLevel           = null;


    #region MONO

    void Start()
    {
        settingsButton.transform.localScale = Vector3.zero;
        noAdsButton.transform.localScale = Vector3.zero;
        txtBestScore.transform.parent.localScale = Vector3.zero;
        // Integer division of the screen height gives the lift, e.g. a 1920-pixel-tall screen adds
        // 240 to the local y; OnShow later tweens the slider to y = -80.
        slider.transform.GetComponent<RectTransform>().localPosition = new Vector2(slider.transform.GetComponent<RectTransform>().localPosition.x, slider.transform.GetComponent<RectTransform>().localPosition.y + Screen.height/8);


        settingsButton.onClick.AddListener(SettingsButtonClick);
        startButton.onClick.AddListener(StartButtonClick);

        // A null panel is skipped, so the screen works without a cross-promo panel.
        if (Prefs.IsAdsDisable && crossPromoPanel != null)
        {
            crossPromoPanel.SetActive(false);
        }
    }

    protected override void OnShow()
    {
        // The banner is hidden here; ScreenGameplay.OnShow shows it again unless ads are disabled.
        GMUnified.GMHZ_Show.Instance.HideBanner();

        LeanTween.scale(settingsButton.gameObject, Vector3.one, 0.5f).setDelay(0.2f).setEaseSpring();
        LeanTween.scale(noAdsButton.gameObject, Vector3.one, 0.5f).setEaseSpring();
        LeanTween.scale(txtBestScore.transform.parent.gameObject, Vector3.one, 0.5f).setDelay(0.3f).setEaseLinear();

        txtBestScore.text = Prefs.Record.ToString();

        curLevel.text = Prefs.LevelCount.ToString();
        // The next level is shown as one more than the stored count, e.g. 4 shows 5.
        nextLevel.text = (Prefs.LevelCount + 1).ToString();


        LeanTween.moveY(slider.GetComponent<RectTransform>(), -80, 0.6f).setEaseSpring();
    }


    protected override void OnHide()
    {
        settingsButton.transform.localScale = Vector3.zero;
        noAdsButton.transform.localScale = Vector3.zero;
        txtBestScore.transform.parent.localScale = Vector3.zero;

        slider.transform.GetComponent<RectTransform>().localPosition = new Vector2(slider.transform.GetComponent<RectTransform>().localPosition.x, slider.transform.GetComponent<RectTransform>().localPosition.y + Screen.height / 8);

    }
    #endregion

    #region HANDLE
    private void SettingsButtonClick()
    {
        Singleton<GUIController>.Instance.PushScreen<ScreenSettingsPopup>(true);
    }

    private void StartButtonClick()
    {
        Singleton<GUIController>.Instance.ShowScreen<ScreenGameplay>(true);
    }
    #endregion
}
