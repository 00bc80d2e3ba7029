/*
 * A list row with name and description text whose LayoutElement minimum height is copied from its
 * text box's current height every frame.
 */
using UnityEngine;
using TMPro;

public class PlanetStructure_UILayerBox : MonoBehaviour
{
    public Transform textBox;
    public TextMeshProUGUI T_Name;
    public TextMeshProUGUI T_Desc;

    public float structureLayerWeight;
    public int structureLayerKey;

    void LateUpdate()
    {
        GetComponent<UnityEngine.UI.LayoutElement>().minHeight = textBox.GetComponent<RectTransform>().rect.height;
    }
}
