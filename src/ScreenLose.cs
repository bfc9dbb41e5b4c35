using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lose screen. Restart starts a new run from the title.
/// </summary>
public class ScreenLose : GUIScreen
{
    public GameObject newRecord = null;
    [SerializeField] private Button restartButton = null;

    #region MONO

    void Start()
    {
        restartButton.onClick.AddListener(RestartButtonClick);
    }
    #endregion

    #region HANDLE
    private void RestartButtonClick()
    {
        Prefs.Score = 0;
        LevelController.Instance.Restart();
    }
    #endregion
}
