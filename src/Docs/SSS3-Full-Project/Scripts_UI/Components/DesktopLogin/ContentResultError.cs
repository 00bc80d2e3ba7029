/*
 * Result panel for login errors. Init gathers the four content objects; SetContent then shows only
 * the given one and hides Retry when the user-not-found content is chosen.
 */
using UnityEngine;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.DesktopLogin {
public class ContentResultError : MonoBehaviour
{
    public UIButton buttonRetry;
    public UIButton buttonBack;
    public GameObject contentResultCustomError;
    public GameObject contentResultConnectionError;
    public GameObject contentResultUserNotFound;
    public GameObject contentResultUserNotUnlocked;

    private GameObject[] contents;

    public void Init() {
        contents = new GameObject[] {
            contentResultCustomError,
            contentResultConnectionError,
            contentResultUserNotFound,
            contentResultUserNotUnlocked
        };
    }

    /// <summary>
    /// Passing an object that is not one of the four hides all of them and leaves Retry visible.
    /// </summary>
    public void SetContent(GameObject _content) {
        foreach (GameObject content in contents) {
            content.SetActive(content == _content);
        }

        buttonRetry.gameObject.SetActive(_content != contentResultUserNotFound.gameObject);
    }
}
}
