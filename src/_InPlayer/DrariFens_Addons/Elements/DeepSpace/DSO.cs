/*
 * Base behaviour for deep space objects. It answers whether the viewer counts as inside an object,
 * resolves a localized name and type name with per-language caching, and defers view handling to
 * an optional MessierObject on the same GameObject. Subclasses override dsoType, their typed
 * accessor and GetLocalizedAdvTypePath, and UpdateLanguage combines that path with the Messier
 * override and the generic type path. Galaxies switch to a galactic-center name when the viewer is
 * inside them.
 */
namespace DrariFen.DeepSpace
{
    using I2.Loc;
    using System;
    using UnityEngine;
    using UnityEngine.Serialization;

    /// <summary>
    ///       Deep Space Object (DSO)
    /// </summary>
    public class DSO : Element
    {
        [System.Serializable]
        public struct NGCIC
        {
            public enum Type { NGC, IC };

            public Type type;
            public int id;
        }

        public enum DSOType
        {
            GlobularCluster,
            OpenCluster,
            Galaxy,
            SupernovaRemnant,
            DiffuseNebula,
            PlanetaryNebula,
            Other
        }
        /// <summary>
        /// Each subclass returns its own kind, and its own typed accessor returns this while the
        /// others stay null, so callers can test, for example, galaxy != null instead of casting.
        /// </summary>
        public virtual DSOType dsoType { get { return DSOType.Other; } }

        public override DSO dso { get { return this; } }
        public virtual GlobularCluster globularCluster { get { return null; } }
        public virtual OpenCluster openCluster { get { return null; } }
        public virtual Galaxy galaxy { get { return null; } }
        public virtual SupernovaRemnant supernovaRemnant { get { return null; } }
        public virtual DiffuseNebula diffuseNebula { get { return null; } }
        public virtual PlanetaryNebula planetaryNebula { get { return null; } }

        public const float DistanceRadiusRatioToCountAsInside = 1f;
        /// <summary>
        /// Scratch buffer shared by all instances and reused on each call.
        /// </summary>
        static MSpace dsoViewPosition = new MSpace();
        public static bool DoesDistanceCountAsInside(View.Target viewTarget, DSO dso)
        {
            Element.Target elemTar = viewTarget.focus;
            bool foundOrigin = false;
            // Walks up from the view's focus through its parents to find out whether this object
            // is the focus or one of its ancestors.
            while (elemTar != null && !elemTar.IsEmpty() && !foundOrigin)
            {
                if (elemTar.EqualsCountingWithCreatedGroupChild(dso.selfTarget)) foundOrigin = true;
                elemTar = elemTar.GetParent();
            }
            if (foundOrigin)
            {
                // When it is, the view target's own position is used as the distance to compare
                // against the radius.
                return DoesDistanceCountAsInside((MDist)viewTarget.position, dso.radius);
            }
            else
            {
                // Otherwise, the position is computed into the shared buffer. If the object has a
                // view or attached to one this frame, its stored viewPosition is used instead.
                if (dso.view == null && dso.frame_AttachToView != Time.frameCount)
                {
                    viewTarget.FindElementViewPositonAndRotation(dso.selfTarget, ref dsoViewPosition);
                    return DoesDistanceCountAsInside(dsoViewPosition, dso.radius);
                }
                else return DoesDistanceCountAsInside(dso.viewPosition, dso.radius);
            }
        }
        public static bool DoesDistanceCountAsInside(MDist distance, MDist radius)
        {
            // Both values are measured in the smaller of the two space indices, and the viewer is
            // inside when distance / radius is below 1; for example, 0.5 against 1 in the same
            // space counts as inside.
            int space = (distance.space < radius.space) ? distance.space : radius.space;
            return (distance.GetSize(space) / radius.GetSize(space)) < 1f;
        }
        public static string GetLocalizedNameIncludingGalacticCenter(View.Target viewTarget, DSO dso)
        {
            if (dso.dsoType == DSO.DSOType.Galaxy && DoesDistanceCountAsInside(viewTarget, dso)) return dso.galaxy.GetLocalizedNameGalacticCenter();
            else return dso.GetLocalizedNameCombined();
        }
        public bool DoesDistanceCountAsInside()
        {
            View view_ = view;
            // Without a view of its own, one is looked up in the hierarchy, and if none is found
            // the answer is false.
            if (view_ == null) view_ = selfTarget.FindViewInHierarchy();
            if (view_ != null)
                return DoesDistanceCountAsInside(view_.target, this);
            else return false;
        }
        public string GetLocalizedNameIncludingGalacticCenter()
        {
            if (dso.dsoType == DSO.DSOType.Galaxy && DoesDistanceCountAsInside()) return dso.galaxy.GetLocalizedNameGalacticCenter();
            else return dso.GetLocalizedNameCombined();
        }

        #region Messier
        bool messierFindDone = false;
        MessierObject _messier = null;
        /// <summary>
        /// Access to MessierObject component - don't support function update on play
        /// </summary>
        public MessierObject messier
        {
            get
            {
                // The flag, not the value, guards the lookup, so a missing component is also
                // looked up only once.
                if (!messierFindDone)
                {
                    messierFindDone = true;
                    _messier = GetComponent<MessierObject>();
                }
                return _messier;
            }
        }
        public bool isMajor { get { return (messier != null) ? messier.isMajor : false; } }

