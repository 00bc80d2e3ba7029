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

        // the turn of a drag in this frame (degrees): while dragging, rotationRemain is turned in fast steps,
        // after the release the turn goes on at rotationPS (degrees per second) and slows down
        protected static Vector2 DragRotationStep(bool downAndRotating, Vector2 moveFOV, float rotationSpeed, ref Vector2 rotationRemain, ref Vector2 rotationPS)
        {
            Vector2 delta = Vector2.zero;
            if (downAndRotating)
            {
                if (moveFOV.magnitude > 0f)
                {
                    rotationRemain += moveFOV * rotationSpeed;
                }
                rotationRemain.x = Deg.normalize180(rotationRemain.x);
                if (rotationRemain.magnitude > 0.01f)
                {
                    float rotationStep = 1440f * Time.deltaTime * Mathf.Clamp01(rotationRemain.magnitude / 45f);
                    if (rotationStep > rotationRemain.magnitude)
                    {
                        rotationStep = rotationRemain.magnitude;
                    }
                    delta = rotationRemain.normalized * rotationStep;
                    rotationRemain -= delta;
                    rotationPS = delta / Time.deltaTime;
                }
                else
                {
                    delta = rotationRemain;
                    rotationRemain = Vector2.zero;
                    rotationPS = Vector2.zero;
                }
            }
            else if (rotationPS.magnitude > 0f)
            {
                if (rotationPS.magnitude > 0.01f)
                {
                    float deceleration = 2880f * Time.deltaTime * Mathf.Clamp01(rotationPS.magnitude / 180f);
                    float speed = rotationPS.magnitude - deceleration;
                    if (speed < 0f)
                    {
                        speed = 0f;
                    }
                    rotationPS = rotationPS.normalized * speed;
                    delta = rotationPS * Time.deltaTime;
                }
                else
                {
                    rotationPS = Vector2.zero;
                }
                rotationRemain = Vector2.zero;
            }
            return delta;
        }
    }
}
