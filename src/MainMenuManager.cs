/*
 * Forwards main menu button clicks to GameManager. Start, credits and quit are ignored unless the
 * game is in MENU, which drops clicks made during a scene load.
 */
using UnityEngine;

public class MainMenuManager : MonoBehaviour
{
    public void StartNewGame()
    {
        if (GameManager.Instance.GetCurrentState() != GameManager.GameStates.MENU)
        {
            return;
        }
        GameManager.Instance.StartNewGame();
    }

    public void LoadGame()
    {
        // Opening the load list has no state check; it blocks raycasts behind the panel and
        // rebuilds the save entries from disk.
        GameManager.Instance.loadMenu.SetActive(true);
        GameManager.Instance.raycastBlocker.enabled = true;
        GameManager.Instance.SLSystem.FillSaves();
    }
    public void Options()
    {
        GameManager.Instance.Options();
    }

    public void Credits()
    {
        if (GameManager.Instance.GetCurrentState() != GameManager.GameStates.MENU)
        {
            return;
        }

        GameManager.Instance.goodEnding = true;
        GameManager.Instance.Credits();
    }

    public void ExitGame()
    {
        if (GameManager.Instance.GetCurrentState() != GameManager.GameStates.MENU)
        {
            return;
        }

        if (Application.isPlaying)
        {
            Application.Quit();
        }
    }
}
