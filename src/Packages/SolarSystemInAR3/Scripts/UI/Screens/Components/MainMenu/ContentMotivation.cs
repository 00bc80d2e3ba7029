/*
 * Empty component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.MainMenu
{
    public class ContentMotivation : MonoBehaviour
    {

    }
}
