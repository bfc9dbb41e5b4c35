using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings popup over the title. Its close button pops it.
/// </summary>
public class ScreenSettingsPopup : GUIScreen
{
    [SerializeField] private Button closeButton = null;

    #region MONO

    void Start()
    {
        closeButton.onClick.AddListener(CloseButtonClick);
    }
    #endregion

    #region HANDLE
    private void CloseButtonClick()
    {
        Singleton<GUIController>.Instance.PopScreen();
    }
    #endregion
}
