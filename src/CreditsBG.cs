/*
 * Shows exactly one of two ending backgrounds at startup, chosen by the game manager's goodEnding
 * flag, and deactivates the other.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CreditsBG : MonoBehaviour
{
    [SerializeField] private GameObject goodEnding, badEnding;
    private void Start()
    {
        if (GameManager.Instance.goodEnding)
        {
            goodEnding.SetActive(true);
            badEnding.SetActive(false);
        }
        else
        {
            goodEnding.SetActive(false);
            badEnding.SetActive(true);
        }
    }
}
