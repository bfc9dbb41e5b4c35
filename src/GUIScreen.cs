using UnityEngine;

/// <summary>
/// Base of the screens. Show and Hide switch the screen's object and call OnShow or OnHide.
/// </summary>
public class GUIScreen : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
        OnShow();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        OnHide();
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnHide()
    {
    }
}
