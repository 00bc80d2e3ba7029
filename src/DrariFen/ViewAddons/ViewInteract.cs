/*
 * Base for interaction modes: while registered it checks a reset flag at the start of each view
 * update and, when the flag is set, runs Reset, which clears it and sets the camera field of view
 * to 60. The flag starts set and is set again on Unregister, so each activation begins with a
 * reset.
 */
using UnityEngine;

namespace DrariFen.ViewAddons
{
    public class ViewInteract : ViewAddon
    {

        public PointerEvents pointerEvents => view.pointerEvents;
        protected bool reset = true;

        protected override void Register()
        {
            base.Register();
            view.onUpdateView_Start += UpdateViewPosition;
        }

        protected override void Unregister()
        {
            base.Unregister();
            view.onUpdateView_Start -= UpdateViewPosition;
            reset = true;
        }

        /// <summary>
        /// Overrides must call this base, or the flag stays set and Reset runs again on every
        /// update.
        /// </summary>
        protected virtual void Reset()
        {
            reset = false;
            view.SetCameraFOV(60);
        }

        public void ResetImmediate()
        {
            Reset();
        }

        public void SetResetFlag()
        {
            this.reset = true;
        }

        public void ClearResetFlag()
        {
            this.reset = false;
        }

        protected virtual void UpdateViewPosition()
        {
            if (reset) Reset();
        }
    }
}
