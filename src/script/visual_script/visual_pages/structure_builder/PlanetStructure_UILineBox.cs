/*
 * Swaps the background sprite between two choices by a boolean flag, assigning it only when the
 * flag changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlanetStructure_UILineBox : MonoBehaviour
{
    public Image bg;
    public Sprite sprite0;
    public Sprite sprite1;
    bool first;
    public void SetFirst(bool _first)
    {
        if(first == _first)
            return;
        first = _first;
        bg.sprite = first ? sprite0 : sprite1;
    }
}
