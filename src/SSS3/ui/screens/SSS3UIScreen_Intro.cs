/*
 * Runs the intro overlay texts with three separate timers, each set to -1 when idle.
 * ShowWelcomeText types the welcome line and the next line letter by letter from their holder
 * fields, HideWelcomeText fades both out over two seconds, and ShowRunText fades in the prompt.
 * LateUpdate advances whichever timers are running. The black overlay's alpha is exposed as
 * blackOverlayPercent. Disabling or closing the screen resets all texts, and closing also stops
 * the linked intro if one is set.
 */
using System;

using UnityEngine;

using TMPro;

using DrariFen.SSS3;

namespace DrariFen.SSS3.UI.Screens
{
	public class SSS3UIScreen_Intro : SSS3UIScreen
	{
		[NonSerialized] public SSS3Intro intro;

		public TextMeshProUGUI fieldWelcomeHolder;
		public TextMeshProUGUI fieldWelcome;
		public TextMeshProUGUI fieldToTheSolarSystemHolder;
		public TextMeshProUGUI fieldToTheSolarSystem;
		public TextMeshProUGUI fieldClickToRun;
		public TextMeshProUGUI fieldTapToStart;

		public UnityEngine.UI.Image blackOverlayImage;
		private float _blackOverlayPercent = 0;
		/// <summary>
		/// Reads and writes the overlay image's alpha directly. The setter clamps to 0..1 and
		/// forces black, so 1.4 becomes fully opaque black.
		/// </summary>
		public float blackOverlayPercent
		{
			get { return blackOverlayImage.color.a; }
			set
			{
				blackOverlayImage.color = new Color(0, 0, 0, Mathf.Clamp01(value));
			}
		}

		/// <summary>
		/// -1 means the timer is stopped; 0 or more is the seconds elapsed since its animation
		/// began.
		/// </summary>
		private float welcomeTextTimeShow = -1;
		private float welcomeTextTimeHide = -1;
		private float runTextTimeShow = -1;

		public override string
		GetScreenID()
		{
			return "Intro";
		}

		public override void
		Init(
			SSS3UIControl	_ui)
		{
			base.Init(_ui);

			ClearTexts();
		}

		protected override void
		ActionClose()
		{
			if (intro != null)
			{
				intro.UnsetActiveAndStop();
			}
			
			base.ActionClose();
		}

		protected override void
		LateUpdate()
		{
			base.LateUpdate();

			if (welcomeTextTimeShow != -1)
			{
				UpdateWelcomeTextShow();
			}

			if (welcomeTextTimeHide != -1)
			{
				UpdateWelcomeTextHide();
			}

			if (runTextTimeShow != -1)
			{
				UpdateRunTextShow();
			}
		}

		/// <summary>
		/// Resetting on disable means that enabling again does not resume a half-finished
		/// animation.
		/// </summary>
		private void
		OnDisable()
		{
			ClearTexts();
		}

		private void
		ClearTexts()
		{
			fieldWelcomeHolder.gameObject.SetActive(false);
			fieldToTheSolarSystemHolder.gameObject.SetActive(false);
			fieldClickToRun.gameObject.SetActive(false);
			fieldTapToStart.gameObject.SetActive(false);

			fieldWelcome.text = "";
			// Restores full alpha, which an earlier hide fade may have lowered to 0.
			fieldWelcome.color = new Color(fieldWelcome.color.r, fieldWelcome.color.g, fieldWelcome.color.b, 1);
			fieldToTheSolarSystem.text = "";
			fieldToTheSolarSystem.color = new Color(fieldToTheSolarSystem.color.r, fieldToTheSolarSystem.color.g, fieldToTheSolarSystem.color.b, 1);

			welcomeTextTimeShow = -1;
			welcomeTextTimeHide = -1;
			runTextTimeShow = -1;
		}

		public void
		ShowWelcomeText()
		{
			ClearTexts();
			// Clearing first restarts the typing from empty text, even if a reveal was still
			// running.
			welcomeTextTimeShow = 0;
		}

		public void
		HideWelcomeText()
		{
			// Stops the typing so that no more letters appear while the fade runs.
			welcomeTextTimeShow = -1;
			welcomeTextTimeHide = 0;
		}

