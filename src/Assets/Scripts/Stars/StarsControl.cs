/*
 * Draws a star field as one dynamic quad mesh and finds the star nearest the pointer. Init loads
 * the star data and splits the stars into octree leaf Sectors. It also stores a squared cull
 * distance for each star and allocates vertex, uv and index buffers sized to the quad budget. On
 * each frame, AttachToView culls sectors and then single stars against the camera and those
 * distances, and writes visibility flags and space-16 positions into each Sector. FinalizeView
 * must run after it: it reads those flags to lay out sized, atlas-mapped quads, picks the pointer
 * star and rebuilds the triangle list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

namespace DrariFen.Stars
{
    public class StarsControl : MonoBehaviour
    {
        public StarsGroup starsGroup;
        public StarsData data;

        /// <summary>
        /// Leaf sectors of the octree, rebuilt by CreateSectors; only leaves are stored, never
        /// interior nodes.
        /// </summary>
        [NonSerialized] public List<Sector> sectors;
        /// <summary>
        /// Union of all leaf bounds, assigned to the mesh in FinalizeView so Unity does not have to
        /// recompute bounds from the rewritten vertices.
        /// </summary>
        [NonSerialized] public Bounds bounds;

        public float particleScale = 1;
        public float brightnessScale = 1;
        public bool enableParticles = true;

        public bool prioritizeConstellationAbbrStars = true;

        /// <summary>
        /// -1 means unset; Init replaces it with the star count clamped to MaxQuadCount, e.g. 20000
        /// stars gives 16250.
        /// </summary>
        private int maxQuadCount = -1;

        /// <summary>
        /// 16250 quads times 4 vertices is 65000, which stays under the 65535 vertices a mesh with
        /// 16-bit indices can address.
        /// </summary>
        public const int MaxQuadCount = 16250;

        public Material starQuadMaterial;

        private MeshFilter meshFilter;
        private MeshRenderer meshRenderer;

        private Vector3[] vertices;
        private Vector2[] uvs;
        private int[] triangles;

        /// <summary>
        /// Star IDs tested against the pointer in FinalizeView whether or not their sector or star
        /// passed culling.
        /// </summary>
        [NonSerialized] public List<int> manuallyEnableFindingOfStarIDs = new List<int>();

        /// <summary>
        /// A node holding more stars than this is split into eight children, unless the depth limit
        /// has been passed.
        /// </summary>
        public int maxStarsPerSector = 2000; // default 2000
        /// <summary>
        /// The split test is level &lt;= maxSectorLevel, so leaves can sit one level deeper than
        /// this value.
        /// </summary>
        public int maxSectorLevel = 11;

        public float quadSizeDef = 0.014f;

        /// <summary>
        /// Corner offsets of a unit quad centred on the star, in the order used by the vertex and
        /// triangle indices in FinalizeView.
        /// </summary>
        private static Vector3[] quadVerticesOffsetBase = new Vector3[]
        {
            new Vector2(-0.5f, -0.5f),

            new Vector2(0.5f, -0.5f),

            new Vector2(-0.5f, 0.5f),
            new Vector2(0.5f, 0.5f)
        };

        private Vector3[] quadVerticesOffsetRotated = new Vector3[4];

        /// <summary>
        /// Four UVs for each of the 16 cells of a 4x4 texture atlas, filled in Init.
        /// </summary>
        private Vector2[] uvsTexture = new Vector2[64];

        public static MDist ClipDistanceSpaceZ = new MDist(1.0f, 16);

        /// <summary>
        /// These constants map apparent magnitude to quad scale: mag = max(0, (-appMag + 7) / 8),
        /// and scale = 0.3 + 0.7 * mag. For example, appMag -1 gives mag 1 and scale 1.0, while
        /// appMag 7 or dimmer gives scale 0.3.
        /// </summary>
        public const float AppMagMinScale = 0.3f;
        public const float AppMagDefScale = 1.0f;
        public const float AppMagDelScale = 0.7f;
        public const float AppMagInvMin = -7.0f;
        public const float AppMagInvDel = 8.0f;

        /// <summary>
        /// Squared cull distance per star ID, compared against sqrMagnitude so the per-star test in
        /// AttachToView needs no square root.
        /// </summary>
        private float[] maxDistancesSqr;

        /// <summary>
        /// Both distances are NaN and both IDs are -1 when no star passed culling in the last
        /// AttachToView.
        /// </summary>
        [NonSerialized] public float nearestVisibleStarDistanceZSpace16 = float.NaN;
        [NonSerialized] public float furthestVisibleStarDistanceZSpace16 = float.NaN;
        [NonSerialized] public int nearestVisibleStarDistanceZID = -1;
        [NonSerialized] public int furthestVisibleStarDistanceZID = -1;
        [NonSerialized] public int pointerStarID = -1;
        [NonSerialized] public float pointerStarHitPercent = 0.0f;

        /// <summary>
        /// Stars at or closer than this z are not drawn; if they are on screen, their IDs go to
        /// starIDsClippedNear instead.
        /// </summary>
        public const float ClipDistanceSpace16Z = 1.0f;

        /// <summary>
        /// -1 disables the limit; otherwise it is shared out across sectors in proportion to their
        /// star counts.
        /// </summary>
        public int limitCount = -1;

        [NonSerialized] public List<int> starIDsClippedNear = new List<int>();

        private bool initDone = false;

        private View view
        {
            get
            {
                if (starsGroup == null) return null;
                return starsGroup.view;
            }
        }

        private PointerEvents pointerEvents
        {
            get
            {
                if (view == null) return null;
                return view.pointerEvents;
            }
        }

        public void Init()
        {
            // Makes Init callable from every entry point; only the first call builds sectors and
            // buffers.
            if (initDone) return;
            initDone = true;

            // The data must be initialised before CreateSectors, which reads starPositions and
            // starAbsMags.
            data.Init();
            int starsCount = data.starPositions.Count;

            CreateSectors();

            // get or create mesh filter
            if (meshFilter == null) meshFilter = gameObject.GetComponent<MeshFilter>();
            if (meshFilter == null) meshFilter = gameObject.AddComponent<MeshFilter>();
            meshFilter.sharedMesh = new Mesh();
            meshFilter.sharedMesh.name = name;

            // get or create mesh renderer
            if (meshRenderer == null) meshRenderer = gameObject.GetComponent<MeshRenderer>();
            if (meshRenderer == null) meshRenderer = gameObject.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = starQuadMaterial;

            // set mesh details
            Mesh starsMesh = meshFilter.sharedMesh;
            starsMesh.name = "StarParticlesMesh";
            starsMesh.MarkDynamic();

            // Texture uv's
            {
                uvsTexture = new Vector2[64];
                // Cell i sits at column i % 4 and row i / 4. For example, i = 5 gives x = 1, y = 1
                // and UVs (0.25,0.5), (0.25,0.25), (0.5,0.5), (0.5,0.25).
                for (int i = 0; i < 16; i++)
                {
                    int i4 = i * 4;
                    int x = i % 4;
                    int y = i / 4;
                    uvsTexture[i4] = new Vector2(x * 0.25f, (y + 1) * 0.25f);
                    uvsTexture[i4 + 1] = new Vector2(x * 0.25f, y * 0.25f);
                    uvsTexture[i4 + 2] = new Vector2((x + 1) * 0.25f, (y + 1) * 0.25f);
                    uvsTexture[i4 + 3] = new Vector2((x + 1) * 0.25f, y * 0.25f);
                }
            }

            // Holds the max distances for each star
            {
                maxDistancesSqr = new float[starsCount];
                for (int i = 0; i < starsCount; i++)
                {
                    // Uses the StarsData distance for this absolute magnitude with the value 7,
                    // scaled by ten. Stars farther than this are culled.
                    float distance = StarsData.ComputeDistanceSpace16FromApparentMagnitude(data.starAbsMags[i], 7.0f);
                    distance *= 10.0f;

                    maxDistancesSqr[i] = distance * distance;
                }
            }

            if (maxQuadCount == -1)
            {
                maxQuadCount = starsCount;
            }

            if (maxQuadCount > MaxQuadCount)
            {
                maxQuadCount = MaxQuadCount;
            }

            // Six indices (two triangles) and four vertices per quad. At 16250 quads that is 97500
            // indices and 65000 vertices.
            triangles = new int[maxQuadCount * 3 * 2];
            vertices = new Vector3[maxQuadCount * 4];
            uvs = new Vector2[maxQuadCount * 4];
            starsMesh.vertices = vertices;
            starsMesh.uv = uvs;
        }

        public void AttachToView(View view)
        {
            // Init is a no-op after the first call, but it guarantees sectors and maxDistancesSqr
            // exist before culling.
            Init();

            // Per-frame results are reset here so values from a previous frame never survive an
            // early return.
            starIDsClippedNear.Clear();

            nearestVisibleStarDistanceZSpace16 = float.NaN;
            furthestVisibleStarDistanceZSpace16 = float.NaN;
            nearestVisibleStarDistanceZID = -1;
            furthestVisibleStarDistanceZID = -1;

            // Pointer picking runs only when the group picks stars and the pointer events are
            // listening.
            bool enabledFindPointerObject = starsGroup.enableFindingPointerObject == StarsGroup.EnableFindingPointerObject.Star && view.pointerEvents.listeningElements;

            bool enabledParticles = !starsGroup.skybox.IsSkyboxEnabledAndValid() || !enableParticles;

            // With nothing to draw or pick, every sector is hidden so FinalizeView walks no stars.
            if (!enabledFindPointerObject && !enabledParticles)
            {
                // all disabled
                for (int scount = 0; scount < sectors.Count; scount++) sectors[scount].visible = false;
                return;
            }

            View.Camera camera = view.camera;
            Matrix4x4 fromParentToWorldSpace16Matrix = starsGroup.transformMatrixSpace16;

            int maxCount = data.starPositions.Count;

            Func<Vector3, float, bool> checkOnScreen = camera.CheckOnScreen;
            Func<Vector3, bool> checkOnScreenIgnoreZ = camera.CheckOnScreenIgnoreZ;
            // Under XR, the FOV60 variants of the on-screen tests replace the camera's own.
            if (XRSettings.enabled)
            {
                checkOnScreen = camera.CheckOnScreenFOV60;
                checkOnScreenIgnoreZ = camera.CheckOnScreenFOV60IgnoreZ;
            }

            {
                // Start values that the first visible star replaces; they revert to NaN below if
                // no star was visible.
                nearestVisibleStarDistanceZSpace16 = float.MaxValue;
                furthestVisibleStarDistanceZSpace16 = 0;

                int starsCount = data.starPositions.Count;

                int useCount = 0;

                for (int s = 0; s < sectors.Count; s++)
                {
                    Sector sector = sectors[s];
                    // Sphere test of the whole sector, using the box centre moved into space 16
                    // and the half-diagonal radius.
                    sector.visible = checkOnScreen(fromParentToWorldSpace16Matrix.MultiplyPoint3x4(sector.position.vector), sector.radius.size);

                    if (sector.visible)
                    {
                        // Budget of quads still free. Once it is spent, the remaining sectors are
                        // hidden and the sector loop ends.
                        int useCountRemaining = maxQuadCount - useCount;
                        if (useCountRemaining <= 0)
                        {
                            for (int os = s; os < sectors.Count; os++) sectors[os].visible = false;
                            break;
                        }

                        int useCount2 = sector.positions.Length;
                        // Only the first useCount2 stars of the sector are examined, so the budget
                        // also caps the work per sector.
                        if (useCount2 > useCountRemaining) useCount2 = useCountRemaining;

                        // The per-sector quota is proportional and truncated. For example,
                        // limitCount 1000 with a sector of 500 out of 10000 stars gives 50.
                        int sectorMaxVisible = limitCount == -1 ? -1 : (int)(limitCount * ((float)sector.positions.Length / (float)starsCount));
                        sector.lastVisibleKey = 0;
                        int actualCount = 0;
                        for (int i = 0; i < useCount2; i++)
                        {
                            if (sectorMaxVisible != -1)
                            {
                                if (actualCount >= sectorMaxVisible)
                                {
                                    // Past the quota, the loop still continues until i exceeds
                                    // minStars. Because CreateSectors puts constellation line
                                    // stars first in every sector, those stars are still examined.
                                    if (i > sector.minStars) break;
                                }
                            }
                            actualCount++;

                            Vector3 relativePosition = fromParentToWorldSpace16Matrix.MultiplyPoint3x4(sector.positions[i]);

                            // Stars with negative z are behind the camera and skip straight to the
                            // flag reset below.
                            if (relativePosition.z >= 0)
                            {
                                // Max distance check
                                float relativePositionSqrMagnitude = relativePosition.sqrMagnitude;

                                int key = sector.keys[i];

                                if (relativePositionSqrMagnitude <= maxDistancesSqr[key])
                                {
                                    if (relativePosition.z > ClipDistanceSpace16Z) // normal set up for clipping
                                    {
                                        if (checkOnScreenIgnoreZ(relativePosition))
                                        {
                                            sector.positionsWorldSpace16[i] = relativePosition;

                                            sector.visibles[i] = true;
                                            // Records the highest visible index. FinalizeView
                                            // loops only up to it, so flags beyond it, including
                                            // stale ones from earlier frames, are never read.
                                            sector.lastVisibleKey = i;
                                            useCount++;

                                            if (nearestVisibleStarDistanceZSpace16 > relativePosition.z)
                                            {
                                                nearestVisibleStarDistanceZSpace16 = relativePosition.z;
                                                nearestVisibleStarDistanceZID = key;
                                            }

                                            if (furthestVisibleStarDistanceZSpace16 < relativePosition.z)
                                            {
                                                furthestVisibleStarDistanceZSpace16 = relativePosition.z;
                                                furthestVisibleStarDistanceZID = key;
                                            }

                                            // Skips the reset at the end of the loop body; every
                                            // other path clears this star's flag.
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // check if low enough for clip close
                                        if (checkOnScreenIgnoreZ(relativePosition))
                                        {
                                            // Star is on screen but too close to draw as a quad;
                                            // other code can handle these IDs separately.
                                            starIDsClippedNear.Add(key);
                                        }
                                    }
                                }
                            }

                            // Flags persist between frames, so any star that failed a test must be
                            // cleared explicitly.
                            sector.visibles[i] = false;

                        }
                    }
                }
            }

            // Sentinel values are turned back into NaN when no star became visible.
            if (nearestVisibleStarDistanceZID == -1) nearestVisibleStarDistanceZSpace16 = float.NaN;
            if (furthestVisibleStarDistanceZID == -1) furthestVisibleStarDistanceZSpace16 = float.NaN;

        }


        /// <summary>
        /// Returns the precomputed cull distance for a star ID. Its space is always 16.
        /// </summary>
        public void CalculateViewDistanceMax(int key, out float maxDistaceSize, out int maxDistaceSpace)
        {
            Init();
            maxDistaceSpace = 16;
            maxDistaceSize = Mathf.Sqrt(maxDistancesSqr[key]);
        }

        public void CalculateViewDistanceMax(int key, ref MDist maxDistace)
        {
            float maxDistaceSize;
            int maxDistaceSpace;
            CalculateViewDistanceMax(key, out maxDistaceSize, out maxDistaceSpace);
            maxDistace.size = maxDistaceSize;
            maxDistace.space = maxDistaceSpace;
        }

        /// <summary>
        /// Same formula as Init, but for any absolute magnitude, so it needs neither Init nor a
        /// star ID.
        /// </summary>
        public void CalculateViewDistanceMax(float absMag, ref MDist maxDistace)
        {
            maxDistace.size = StarsData.ComputeDistanceSpace16FromApparentMagnitude(absMag, 7.0f) * 10.0f;
            maxDistace.space = 16;
        }

        // Bare mesh only, no triangles at all
        public void FinalizeView(float brightnessScaleFromParent = 1.0f)
        {
            // Init guarantees the buffers and meshRenderer exist even if AttachToView was not
            // called first.
            Init();

            // set layer
            gameObject.layer = starsGroup.viewGroup.layer;

            // Set all as false
            pointerStarID = -1;
            pointerStarHitPercent = 0.0f;

            View view = starsGroup.view;

            // Check to disable the renderer
            bool renderParticles = enableParticles && brightnessScaleFromParent > 0;

            // Particles are drawn only when enabled and the parent brightness is positive.
            // Otherwise the method continues only when pointer picking is still needed.
            meshRenderer.enabled = renderParticles;
            if (!renderParticles)
            {
                if (!(starsGroup.enableFindingPointerObject == StarsGroup.EnableFindingPointerObject.Star && view.pointerEvents.listeningElements)) return; // important! skip it all if disabled
            }

            ViewGroup viewGroup = starsGroup.viewGroup;
            View.Camera camera = view.camera;
            UnityEngine.Camera uCamera = viewGroup.camera;
            int starsCount = data.starPositions.Count;

            // Corner offsets are added to local positions, so rotating them by the inverse of the
            // object's rotation keeps the quads aligned with world axes.
            Quaternion rotationQuaternion = Quaternion.Inverse(transform.rotation);

            float quadSize = quadSizeDef * view.particleDPIScale;

            // finding mouse pointer code
            bool isFinding = starsGroup.enableFindingPointerObject == StarsGroup.EnableFindingPointerObject.Star && view.pointerEvents.listeningElements;
            float mousePositionX = view.pointerEvents.position.x;
            float mousePositionY = view.pointerEvents.position.y;
            float pointerStarIDClosestDist = float.MaxValue;
            pointerStarID = -1;
            pointerStarHitPercent = 0.0f;

            // Works out to 4^t with t = clamp01(1 - (fov - 10) / 50). For example, fov 60 gives 1,
            // fov 35 gives 2 and fov 10 gives 4. scaleBack is 1 - t, so the size boost from
            // magnitude fades as the FOV narrows.
            float sizeScale = Mathf.Exp(Mathf.Lerp(Mathf.Log(1.0f), Mathf.Log(4.0f), Mathf.Clamp01(1.0f - (camera.fov - 10) / 50.0f))); // FOV from 60 to 10 means this changes from 0 to 1
            float scaleBack = 1.0f - Mathf.Clamp01(1.0f - (camera.fov - 10) / 50.0f);
            float brightnessScaled = brightnessScaleFromParent * sizeScale * brightnessScale;


            quadVerticesOffsetRotated[0] = rotationQuaternion * quadVerticesOffsetBase[0];
            quadVerticesOffsetRotated[1] = rotationQuaternion * quadVerticesOffsetBase[1];
            quadVerticesOffsetRotated[2] = rotationQuaternion * quadVerticesOffsetBase[2];
            quadVerticesOffsetRotated[3] = rotationQuaternion * quadVerticesOffsetBase[3];

            int useCount = 0;
            foreach (Sector sector in sectors)
            {

                sector.starsVisible = 0;

                if (sector.visible)
                {
                    // Stops at lastVisibleKey from AttachToView. Entries up to it were all
                    // rewritten this frame.
                    for (int i = 0; i <= sector.lastVisibleKey; i++)
                    {
                        if (sector.visibles[i])
                        {
                            int key = sector.keys[i];
                            Vector3 position = sector.positions[i];
                            Vector3 worldPosInSpace16 = sector.positionsWorldSpace16[i];

                            if (renderParticles)
                            {
                                float distanceSpace16 = worldPosInSpace16.magnitude;

                                float appMag = StarsData.ComputeApparentMagnitudeFromDistanceSpace16(sector.absMags[i], distanceSpace16);
                                float mag = Mathf.Max(0, (-appMag - AppMagInvMin) / AppMagInvDel);
                                // Scaling by distance cancels perspective shrinking, so quad
                                // screen size depends only on magnitude, DPI and particleScale.
                                float scale = quadSize * 2.0f * View.Camera.tan60 * distanceSpace16; // Allow for consistent size between ortho and perspective
                                // For example, appMag 3 gives mag (-3 + 7) / 8 = 0.5, so at fov 60
                                // the factor is 0.3 + 0.7 * 0.5 = 0.65.
                                scale *= AppMagMinScale + AppMagDelScale * (mag * scaleBack);
                                scale *= particleScale;

                                int useCount4 = useCount * 4;
                                // Vertices are built from local positions because the mesh is
                                // drawn with this object's transform. The space-16 positions are
                                // used only for distance and picking.
                                vertices[useCount4] = position + quadVerticesOffsetRotated[0] * scale;
                                vertices[useCount4 + 1] = position + quadVerticesOffsetRotated[1] * scale;
                                vertices[useCount4 + 2] = position + quadVerticesOffsetRotated[2] * scale;
                                vertices[useCount4 + 3] = position + quadVerticesOffsetRotated[3] * scale;

                                float brightness = Mathf.Clamp01(mag * brightnessScaled);
                                // Brighter stars pick lower atlas cells. Brightness 1 gives cell
                                // 0, 0 gives cell 15, and 0.5 gives (int)7.5 = 7, which is UV
                                // index 28.
                                int textId = (int)(Mathf.Clamp01(1.0f - brightness) * 15) * 4;

                                uvs[useCount4] = uvsTexture[textId];
                                uvs[useCount4 + 1] = uvsTexture[textId + 1];
                                uvs[useCount4 + 2] = uvsTexture[textId + 2];
                                uvs[useCount4 + 3] = uvsTexture[textId + 3];
                            }


                            if (isFinding)
                            {
                                // Compares squared screen-pixel distance to the pointer and keeps
                                // the closest star seen so far.
                                Vector3 p1 = uCamera.WorldToScreenPoint(worldPosInSpace16);
                                float xDiff = p1.x - mousePositionX;
                                float yDiff = p1.y - mousePositionY;
                                float dist = xDiff * xDiff + yDiff * yDiff;

                                if (pointerStarIDClosestDist > dist)
                                {
                                    pointerStarIDClosestDist = dist;
                                    pointerStarID = key;
                                }
                            }

                            sector.starsVisible++;
                            // useCount is the quad slot; vertices, uvs and triangles all use the
                            // same slot order.
                            useCount++;
                        }
                    }

                    // This is checked only after a whole sector. AttachToView already keeps the
                    // total number of visible stars within maxQuadCount.
                    if (useCount == maxQuadCount) break;
                }
            } // sectors loop



            // These stars are transformed directly from data.starPositions and compete with the
            // sector stars for the closest distance.
            if (manuallyEnableFindingOfStarIDs.Count > 0)
            {
                foreach (int key in manuallyEnableFindingOfStarIDs)
                {
                    Vector3 position = starsGroup.transformMatrixSpace16.MultiplyPoint3x4(data.starPositions[key]);
                    Vector3 p1 = uCamera.WorldToScreenPoint(position);
                    float xDiff = p1.x - mousePositionX;
                    float yDiff = p1.y - mousePositionY;
                    float dist = xDiff * xDiff + yDiff * yDiff;

                    if (pointerStarIDClosestDist > dist)
                    {
                        pointerStarIDClosestDist = dist;
                        pointerStarID = key;
                    }
                }
            }

            // Finish setting the mouse pointer star up
            if (pointerStarID != -1)
            {
                // Pixel distance is taken as a fraction of screen height. For example, 20 px on a
                // 1000 px screen is 0.02; with view.hitScreenPercent 0.05, the hit percent is 1 -
                // 0.02 / 0.05 = 0.6.
                float hitScreenPercent = Mathf.Sqrt(pointerStarIDClosestDist) / Screen.height;

                float pwHit = view.hitScreenPercent; // for pointer distance checks

                if (hitScreenPercent <= pwHit)
                {
                    pointerStarHitPercent = 1.0f - hitScreenPercent / pwHit;
                    view.pointerEvents.ProcessElementHit(starsGroup, pointerStarID, pointerStarHitPercent);
                }
                else
                {
                    pointerStarID = -1;
                    pointerStarHitPercent = 0.0f;
                }
            }





            Mesh starsMesh = meshFilter.sharedMesh;
            // Cleared every frame, so when nothing is rendered the mesh is left empty.
            starsMesh.Clear();

            if (renderParticles && useCount > 0)
            {
                // Vertices must be assigned before triangles, because Unity rejects indices that
                // exceed the current vertex count.
                starsMesh.vertices = vertices;
                starsMesh.uv = uvs;

                for (int i = 0; i < useCount; i++)
                {
                    // Two triangles per quad, (i4+2, i4+3, i4+1) and (i4+2, i4+1, i4). For
                    // example, quad 1 gives 6,7,5,6,5,4.
                    int i6 = i * 3 * 2;
                    int i4 = i * 4;
                    triangles[i6 + 5] = i4;
                    triangles[i6 + 4] = i4 + 1;
                    triangles[i6 + 3] = i4 + 2;
                    triangles[i6 + 2] = i4 + 1;
                    triangles[i6 + 1] = i4 + 3;
                    triangles[i6] = i4 + 2;
                }

                // Unused slots become zero-area triangles on vertex 0, so the full-size array can
                // be reused without reallocation.
                for (int i = useCount; i < maxQuadCount; i++)
                {
                    int i6 = i * 3 * 2;
                    triangles[i6 + 5] = 0;
                    triangles[i6 + 4] = 0;
                    triangles[i6 + 3] = 0;
                    triangles[i6 + 2] = 0;
                    triangles[i6 + 1] = 0;
                    triangles[i6 + 0] = 0;
                }

                starsMesh.triangles = triangles;
                starsMesh.bounds = bounds;
            }
        }


        public void FinalizeStats()
        {
        }


        /// <summary>
        /// Returns the quad scale for one star using the object's localToWorldMatrix, with distance
        /// divided by starsGroup.transformScale. It uses the same size formula as FinalizeView but
        /// has no FOV factor.
        /// </summary>
        public float CalculateStarScreenLocalScale(int starID)
        {
            Vector3 starPosition = data.starPositions[starID];
            Vector3 rotateSpritePosition = transform.localToWorldMatrix.MultiplyPoint3x4(starPosition);
            float worldScaleSpace16 = rotateSpritePosition.magnitude;
            float worldScaleSpace = worldScaleSpace16 / starsGroup.transformScale;

            return
                quadSizeDef * view.particleDPIScale
                * 2.0f * View.Camera.tan60 * worldScaleSpace16 / starsGroup.transformScale // Set star size based on distance

                * CalculateStarDistanceScale(data.starAbsMags[starID], worldScaleSpace)
                ;
        }

        /// <summary>
        /// The magnitude-to-scale mapping from FinalizeView without scaleBack, so it ranges from
        /// 0.3 upward.
        /// </summary>
        public static float CalculateStarDistanceScale(float absMag, float distanceSpace16)
        {
            // this gets the apparent mag given the absolute mag and distance
            float appMag = StarsData.ComputeApparentMagnitudeFromDistanceSpace16(absMag, distanceSpace16);
            float mag = Mathf.Max(0, (-appMag - AppMagInvMin) / AppMagInvDel);
            return AppMagMinScale + AppMagDelScale * mag;
        }

        private void CreateSectors()
        {
            List<int> keys = new List<int>();

            int starsCount = data.starPositions.Count;

            List<int> starspriteIDsBase = null;
            List<int> starspriteIDs = null;
            // Collects each distinct constellation line star ID once; -1 entries are skipped.
            if (prioritizeConstellationAbbrStars)
            {
                starspriteIDsBase = new List<int>();
                starspriteIDs = new List<int>();

                foreach (var constellation in data.constellations.constellations)
                {
                    foreach (int lineStarPostionKey in constellation.lineStarPositionKeys)
                    {
                        if (lineStarPostionKey != -1 && !starspriteIDsBase.Contains(lineStarPostionKey))
                        {
                            starspriteIDsBase.Add(lineStarPostionKey);
                        }
                    }
                }

                for (int i = 0; i < starspriteIDsBase.Count; i++)
                {
                    starspriteIDs.Add(starspriteIDsBase[i]);
                }
            }

            // Starts the bounds from star 0, so this needs at least one star in the data.
            float minX = data.starPositions[0].x;
            float maxX = data.starPositions[0].x;
            float minY = data.starPositions[0].y;
            float maxY = data.starPositions[0].y;
            float minZ = data.starPositions[0].z;
            float maxZ = data.starPositions[0].z;

            // Every star ID is added to keys, and IDs are removed from starspriteIDs as they are
            // seen.
            keys.Add(0);
            if (starspriteIDs != null && starspriteIDs.Contains(0)) starspriteIDs.Remove(0);
            for (int i = 1; i < starsCount; i++)
            {
                Vector3 position = data.starPositions[i];
                minX = Mathf.Min(minX, position.x);
                maxX = Mathf.Max(maxX, position.x);
                minY = Mathf.Min(minY, position.y);
                maxY = Mathf.Max(maxY, position.y);
                minZ = Mathf.Min(minZ, position.z);
                maxZ = Mathf.Max(maxZ, position.z);
                keys.Add(i);

                if (starspriteIDs != null && starspriteIDs.Contains(i)) starspriteIDs.Remove(i);
            }

            if (prioritizeConstellationAbbrStars)
            {
                if (starspriteIDs.Count > 0)
                {
                    for (int i = starsCount; i < data.starPositions.Count; i++)
                    {
                        if (starspriteIDs.Contains(i))
                        {
                            Vector3 position = data.starPositions[i];
                            minX = Mathf.Min(minX, position.x);
                            maxX = Mathf.Max(maxX, position.x);
                            minY = Mathf.Min(minY, position.y);
                            maxY = Mathf.Max(maxY, position.y);
                            minZ = Mathf.Min(minZ, position.z);
                            maxZ = Mathf.Max(maxZ, position.z);
                            keys.Add(i);
                            starspriteIDs.Remove(i);

                            if (starspriteIDs.Count == 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // Reorders keys so constellation line stars come first, keeping their relative order.
            // For example, keys [0,1,2,3,4] with line stars {3,1} become [1,3,0,2,4].
            if (prioritizeConstellationAbbrStars)
            {
                starspriteIDs.Clear();
                for (int i = 0; i < starspriteIDsBase.Count; i++)
                {
                    starspriteIDs.Add(starspriteIDsBase[i]);
                }

                List<int> keysReordered = new List<int>();
                for (int i = 0; i < keys.Count; i++)
                    if (starspriteIDs.Contains(keys[i]))
                    {
                        starspriteIDs.Remove(keys[i]);
                        keysReordered.Add(keys[i]);
                        keys[i] = -1;
                        if (starspriteIDs.Count == 0) break;
                    }
                for (int i = 0; i < keys.Count; i++)
                {
                    if (keys[i] != -1) keysReordered.Add(keys[i]);
                }
                keys = keysReordered;

                // Trims the list back to the star count.
                keys.RemoveRange(starsCount, keys.Count - starsCount);
            }

            // The centre is the midpoint and the size is the extent. For example, x from -2 to 6
            // gives centre 2 and size 8.
            Bounds rootBounds = new Bounds(
                new Vector3(Mathf.Lerp(minX, maxX, 0.5f), Mathf.Lerp(minY, maxY, 0.5f), Mathf.Lerp(minZ, maxZ, 0.5f)),
                new Vector3(maxX - minX, maxY - minY, maxZ - minZ));

            if (sectors == null) sectors = new List<Sector>();
            else sectors.Clear();
            // The recursion walks keys in order, so every leaf keeps the prioritised stars at its
            // front.
            CreateSectors(keys, rootBounds, ref sectors);
            if (sectors.Count > 0)
            {
                bounds = new Bounds(sectors[0].bounds.center, sectors[0].bounds.size);
                for (int i = 0; i < sectors.Count; i++)
                {
                    bounds.Encapsulate(sectors[i].bounds);
                }

                if (prioritizeConstellationAbbrStars)
                {
                    for (int sectorID = 0; sectorID < sectors.Count; sectorID++)
                    {
                        // Records in each leaf how many of its stars are constellation line stars;
                        // AttachToView uses this as minStars.
                        sectors[sectorID].PrioritizeKeys(starspriteIDsBase);
                    }
                }
            }
        }


        private void CreateSectors(List<int> keys, Bounds bounds, ref List<Sector> sectors, int level = 0, string name = "")
        {
            // Empty octants produce no sector at all.
            if (keys.Count == 0) return;

            // Splits into eight octants of half size; otherwise this node becomes a leaf.
            if ((keys.Count > maxStarsPerSector) && (level <= maxSectorLevel))
            {
                Vector3 boundsSize2 = bounds.size / 2;
                for (int k = 0; k <= 1; k++)
                {
                    for (int j = 0; j <= 1; j++)
                    {
                        for (int i = 0; i <= 1; i++)
                        {
                            // The child centre is min plus a quarter of the size, shifted by half
                            // the size on each chosen axis. For example, min 0 and size 8 give
                            // centres 2 or 6.
                            Vector3 boundsCenter = bounds.min + boundsSize2 / 2;
                            if (k == 1) boundsCenter.x += boundsSize2.x;
                            if (j == 1) boundsCenter.y += boundsSize2.y;
                            if (i == 1) boundsCenter.z += boundsSize2.z;
                            Bounds boundsChild = new Bounds(boundsCenter, boundsSize2);
                            List<int> itemsInBounds = new List<int>();
                            foreach (int key in keys)
                            {
                                if (boundsChild.Contains(data.starPositions[key]))
                                {
                                    itemsInBounds.Add(key);
                                }
                            }
                            // The name records the octant path as three digits per level, joined
                            // by "-", for example "101-010".
                            CreateSectors(itemsInBounds, boundsChild, ref sectors, level + 1, (name != "" ? name + "-" : "") + (k == 0 ? "0" : "1") + (j == 0 ? "0" : "1") + (i == 0 ? "0" : "1"));
                        }
                    }
                }
            }
            else
            {
                // end sector
                Sector sector = new Sector();

                // The leaf copies positions and magnitudes in key order, so index i refers to the
                // same star in every array.
                Vector3[] positions2 = new Vector3[keys.Count];
                for (int i = 0; i < keys.Count; i++) positions2[i] = data.starPositions[keys[i]];

                float[] absMags = new float[keys.Count];
                for (int i = 0; i < keys.Count; i++) absMags[i] = data.starAbsMags[keys[i]];

                sector.Init(this, name, keys.ToArray(), positions2, absMags, bounds);
                sectors.Add(sector);
            }
        }

        /// <summary>
        /// A leaf of the star octree. Its arrays are parallel by index, and AttachToView overwrites
        /// visible, visibles, lastVisibleKey and positionsWorldSpace16 each frame.
        /// </summary>
        public class Sector
        {
            private StarsControl sectors;
            private string name;

            public bool visible;

            public int[] keys;
            public Vector3[] positions;
            public Vector3[] positionsWorldSpace16;
            public float[] absMags;

            public bool[] visibles;

            public Bounds bounds;
            public MSpace position;
            public MDist radius;

            public int starsCount;
            public int starsVisible;

            /// <summary>
            /// Number of constellation line stars in this leaf; they occupy its first entries.
            /// </summary>
            public int minStars;

            public int lastVisibleKey;

            public void Init(StarsControl _sectors, string _name, int[] _keys, Vector3[] _positions, float[] _absMags, Bounds _bounds)
            {
                int count = _positions.Length;

                sectors = _sectors;
                name = _name;
                keys = _keys;
                positions = _positions;
                positionsWorldSpace16 = new Vector3[count];
                absMags = _absMags;
                visibles = new bool[count];
                bounds = _bounds;
                position = new MSpace();
                position.vector = bounds.center;
                position.space = 16; // normal coordinate system
                radius = new MDist();
                // Half the box diagonal gives a sphere that encloses the box. For example, size
                // (2,2,2) gives about 1.73.
                radius.size = Vector3.Distance(bounds.center, bounds.min);
                radius.space = 16; // normal coordinate system
                starsCount = _positions.Length;
            }

            /// <summary>
            /// Only counts matching keys. The ordering that puts those keys first comes from
            /// CreateSectors.
            /// </summary>
            public void PrioritizeKeys(List<int> starIDs)
            {

                int minStars2 = 0;
                for (int i = 0; i < keys.Length; i++)
                {
                    if (starIDs.Contains(keys[i]))
                    {
                        minStars2++;
                    }
                }
                minStars = minStars2;
            }
        }
    }
}
