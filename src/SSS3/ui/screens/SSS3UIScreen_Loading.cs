/*
 * Adds only the "Loading" screen ID to the base screen behavior.
 */
using UnityEngine;

using TMPro;

namespace DrariFen.SSS3.UI.Screens
{
	public class SSS3UIScreen_Loading : SSS3UIScreen
	{
		public override string
		GetScreenID()
		{
			return "Loading";
		}
	}
}
