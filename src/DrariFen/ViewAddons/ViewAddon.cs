/*
 * Base for view add-ons: Init attaches the view once, and from then on registration follows
 * whether the component is active and enabled, so subclasses hook the view in Register and unhook
 * it in Unregister.
 */
using UnityEngine;

namespace DrariFen.ViewAddons
{
    public class ViewAddon : MonoBehaviour
    {
        [System.NonSerialized]
        public View view;

        protected bool initDone;

        bool registered;

        public virtual void Init(View _view)
        {
            if (initDone) return;
            
            initDone = true;
            
            view = _view;

            RegisterCheck();
        }

        /// <summary>
        /// Before Init this does nothing, so an OnEnable that comes before Init registers nothing.
        /// </summary>
        void RegisterCheck()
        {
            if (!initDone) return;
            
            if (isActiveAndEnabled && !registered)
            {
                Register();
            }
            else if (!isActiveAndEnabled && registered)
            {
                Unregister();
            }
        }

        /// <summary>
        /// Overrides must call this base so the registered flag stays in step with the hooks.
        /// </summary>
        protected virtual void Register()
        {
            registered = true;
        }
        
        protected virtual void Unregister()
        {
            registered = false;
        }

        protected virtual void OnEnable()
        {
            RegisterCheck();
        }

        protected virtual void OnDisable()
        {
            RegisterCheck();
        }

    }
}
