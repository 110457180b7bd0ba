/*
 * Scrolls a credits container upward once the game enters the CREDITS state, then returns to the
 * main menu. Update polls the state every frame. It starts LerpToEnd only when no scroll coroutine
 * is stored and none has finished, so the scroll runs at most once per component instance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CreditScroller : MonoBehaviour
{
    [SerializeField] private RectTransform container;
    [SerializeField] private float scrollTime;
    private Coroutine creditsScrolling;
    private bool finishedScrolling;
    private void Start()
    {
        finishedScrolling = false;
    }
    private void Update()
    {
        if (GameManager.Instance.GetCurrentState() != GameManager.GameStates.CREDITS) return;
        if (creditsScrolling != null || finishedScrolling) return;
        creditsScrolling = StartCoroutine(LerpToEnd());
    }
    IEnumerator LerpToEnd()
    {
        // Waiting until the end of the frame lets the container's layout settle before its
        // sizeDelta is read.
        yield return new WaitForEndOfFrame();
        
        float timeElapsed = 0;
        float startPosition = 0;
        // For example, a container 3000 high scrolls to local y 1920, and one shorter than 1080
        // gives a negative end.
        float endPosition = container.sizeDelta.y - 1080;
        Debug.Log(endPosition);
        Vector2 newPosition = container.position;
        
        while (timeElapsed < scrollTime)
        {
            Canvas.ForceUpdateCanvases();
            // Progress is elapsed over scrollTime, so with scrollTime 10 the container sits
            // halfway at 5 seconds; x is left unchanged.
            newPosition = new Vector2(container.localPosition.x, Mathf.Lerp(startPosition, endPosition, timeElapsed / scrollTime));
            container.transform.localPosition = newPosition;
            timeElapsed += Time.deltaTime;
            yield return null;
        }
        // The loop exits before the ratio reaches 1, so this snaps the container exactly to the
        // end position.
        newPosition = new Vector2(container.localPosition.x, endPosition);
        container.transform.localPosition = newPosition;
        finishedScrolling = true;
        yield return new WaitForSeconds(5f);
        GameManager.Instance.MainMenu();
        
    }
}