		public void
		ShowRunText()
		{
			runTextTimeShow = 0;
		}

		private void
		UpdateWelcomeTextShow()
		{
			welcomeTextTimeShow += Time.deltaTime;

			// One letter every 0.5/14 s, about 0.036 s, so 14 letters take half a second.
			float letterTimeShow = 0.5f / 14f;
			string welcomeTextTarget = fieldWelcomeHolder.text;
			string toTheSolarSystemTextTarget = fieldToTheSolarSystemHolder.text;

			// The letter count spans both lines. For example, 0.1 s gives floor(0.1 / 0.0357) = 2
			// letters, and the welcome line fills first.
			int letterShowTarget = Mathf.FloorToInt(welcomeTextTimeShow / letterTimeShow);
			if (letterShowTarget > (fieldWelcome.text.Length + toTheSolarSystemTextTarget.Length + 1))
			{
				letterShowTarget = fieldWelcome.text.Length + toTheSolarSystemTextTarget.Length;
			}
			int welcomeLetterShowTarget = letterShowTarget;
			if (welcomeLetterShowTarget > welcomeTextTarget.Length)
			{
				welcomeLetterShowTarget = welcomeTextTarget.Length;
			}
			// Letters left over after the welcome line go to the second line: with a 7-letter
			// welcome and a target of 9, it shows 2. A negative value means it has not started
			// yet.
			int toTheSolarSystemLetterShowTarget = (letterShowTarget - welcomeTextTarget.Length);
			if (toTheSolarSystemLetterShowTarget < 0)
			{
				toTheSolarSystemLetterShowTarget = 0;
			}
			else if (toTheSolarSystemLetterShowTarget > toTheSolarSystemTextTarget.Length)
			{
				toTheSolarSystemLetterShowTarget = toTheSolarSystemTextTarget.Length;
			}

			fieldWelcomeHolder.gameObject.SetActive(true);
			fieldToTheSolarSystemHolder.gameObject.SetActive(true);

			// The shown text only ever grows; a smaller target never shortens it.
			if (fieldWelcome.text.Length < welcomeLetterShowTarget)
			{
				fieldWelcome.text = welcomeTextTarget.Substring(0, welcomeLetterShowTarget);
			}

			if (fieldToTheSolarSystem.text.Length < toTheSolarSystemLetterShowTarget)
			{
				fieldToTheSolarSystem.text = toTheSolarSystemTextTarget.Substring(0, toTheSolarSystemLetterShowTarget);
			}

			// The timer stops once both lines have reached the full length of their holders.
			if (fieldWelcome.text.Length == welcomeTextTarget.Length
				&& fieldToTheSolarSystem.text.Length == toTheSolarSystemTextTarget.Length)
			{
				welcomeTextTimeShow = -1;
			}
		}

		private void
		UpdateWelcomeTextHide()
		{
			welcomeTextTimeHide += Time.deltaTime;

			// Alpha falls linearly over 2 s, so at 0.5 s it is 0.75. At 2 s both holders are
			// hidden and the timer stops.
			float charAlphaChange = welcomeTextTimeHide / 2f;

			Color newColor = fieldWelcome.color;
			newColor.a = 1f - charAlphaChange;
			fieldWelcome.color = newColor;
			fieldToTheSolarSystem.color = newColor;

			if (charAlphaChange >= 1)
			{
				fieldWelcomeHolder.gameObject.SetActive(false);
				fieldToTheSolarSystemHolder.gameObject.SetActive(false);
				welcomeTextTimeHide = -1;
			}
		}

		private void
		UpdateRunTextShow()
		{
			fieldClickToRun.gameObject.SetActive(false);
			fieldTapToStart.gameObject.SetActive(false);

			TextMeshProUGUI tempField = fieldClickToRun;

			tempField.gameObject.SetActive(true);
			runTextTimeShow += Time.deltaTime;

			// Fades in over 2 s, clamped at 1. At 1 the timer stops and the text stays fully
			// visible.
			float charAlphaChange = Mathf.Clamp01(runTextTimeShow / 2f);
			Color newColor = tempField.color;
			newColor.a = charAlphaChange;
			tempField.color = newColor;

			if (charAlphaChange >= 1)
			{
				runTextTimeShow = -1;
			}
		}
	}
}
