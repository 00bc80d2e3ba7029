/*
 * Builds a closed test loop through four unit points (up, right, down, left) using the base
 * helpers, after flagging the width as pending.
 */
using UnityEngine;

namespace DrariFen 
  {
  /// <summary>
  /// Test sphere lines.
  /// </summary>
  public class TestSphereLines : SphereLines
    {
    /// <summary>
    /// Create lines
    /// </summary>
    public override void CreateLines()
      {
      base.CreateLines();

      LineMeshObject line = AddLine("line", material);
      line.AddPoint(Vector3.up);
      line.AddPoint(Vector3.right);
      line.AddPoint(Vector3.down);
      line.AddPoint(Vector3.left);
      line.Finalize(true);
      }
    }
  }
