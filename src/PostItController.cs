/*
 * Toggles a note panel between deployed and reclaimed: a press plays the matching animator state,
 * waits, then flips the arrow icon and stored flag.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class PostItController : MonoBehaviour
{
    public Animator postItAnim;
    public TMP_Text buttonIcon;
    bool isDeployed = true;

    /// <summary>
    /// Set while a toggle runs and cleared at its end, so presses during the wait are ignored.
    /// </summary>
    Coroutine processingPostIt = null;
    public void PostItPressed()
    {
        if (processingPostIt != null)
        {
            return;
        }    

        if (isDeployed)
        {
            processingPostIt = StartCoroutine(ChangePostIt("ReclaimPostIt", false));
        } else
        {
            processingPostIt = StartCoroutine(ChangePostIt("DeployPostIt", true));
        }
    }

    IEnumerator ChangePostIt(string animation, bool isDeploying)
    {
        AnimatorStateInfo currentState = postItAnim.GetCurrentAnimatorStateInfo(0);
        // The wait uses the length of the layer-0 state playing before the switch, not the new
        // one.
        float animationDelay = currentState.length;
        postItAnim.Play(animation);
        yield return new WaitForSeconds(animationDelay);

        if (isDeploying)
        {
            buttonIcon.text = ">";
        } else
        {
            buttonIcon.text = "<";
        }

        isDeployed = isDeploying;
        processingPostIt = null;
        yield return null;
    }
}
