/*
 * An empty class carrying ExecuteInEditMode, with no members.
 */
using UnityEngine;

namespace DrariFen
{
    [ExecuteInEditMode]
    public class FileParser
    {
    }
}
