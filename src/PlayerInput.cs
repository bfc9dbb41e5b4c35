/*
 * Forwards pointer input on this UI element to the current player: a press starts a step and a
 * release finishes it. Both are ignored when there is no player or the level is finished.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerInput : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        if (LevelController.Instance.CurrentPlayer != null && !LevelController.Instance.isFinish)
        {
            LevelController.Instance.CurrentPlayer.StartStep();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (LevelController.Instance.CurrentPlayer != null && !LevelController.Instance.isFinish)
        {
            LevelController.Instance.CurrentPlayer.FinishStep();
        }
    }
}
