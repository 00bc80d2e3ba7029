/*
 * Each LateUpdate finds the parent Element and copies its layer, then lets a subclass refresh its
 * labels in UpdateTopics. It then turns each TextMeshPro item to face along its local position and
 * sets its scale from the view's text scale and camera tan. It calls UpdateLanguage when the
 * localization language changes. Without a parent Element it logs an error and does nothing.
 */
using I2.Loc;
using DrariFen;
using DrariFen.Planets;
using DrariFen.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;


namespace DrariFen.ViewAddons.ScreenTopics
{
    public class FixedPositionTopics : ItemsListInstancer<TextMeshPro>
    {
        protected Element parentElement;
        protected string localizedLang = "";

        void LateUpdate()
        {
            var parentElement = GetComponentInParent<Element>();
            if (parentElement == null)
            {
                Debug.LogError("FixedPositionTopics needs to have element as parent");
                return;
            }

            if (parentElement.view == null)
            {
                return;
            }

            gameObject.layer = parentElement.gameObject.layer;

            UpdateTopics();

            var scale = parentElement.view.textDPIScreenScale;
            if (XRSettings.enabled)
            {
                scale *= 0.4f;
            }

            scale *= parentElement.view.camera.tan * 2f;

            foreach (var topic in items)
            {
                var distance = Vector3.Distance(transform.position, topic.transform.position);

                var distScalePer = 1f / distance;

                // Each label faces along its own local position vector, outward from this object.
                topic.transform.localRotation = Quaternion.LookRotation(topic.transform.localPosition);
                // The distance factor and its reciprocal cancel, so each label gets the shared
                // scale.
                topic.transform.localScale = Vector3.one * (distScalePer * scale * distance);
                topic.gameObject.layer = gameObject.layer;
            }

            if (localizedLang != LocalizationManager.CurrentLanguageCode)
            {
                localizedLang = LocalizationManager.CurrentLanguageCode;
                UpdateLanguage();
            }
        }

        protected virtual void UpdateTopics()
        {
        }

        protected virtual void UpdateLanguage()
        {
        }
    }
}
