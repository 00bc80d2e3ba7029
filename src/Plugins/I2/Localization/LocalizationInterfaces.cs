/*
 * Localization contracts: a holder of language source data, a resolver for parameter values, and a
 * loader of assets from bundles by path and type, plus enums for translation state, language data
 * flags, plural categories and spreadsheet update modes.
 */
using System;

namespace I2.Loc
{
    public interface ILanguageSource
    {
        LanguageSourceData SourceData { get; set; }
    }

    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }

    public interface IResourceManager_Bundles
    {
        UnityEngine.Object LoadFromBundle(string path, Type assetType);
    }

    public enum TranslationFlag : byte
    {
        Normal = 1,
        AutoTranslated = 2,
    }

    public enum eLanguageDataFlags
    {
        /// <summary>
        /// The values are powers of two, so the flags can be combined bitwise.
        /// </summary>
        DISABLED = 1,
        KEEP_LOADED = 2,
        NOT_LOADED = 4,
    }

    public enum ePluralType
    {
        Zero = 0,
        One = 1,
        Two = 2,
        Few = 3,
        Many = 4,
        Plural = 5,
    }

    public enum eSpreadsheetUpdateMode
    {
        None = 0,
        Replace = 1,
        Merge = 2,
        AddNewTerms = 3,
    }
}
