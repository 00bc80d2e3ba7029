/*
 * Lists the target body's structure layers as a pooled set of text labels that are rebuilt only
 * when something changes. SetTarget looks up the layers for the chosen element, and LateUpdate
 * calls UpdateContent every frame. UpdateContent returns early unless the language code differs
 * from the one it last built for. Init should run first to set up the tween and hide the prefab
 * template.
 */
using System.Collections.Generic;
using DrariFen.UI;
using TMPro;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView
{
    // The panel beside the planet menu that names the layers of the planet structure shown (crust, mantle, core...),
    // outermost first, in the current language.
    public class StructureLayers : UITweenScreen
    {
        public TextMeshProUGUI prefabLayer;
        public Transform layersParent;

        Element.Target target = new Element.Target();
        PlanetStructure.BodyLayers bodyLayers;
        List<TextMeshProUGUI> items = new List<TextMeshProUGUI>();
        string localizedLang = "";

        public void Init(SSS3UIControl _ui)
        {
            InitTweenScreen();
            if (prefabLayer != null)
                prefabLayer.gameObject.SetActive(false);
        }

        public void SetTarget(Element.Target _target)
        {
            // An equal target returns early, so the layer list and labels are not rebuilt.
            if (target.EqualsCountingWithCreatedGroupChild(_target))
                return;
            target.CopyFrom(_target);
            target.ConvertElementToElementGroupIfPossible();

            Element element = target.GetElementOrCreatedGroupKeyElement();
            bodyLayers = (element != null && element.body != null) ? PlanetStructure.GetBodyLayers(element.body.id) : null;
            // Clears the remembered language so the next UpdateContent rebuilds for the new body
            // instead of returning early.
            localizedLang = "";
            UpdateContent();
        }

        protected override void LateUpdate()
        {
            UpdateContent();
            base.LateUpdate();
        }

        void UpdateContent()
        {
            if (localizedLang == I2.Loc.LocalizationManager.CurrentLanguageCode)
                return;
            localizedLang = I2.Loc.LocalizationManager.CurrentLanguageCode;

            // Every pooled label is hidden first: after a body with five layers, one with three
            // leaves labels 3 and 4 hidden.
            foreach (TextMeshProUGUI item in items)
                item.gameObject.SetActive(false);
            if (bodyLayers == null || bodyLayers.layers == null || prefabLayer == null)
                return;

            for (int i = 0; i < bodyLayers.layers.Count; i++)
            {
                // The pool only grows; labels are reused, never destroyed.
                if (i >= items.Count)
                    items.Add(Instantiate(prefabLayer, layersParent != null ? layersParent : transform));
                PlanetStructure.Layer layer = bodyLayers.layers[i];
                // An untranslated layer shows its enum name.
                string topic = Translate(layer.localizedPathTopic, layer.type.ToString());
                string topicSub = Translate(layer.localizedPathTopicSub, "");
                items[i].text = string.IsNullOrEmpty(topicSub) ? topic : topic + "\n" + topicSub;
                items[i].gameObject.SetActive(true);
                // Moving each label last makes the sibling order follow the layer list.
                items[i].transform.SetAsLastSibling();
            }
        }

        static string Translate(string term, string fallback)
        {
            string text;
            if (!string.IsNullOrEmpty(term) && I2.Loc.LocalizationManager.TryGetTranslation(term, out text))
                return text;
            return fallback;
        }
    }
}
