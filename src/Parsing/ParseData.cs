/*
 * Declares an empty serializable ParseData base with four empty serializable subclasses, plus an
 * empty FileParser subclass; none of them adds fields or methods here.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DrariFen.Stars
{
    [Serializable]
    public class ParseData
    {
    }

    [Serializable]
    public class ParseGaiaParsed : ParseData
    {
    }

    [Serializable]
    public class ParseGaiaSource : ParseData
    {
    }

    [Serializable]
    public class ParseHIP : ParseData
    {
    }

    [Serializable]
    public class ParseHYG : ParseData
    {
    }

    public class ParseStarSpectralClassHelperTable : FileParser
    {
    }
}
