/*
 * Shows a gallery entry as hidden or revealed from the PlayerPrefs count stored under itemName,
 * rechecked every physics step. A missing key hides it, and a positive count reveals it and shows
 * that count. A stored value of zero or less changes nothing.
 */
using UnityEngine;

using TMPro;

using UnityEngine.UI;

public class GalleryItem : MonoBehaviour
{
    public string itemName;
    public GameObject hiddenSprite;
    public GameObject revealedImage;
    public TMP_Text itemQuantity;
    public TMP_Text itemDescription;

    private void FixedUpdate()
    {
        if (!PlayerPrefs.HasKey(itemName))
        {
            Hide();
            return;
        }

        if(PlayerPrefs.GetInt(itemName) > 0)
        {
            itemQuantity.text = PlayerPrefs.GetInt(itemName).ToString();
            Reveal();
        }
    }

    private void Reveal()
    {
        hiddenSprite.SetActive(false);
        revealedImage.SetActive(true);
    }

    private void Hide()
    {
        hiddenSprite.SetActive(true);
        revealedImage.SetActive(false);
    }
}