        public string GetLocalizedNameCombined()
        {
            // A MessierObject supplies the name when present; otherwise the cached name is
            // refreshed if the language has changed.
            if (messier != null) return messier.GetLocalizedNameCombined();
            if (localizedLang != LocalizationManager.CurrentLanguageCode) UpdateLanguage();
            return localizedName;
        }
        #endregion Messier

        #region Localization
        /// <summary>
        /// All localized fields are cached for the language in localizedLang and rebuilt by
        /// UpdateLanguage whenever the current language code differs.
        /// </summary>
        protected string localizedLang = "";
        string localizedNamePath = "";
        string localizedName = "";

        protected string localizedAdvTypePath = "";
        protected string localizedAdvTypeName = "";
        string localizedDSOTypePath = "";
        string localizedDSOTypeName = "";
        public string GetLocalizedAdvTypeName()
        {
            if (localizedLang != LocalizationManager.CurrentLanguageCode) UpdateLanguage();
            // Falls back to the general DSO type name when the specific type name is empty.
            return (string.IsNullOrEmpty(localizedAdvTypeName)) ? localizedDSOTypeName : localizedAdvTypeName;
        }
        public string GetLocalizedDSOTypeName()
        {
            if (localizedLang != LocalizationManager.CurrentLanguageCode) UpdateLanguage();
            return localizedDSOTypeName;
        }

        protected virtual void UpdateLanguage()
        {
            localizedLang = LocalizationManager.CurrentLanguageCode;
            localizedNamePath = "";
            localizedName = "";

            localizedDSOTypePath = "";
            localizedDSOTypeName = "";

            localizedAdvTypePath = "";
            localizedAdvTypeName = "";

            // Only the milkyWay id gets a name path. Any other id, or an empty translation, falls
            // back to the id itself.
            if (id == "milkyWay") localizedNamePath = "objects/list/galaxies/" + id;

            if (!string.IsNullOrEmpty(localizedNamePath)) localizedName = LocalizationManager.GetTranslation(localizedNamePath);
            if (string.IsNullOrEmpty(localizedName)) localizedName = id;

            bool isMessierOverride = messier != null && (messier.messierTypeOverride != MessierType.Undefined);
            // A Messier type override takes priority over the path from dsoType. Other has no
            // path, which gives an empty type name.
            if (isMessierOverride) localizedDSOTypePath = messier.GetLocalizedMessierOverrideTypePath();
            else if (dsoType != DSOType.Other) localizedDSOTypePath = GetLocalizedDSOTypePath(dsoType);
            localizedDSOTypeName = (!string.IsNullOrEmpty(localizedDSOTypePath)) ? LocalizationManager.GetTranslation(localizedDSOTypePath) : "";

            localizedAdvTypePath = GetLocalizedAdvTypePath();
            // The subclass's specific type is translated only when there is no Messier override;
            // otherwise it copies the general type. For example, a barred spiral galaxy without an
            // override gets the galaxy and barredSpiralGalaxy paths.
            if (!isMessierOverride && !string.IsNullOrEmpty(localizedAdvTypePath))
                localizedAdvTypeName = LocalizationManager.GetTranslation(localizedAdvTypePath);
            else
            {
                localizedAdvTypePath = localizedDSOTypePath;
                localizedAdvTypeName = localizedDSOTypeName;
            }
        }

        public static string GetLocalizedDSOTypePath(DSOType dsoType)
        {
            switch (dsoType)
            {
                case DSOType.GlobularCluster: return "objects/types/dso/globularCluster";
                case DSOType.OpenCluster: return "objects/types/dso/openCluster";
                case DSOType.Galaxy: return "objects/types/dso/galaxy";
                case DSOType.SupernovaRemnant: return "objects/types/dso/supernovaRemnant";
                case DSOType.DiffuseNebula: return "objects/types/dso/diffuseNebula";
                case DSOType.PlanetaryNebula: return "objects/types/dso/planetaryNebula";
                default: return "";
            }
        }
        public string GetLocalizedDSOTypePath()
        {
            return GetLocalizedDSOTypePath(dsoType);
        }

        public virtual string GetLocalizedAdvTypePath() { return ""; }
        #endregion Localization

        /// <summary>
        /// With a MessierObject, its particle's transform becomes the view transform, and its
        /// FinalizeView plus the external bundles replace the base finalization.
        /// </summary>
        public override Transform viewTransform { get { return messier == null ? base.viewTransform : messier.particle.transform; } }
        public override void FinalizeView()
        {
            if (messier != null)
            {
                messier.FinalizeView(this);
                FinalizeView_ExternalBundles();
            }
            else base.FinalizeView();
        }

        #region Data
        public float appMag;
        public float absMag;
        public float ra, de; //deg

        public MDist possibleDistanceMin;
        public MDist possibleDistanceMax;
        #endregion Data
    }
}
