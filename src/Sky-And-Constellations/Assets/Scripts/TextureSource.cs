/*
 * Holds resource folder roots in the static A, which the constructor sets, and parses texture
 * paths. TexPathInfo splits a slash path into folder, base name, extension and the
 * underscore-separated name, resolution and queue parts. The Set* methods rebuild the base name,
 * then the file name, then the full path, then the resource path, in that order. The resource path
 * is made relative to ResourceFolderSource (keeping the extension) or ResourceFolder (without it),
 * and A must be set before any TexPathInfo is built.
 */
using UnityEngine;

public class TextureSource : MonoBehaviour {


    public string ResourceFolderMax;
    public string ResourceFolderSource;
    public string ResourceFolder;

    /// <summary>
    /// Static access point used by TexPathInfo.UpdateResourcePath.
    /// </summary>
    public static TextureSource A;

    [System.Serializable]
    public class TexPathInfo {

        public string resourcePath;
        public string pathFull;
        public string fileName;
        public string fileNameExt;
        public string fileNameBase;
        public string folderPath;
        public string fileNameSplitFirst;
        public int fileNameSplitResolution;
        public int fileNameSplitQueue;
        public string folder;
        public bool inResources;



        /// <summary>
        /// Example: "Assets/Resources/Tex/earth_1024_2.png" gives folderPath
        /// "Assets/Resources/Tex", folder "Tex", base "earth_1024_2", ext "png", first "earth",
        /// resolution 1024 and queue 2. The path needs at least one '/' and a '.' in the file name.
        /// </summary>
        public TexPathInfo(string _path) {

            pathFull = _path;
            string[] s = _path.Split('/');
            fileName = s[s.Length - 1];
            folderPath = "";
            for (int i = 0; i < s.Length-1; i++)
                folderPath += (i == 0 ? "" : "/") + s[i];
            folder = s[s.Length - 2];


            // Only the text between the first and second dot becomes the extension.
            string[] n = fileName.Split('.');
            fileNameBase = n[0];
            fileNameExt = n[1];

            string[] p = fileNameBase.Split('_');

            fileNameSplitFirst = p[0];
            fileNameSplitResolution = -1;
            // Only powers of two from 2 to 4096 are taken as a resolution; "earth_300" keeps -1.
            if (p.Length > 1)
                for (int i = 2; i <= 4096; i *= 2)
                    if (p[1] == i.ToString()) {
                        fileNameSplitResolution = i;
                        break;
                    }

            fileNameSplitQueue = -1;
            if (p.Length > 2)
                if (!int.TryParse(p[2], out fileNameSplitQueue))
                    fileNameSplitQueue = -1;


            //resource path
            UpdateResourcePath();


        }

        /// <summary>
        /// Changing a part rebuilds the name and paths through UpdateFileNameSplit.
        /// </summary>
        public void SetFileNameSplitFirst(string _fileNameSplitFirst) {
            fileNameSplitFirst = _fileNameSplitFirst;
            UpdateFileNameSplit();
        }
        public void SetFileNameSplitResolution(int _fileNameSplitResolution) {
            fileNameSplitResolution = _fileNameSplitResolution;
            UpdateFileNameSplit();
        }
        /// <summary>
        /// Example: first "earth", resolution 512, queue 2 gives "earth_512_2"; parts equal to -1
        /// are left out.
        /// </summary>
        private void UpdateFileNameSplit() {
            fileNameBase = fileNameSplitFirst;
            if (fileNameSplitResolution != -1)
                fileNameBase += "_" + fileNameSplitResolution;
            if (fileNameSplitQueue != -1)
                fileNameBase += "_" + fileNameSplitQueue;
            UpdateFileName();
        }
        public void SetFileNameExt(string _fileNameExt) {
            fileNameExt = _fileNameExt;
            UpdateFileName();
        }
        private void UpdateFileName() {
            fileName = fileNameBase + "." + fileNameExt;
            UpdatePathFull();
        }
        private void UpdatePathFull() {
            pathFull = folderPath + "/" + fileName;
            UpdateResourcePath();
        }

        /// <summary>
        /// Checks ResourceFolderSource first, which keeps the extension and sets inResources false.
        /// ResourceFolder gives the extensionless form Unity's Resources.Load expects and sets
        /// inResources true. With root "Assets/Resources", folderPath "Assets/Resources/Tex" gives
        /// "Tex/earth_1024_2". If neither matches, resourcePath is empty and inResources is left
        /// unchanged.
        /// </summary>
        void UpdateResourcePath() {
            resourcePath = "";
            if (folderPath.IndexOf(A.ResourceFolderSource + "/") == 0) {
                resourcePath = folderPath.Replace(A.ResourceFolderSource + "/", "") + "/" + fileName;
                inResources = false;
            } else if (folderPath.IndexOf(A.ResourceFolder + "/") == 0) {
                resourcePath = folderPath.Replace(A.ResourceFolder + "/", "") + "/" + fileNameBase;
                inResources = true;
            }
        }

        
    }


    /// <summary>
    /// Sets A whenever an instance is constructed, so the most recent construction wins.
    /// </summary>
    public TextureSource() {
        A = this;
    }


	void Awake () {

	}

	void Update () {
	
	}
}
