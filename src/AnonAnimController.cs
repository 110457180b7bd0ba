/*
 * Drives two looping animator triggers for a character. One coroutine fires a scroll trigger at
 * random intervals. The other keeps a talk trigger set while the game is in DIALOGUE and the
 * linked Interaction reports talking. Both start once in Start and run until the GameObject is
 * deactivated or destroyed.
 */
using System.Collections;
using UnityEngine;

public class AnonAnimController : MonoBehaviour
{
    [SerializeField] private Interaction thisInteraction;
    [SerializeField] private Animator scrollAnim, talkAnim;
    [SerializeField] private float maxScrollRate, minScrollRate;
    private void Start()
    {
        StartCoroutine(Scrolling());
        StartCoroutine(Talking());
    }
    private void Update()
    {

    }
    IEnumerator Scrolling()
    {
        while (true)
        {
            scrollAnim.SetTrigger("Scroll");
            // Float Random.Range can return either bound, so equal min and max rates give a fixed
            // scroll period.
            yield return new WaitForSeconds(Random.Range(minScrollRate, maxScrollRate));
            scrollAnim.ResetTrigger("Scroll");
        }
    }
    IEnumerator Talking()
    {
        while (true)
        {
            // This check is re-evaluated once per frame, so the talk trigger is set again every
            // frame while talking and cleared as soon as either condition fails.
            if (GameManager.Instance.GetCurrentState() == GameManager.GameStates.DIALOGUE && thisInteraction.isTalking)
            {
                talkAnim.SetTrigger("Talk");
            }
            else
            {
                talkAnim.ResetTrigger("Talk");
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
