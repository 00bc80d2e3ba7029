/*
 * Diffuse nebula deep space object whose specific type adds a localized subtype name. Emission and
 * reflection nebulae get their own paths, while dark nebulae return an empty path, so
 * UpdateLanguage falls back to the generic diffuse nebula name.
 */
namespace DrariFen.DeepSpace
{
	using UnityEngine;

	public class DiffuseNebula : DSO
	{
		public enum DiffuseNebulaType
		{
			EmissionNebula,
			ReflectionNebula,
			DarkNebula
		}
		[SerializeField] private DiffuseNebulaType _diffuseNebulaType;

		public override DSOType dsoType { get { return DSOType.DiffuseNebula; } }
		public override DiffuseNebula diffuseNebula { get { return this; } }
		public virtual DiffuseNebulaType diffuseNebulaType { get { return _diffuseNebulaType; } set { _diffuseNebulaType = value; } }

		public override string GetLocalizedAdvTypePath() { 	
			switch (_diffuseNebulaType)
			{
				case DiffuseNebulaType.EmissionNebula: return "objects/types/dso/emissionNebula";
				case DiffuseNebulaType.ReflectionNebula: return "objects/types/dso/reflectionNebula";
			}
			return "";
		}
	}
}
