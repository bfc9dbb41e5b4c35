using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the screens, which are its children. The last entry of shown is the top screen.
/// </summary>
public class GUIController : Singleton<GUIController>
{
    private readonly List<GUIScreen> shown = new List<GUIScreen>();

    #region MONO

    void Start()
    {
        ShowScreen<ScreenGameStart>(true);
    }
    #endregion

    public T FoundScreen<T>() where T : GUIScreen
    {
        return GetComponentsInChildren<T>()[0];
    }

    public void ShowScreen<T>(bool hideOthers) where T : GUIScreen
    {
        GUIScreen screen = FoundScreen<T>();
        if (hideOthers)
        {
            foreach (var other in shown)
            {
                if (other != screen && other.gameObject.activeSelf) other.Hide();
            }
            shown.Clear();
        }
        Open(screen);
    }

    /// <summary>
    /// Shows the screen over the top one, hiding that one when hideCurrent is true.
    /// </summary>
    public void PushScreen<T>(bool hideCurrent) where T : GUIScreen
    {
        if (hideCurrent && shown.Count > 0) shown[shown.Count - 1].Hide();
        Open(FoundScreen<T>());
    }

    /// <summary>
    /// Hides the top screen and shows again the one under it.
    /// </summary>
    public void PopScreen()
    {
        GUIScreen top = shown[shown.Count - 1];
        shown.Remove(top);
        top.Hide();
        if (shown.Count > 0 && !shown[shown.Count - 1].gameObject.activeSelf) shown[shown.Count - 1].Show();
    }

    private void Open(GUIScreen screen)
    {
        shown.Remove(screen);
        shown.Add(screen);
        screen.Show();
    }
}
