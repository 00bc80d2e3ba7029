using UnityEngine;
using com.kleberswf.lib.core;

namespace DrariFen
{
	[Prefab("ProjectSwitcher", true)]
	public class ProjectSwitcher : Singleton<ProjectSwitcher>
	{
		// -- PROJECTS enabled

		// -- this is a mess, but you toggle with these on a per build basis, sorry for any confusion, can't think of a better way =D

		public const bool UnityPurchasingEnabled = true;

		/// <summary>
		/// These are const, so their values are compiled into every place that reads them; changing
		/// one needs a rebuild of that code.
		/// </summary>
		public const bool ExternalLinksEnabled = true;

		public const bool ForceUnlocked	= false;


		// -- a switch to turn VR mode on or off
		public const bool OculusEnabled = false;

		public enum Project
		{
			SSS3,
			VR,
			VROrbiter,
			ProxyProject,
			/// <summary>
			/// None is the default for the project field below.
			/// </summary>
			None,
		};

		// -- sss3, vr, vrorbiter
		public Project project = Project.None;

		// -- sss3, vr, vrorbiter
		public bool disableExit = false;

		// -- sss3 disableNewsScreen
		public bool disableNewsScreen = false;

		// -- if this isn't empty, it will force ALL tool tips to be this language
		public string forceSingleLanguageCode = "";
	}
}
