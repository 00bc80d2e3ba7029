/*
 * Fetches a JSON list of promotional banners, keeps the last fetched text in PlayerPrefs as a
 * fallback, and filters the entries by date, country, probability and image availability. While
 * playing, Update calls CheckUpdates every frame; it starts the country lookup and the data
 * download, advances the current BannerList through Frame, and starts image loads for downloadable
 * entries. Images come from a local cache under the persistent data path, or are downloaded and
 * then written there. bannersList prefers the downloaded list over the archived one. banners stays
 * null until that list has validated both its data and its images.
 */
namespace DrariFen.SSS3
{
    using com.kleberswf.lib.core;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;
    using UnityEngine.Networking;

    [Prefab("SSS3ExternalBanners", true)]
    public class SSS3ExternalBanners : Singleton<SSS3ExternalBanners>
    {
        const string DataURL = "https://content.example/resources/external_banners.json";
        /// <summary>
        /// Key under which the raw JSON of the last successful download is stored; Init reads it
        /// back on the next run.
        /// </summary>
        public const string PlayerPrefsKey = "SSS3ExternalBanners";

        public DownloadStatus downloadDataStatus { get; private set; }

        public BannerList bannersArchived { get; private set; }
        public BannerList bannersDownloaded { get; private set; }

        /// <summary>
        /// A successful download sets bannersArchived to null and fills bannersDownloaded, so from
        /// then on this returns the fresh list. Before that, or after a failed download, it returns
        /// the list parsed from PlayerPrefs, which may itself be null.
        /// </summary>
        public BannerList bannersList
        {
            get
            {
                if (bannersDownloaded == null)
                    return bannersArchived;
                return bannersDownloaded;
            }
        }

        /// <summary>
        /// Null means not ready yet, not "no banners". An empty list means validation finished and
        /// nothing passed. When filled it holds at most three entries.
        /// </summary>
        public List<Banner> banners
        {
            get
            {
                if (bannersList == null || !bannersList.finished)
                    return null;
                return bannersList.bannersValid;
            }
        }

        bool initDone;

        /// <summary>
        /// Runs its body only once, on the first CheckUpdates. This makes the archived list
        /// available even when the network download later fails. If the stored text does not parse,
        /// bannersArchived stays null.
        /// </summary>
        void Init()
        {
            if (!initDone)
            {
                initDone = true;

                if (PlayerPrefs.HasKey(PlayerPrefsKey))
                    bannersArchived = BannerList.CreateFromJSONString(PlayerPrefs.GetString(PlayerPrefsKey));
            }
        }

        /// <summary>
        /// Lets a caller run the first check immediately instead of waiting for the next Update.
        /// </summary>
        public void InitLoad()
        {
            if (Application.isPlaying)
                CheckUpdates();
        }

        void Update()
        {
            if (Application.isPlaying)
                CheckUpdates();
        }

        void CheckUpdates()
        {
            // Init comes first so the archived list exists before bannersList is read below.
            Init();

            // Frame waits for the country lookup to reach Found or Error before validating data,
            // so the lookup has to be started here.
            if (Singleton<GeoFind>.Instance.status == GeoFind.Status.None)
                Singleton<GeoFind>.Instance.Find();

            // Starts only from None. After Error or Downloaded nothing restarts automatically; a
            // caller has to use DownloadData.
            if (downloadDataStatus == DownloadStatus.None)
                DownloadData();

            var bannerList = bannersList;

            if (bannerList != null && !bannerList.finished)
            {
                bannerList.Frame();

                // Only entries whose data passed validation and whose image has not been requested
                // are loaded. The valid* flags default to false, so validData stays false, and no
                // image is fetched, until Frame has run ValidateData.
                if (bannerList.bannersSource != null)
                    for (var i = 0; i < bannerList.bannersSource.Count; i++)
                        if (bannerList.bannersSource[i].type == Banner.Type.Download && bannerList.bannersSource[i].validData && bannerList.bannersSource[i].downloadImageStatus == DownloadStatus.None)
                            GetOrDownloadBannerImage(bannerList.bannersSource[i]);
            }
        }

        //------------------------------------------------------------------------

        public void DownloadData()
        {
            // A second call while a download runs is ignored. Otherwise the previous downloaded
            // list and status are discarded first.
            if (downloadDataStatus == DownloadStatus.Downloading)
                return;

            ClearDownloadedData();

            StartCoroutine(DownloadDataCoroutine());
        }

        public void ClearDownloadedData()
        {
            if (downloadDataStatus == DownloadStatus.Downloading)
                return;

            bannersDownloaded = null;

            downloadDataStatus = DownloadStatus.None;
        }

        IEnumerator DownloadDataCoroutine()
        {
            // Set before the first yield, so calls to DownloadData or CheckUpdates made while the
            // request is pending see Downloading and do not start another.
            downloadDataStatus = DownloadStatus.Downloading;

            var uwr = UnityWebRequest.Get(DataURL);
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                // Error is a final state: CheckUpdates only restarts from None, so a failed fetch
                // is not retried automatically.
                downloadDataStatus = DownloadStatus.Error;
                Debug.Log("SSS3ExternalBanners Downloading Error : isNetworkError[" + uwr.isNetworkError + "] isHttpError[" + uwr.isHttpError + "] error[" + uwr.error + "]");
            }
            else
            {
                var jsonString = uwr.downloadHandler.text;
                Debug.Log("Ad Json String: " + jsonString);
                // The raw text is stored before it is parsed, so text that fails to parse still
                // replaces the archive read on the next run.
                PlayerPrefs.SetString(PlayerPrefsKey, jsonString);

                // Dropping the archive makes bannersList switch to the new list. If parsing
                // failed, bannersDownloaded is null and bannersList becomes null as well.
                bannersArchived = null;

                bannersDownloaded = BannerList.CreateFromJSONString(jsonString);

                downloadDataStatus = DownloadStatus.Downloaded;
            }
        }

        /// <summary>
        /// A cache hit loads synchronously and marks the banner Downloaded without any network
        /// request.
        /// </summary>
        void GetOrDownloadBannerImage(Banner banner)
        {
            if (banner.downloadImageStatus != DownloadStatus.None)
                return;

            var texture2D = LoadImageDataLocal(banner.imageURL);

            if (texture2D != null)
            {
                // The rect covers the whole texture and the pivot (0,0) is its bottom-left corner.
                banner.image = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0, 0));
                banner.downloadImageStatus = DownloadStatus.Downloaded;
                return;
            }

            StartCoroutine(DownloadBannerImageCoroutine(banner));
        }

        IEnumerator DownloadBannerImageCoroutine(Banner banner)
        {
            // Guards against a second coroutine for the same banner, because the status only
            // changes to Downloading on the next line.
            if (banner.downloadImageStatus == DownloadStatus.Downloading)
                yield break;

            banner.downloadImageStatus = DownloadStatus.Downloading;

            var uwr = UnityWebRequestTexture.GetTexture(banner.imageURL);
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                banner.downloadImageStatus = DownloadStatus.Error;
                Debug.Log("SSS3ExternalBanners.BannerImage Downloading Error : isNetworkError[" + uwr.isNetworkError + "] isHttpError[" + uwr.isHttpError + "] error[" + uwr.error + "]");
            }
            else
            {
                // UnityWebRequestTexture attaches a DownloadHandlerTexture, so this cast matches
                // the request created above.
                var texture2D = ((DownloadHandlerTexture)uwr.downloadHandler).texture;

                if (texture2D == null)
                {
                    banner.downloadImageStatus = DownloadStatus.Error;
                    Debug.Log("SSS3ExternalBanners.BannerImage Conversion Error");
                }
                else
                {
                    banner.downloadImageStatus = DownloadStatus.Downloaded;
                    banner.image = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0, 0));
                    // The raw downloaded bytes are written, not a re-encoded texture. The cache
                    // file is named only after the URL's file name, so two URLs ending in the same
                    // name share one cache file.
                    SaveImageDataLocal(banner.imageURL, uwr.downloadHandler.data);
                }
            }
        }

        /// <summary>
        /// Reads the whole cached file and decodes it into the texture. The texture is named after
        /// the URL's file name so it can be identified.
        /// </summary>
        static Texture2D LoadImageDataLocal(string imageURL)        // Local load
        {
            var filePathAndName = GetLocalFilePathAndName(imageURL);
            if (!File.Exists(filePathAndName))
                return null;

            var bytes = File.ReadAllBytes(filePathAndName);
            var texture2D = new Texture2D(2, 2);    // the size will be replaced via Texture2D.LoadImage()
            texture2D.LoadImage(bytes);
            texture2D.name = Path.GetFileName(imageURL);
            return texture2D;
        }

        static void SaveImageDataLocal(string imageURL, byte[] data)   // Local save
        {
            var filePathAndName = GetLocalFilePathAndName(imageURL);
            var directory = Path.GetDirectoryName(filePathAndName);
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            File.WriteAllBytes(filePathAndName, data);
        }

        /// <summary>
        /// Keeps only the text after the URL's last separator. For example, with a persistent data
        /// path of /root and a URL ending in /img/a.png, this returns /root/BannerImages/a.png; the
        /// slash is added only when the path lacks one.
        /// </summary>
        static string GetLocalFilePathAndName(string url)
        {
            var filename = Path.GetFileName(url);

            var dir = Application.persistentDataPath;
            if (dir[dir.Length - 1] != '/')
                dir += "/";
            dir = dir + "BannerImages/" + filename;

            return dir;
        }

        //------------------------------------------------------------------------

        public class JSONDataArray
        {
            /// <summary>
            /// JsonUtility cannot parse a top-level JSON array, so the downloaded text must be an
            /// object whose "array" field holds the entries.
            /// </summary>
            public JSONData[] array;
        }

        /// <summary>
        /// Needed because JsonUtility only fills array elements of classes marked serializable.
        /// </summary>
        [System.Serializable]
        public class JSONData
        {
            public string id;
            public string type;
            public string imageURL;
            public string link;
            public string[] platforms;
            public string[] countries;
            public string[] removeCountries;
            public string dateStart;    // either "DD-MM-YYYY" or empty
            public string dateEnd;      // either "DD-MM-YYYY" or empty
            /// <summary>
            /// Parsed in the Banner constructor; a missing or unparsable value becomes 1.
            /// </summary>
            public string probability;  // [0..1] float number string or empty
            public string randomizeGroup;   // int number string or empty
        }

        /// <summary>
        /// Validates in two stages that never reset: data first, once the country is known, then
        /// images. finished turns true only when both have completed.
        /// </summary>
        public class BannerList
        {
            public List<Banner> bannersSource;
            public List<Banner> bannersValid;

            public bool validatedData { get; private set; }
            public bool validatedImages { get; private set; }
            public bool finished
            {
                get { return validatedData && validatedImages; }
            }

            /// <summary>
            /// Returns null for text that throws while parsing, for a null result, and for an empty
            /// or missing array. An empty array from the server therefore yields no list at all,
            /// not an empty one.
            /// </summary>
            public static BannerList CreateFromJSONString(string jsonString)
            {
                JSONDataArray jsonData = null;

                try
                {
                    jsonData = JsonUtility.FromJson<JSONDataArray>(jsonString);
                }
                catch (System.Exception e)
                {
                    Debug.Log("SSS3ExternalBanners Parsing Error : error[" + e + "]");
                    return null;
                }

                if (jsonData == null || jsonData.array == null || jsonData.array.Length == 0)
                    return null;

                var bannerList = new BannerList();

                bannerList.bannersSource = new List<Banner>();

                for (var i = 0; i < jsonData.array.Length; i++)
                    bannerList.bannersSource.Add(new Banner(jsonData.array[i]));

                return bannerList;
            }

            public void Frame()
            {
                if (finished)
                    return;

                // Waits until the country lookup has settled either way. Data is validated only
                // once per list, so each banner's probability is rolled once.
                if (!validatedData && (
                    Singleton<GeoFind>.Instance.status == GeoFind.Status.Found ||
                    Singleton<GeoFind>.Instance.status == GeoFind.Status.Error))
                {
                    validatedData = true;

                    for (var i = 0; i < bannersSource.Count; i++)
                        bannersSource[i].ValidateData();
                }

                if (validatedData && !validatedImages)
                {
                    var isValid = true;

                    // Keeps waiting while any downloadable banner with valid data has an image
                    // that is None or Downloading. Failed images (Error) do not block; those
                    // banners simply fail validImage later.
                    for (var i = 0; i < bannersSource.Count; i++)
                        if (bannersSource[i].type == Banner.Type.Download && bannersSource[i].validData && bannersSource[i].downloadImageStatus != DownloadStatus.Downloaded && bannersSource[i].downloadImageStatus != DownloadStatus.Error)
                        {
                            isValid = false;
                            break;
                        }

                    if (isValid)
                    {
                        validatedImages = true;

                        bannersValid = new List<Banner>();

                        for (var i = 0; i < bannersSource.Count; i++)
                            if (bannersSource[i].valid)
                                bannersValid.Add(bannersSource[i]);

                        // Keeps the first three in source order. With five valid banners,
                        // RemoveRange(3, 2) drops indices 3 and 4.
                        if (bannersValid.Count > 3)
                            bannersValid.RemoveRange(3, bannersValid.Count - 3);
                    }
                }
            }
        }

        /// <summary>
        /// None is 0, so a new Banner starts with an image status of None.
        /// </summary>
        public enum DownloadStatus { None = 0, Downloading, Downloaded, Error }

        public class Banner
        {
            public enum Type { Download = 0, SSS3Ad1, SSS3Ad2, SSS3Ad3, SSS3Merch, SolarVR }

            const string JSONStringTypeSSS3Ad1 = "sss3ad1";
            const string JSONStringTypeSSS3Ad2 = "sss3ad2";
            const string JSONStringTypeSSS3Ad3 = "sss3ad3";
            const string JSONStringTypeSSS3Merch = "sss3merch";
            const string JSONStringTypeSolarVR = "solarvr";

            public Type type;

            public DownloadStatus downloadImageStatus;

            public string id;
            public string imageURL;
            public Sprite image;
            public string link;
            public string[] platforms;
            public string[] countries;
            public string[] removeCountries;
            public Date dateStart;          // Contains the 00:00 Date of the starting day
            public Date dateEnd;            // Contains the 23:59 Date of the ending day
            public float probability;
            public int randomizeGroup;

            public bool validLink { get; private set; }
            public bool validPlatform { get; private set; }
            public bool validDate { get; private set; }
            public bool validCountry { get; private set; }
            public bool validProbability { get; private set; }
            /// <summary>
            /// Only Download banners need a link; the other types pass that check regardless.
            /// </summary>
            public bool validData
            {
                get { return (type != Type.Download || validLink) && validPlatform && validDate && validCountry && validProbability; }
            }
            /// <summary>
            /// Only Download banners need a loaded image; the other types always pass.
            /// </summary>
            public bool validImage
            {
                get { return type != Type.Download || (downloadImageStatus == DownloadStatus.Downloaded && image != null && image.texture != null); }
            }
            public bool valid
            {
                get { return validData && validImage; }
            }

            public Banner(JSONData jsonData)
            {
                id = string.IsNullOrEmpty(jsonData.id) ? "" : jsonData.id;

                // Any missing or unrecognised type string falls back to Download, which then
                // requires both a link and a loaded image.
                type = Type.Download;
                if (jsonData.type == JSONStringTypeSSS3Ad1)
                    type = Type.SSS3Ad1;
                else if (jsonData.type == JSONStringTypeSSS3Ad2)
                    type = Type.SSS3Ad2;
                else if (jsonData.type == JSONStringTypeSSS3Ad3)
                    type = Type.SSS3Ad3;
                else if (jsonData.type == JSONStringTypeSSS3Merch)
                    type = Type.SSS3Merch;
                else if (jsonData.type == JSONStringTypeSolarVR)
                    type = Type.SolarVR;

                imageURL = jsonData.imageURL;
                link = jsonData.link;
                platforms = CloneAndLowercaseArray(jsonData.platforms);
                countries = CloneAndLowercaseArray(jsonData.countries);
                removeCountries = CloneAndLowercaseArray(jsonData.removeCountries);
                dateStart = Date.ParseFromString(jsonData.dateStart);
                dateEnd = Date.ParseFromString(jsonData.dateEnd);
                // Uses the invariant culture so "0.5" parses the same on every device locale. An
                // empty or invalid value means the banner is always shown.
                if (!float.TryParse(jsonData.probability, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out probability))
                    probability = 1;
                // Becomes -1 when the value is missing or not an integer.
                if (!int.TryParse(jsonData.randomizeGroup, out randomizeGroup))
                    randomizeGroup = -1;
            }

            public bool HasValidPlatform()
            {
                return true;        // platform is not used by now
            }

            /// <summary>
            /// An empty country code passes, for example when the country lookup ended in Error.
            /// Codes are lower-cased here and the lists were lower-cased in the constructor, so
            /// "FR" matches "fr". A non-empty countries list must contain the code, and a non-empty
            /// removeCountries list must not.
            /// </summary>
            public bool HasValidCountry(string countryCode)
            {
                if (string.IsNullOrEmpty(countryCode))
                    return true;

                countryCode = countryCode.ToLower();

                var hasValid = true;

                if (countries != null && countries.Length != 0 && System.Array.IndexOf(countries, countryCode) == -1)
                    return false;

                if (removeCountries != null && removeCountries.Length != 0 && System.Array.IndexOf(removeCountries, countryCode) != -1)
                    return false;

                return hasValid;
            }

            /// <summary>
            /// Compares today's local date field by field, year, then month, then day, and both
            /// ends are inclusive. For example, with a start in month 3 on day 10, day 9 of month 3
            /// in the start year fails and day 10 passes. A null end leaves the range open.
            /// </summary>
            public bool HasValidDate()
            {
                if (dateStart == null && dateEnd == null)
                    return true;

                if (dateStart != null)
                {
                    if (System.DateTime.Now.Year < dateStart.year)
                        return false;
                    if (System.DateTime.Now.Year == dateStart.year)
                    {
                        if (System.DateTime.Now.Month < dateStart.month)
                            return false;
                        if (System.DateTime.Now.Month == dateStart.month)
                        {
                            if (System.DateTime.Now.Day < dateStart.day)
                                return false;
                        }
                    }
                }

                if (dateEnd != null)
                {
                    if (System.DateTime.Now.Year > dateEnd.year)
                        return false;
                    if (System.DateTime.Now.Year == dateEnd.year)
                    {
                        if (System.DateTime.Now.Month > dateEnd.month)
                            return false;
                        if (System.DateTime.Now.Month == dateEnd.month)
                        {
                            if (System.DateTime.Now.Day > dateEnd.day)
                                return false;
                        }
                    }
                }

                return true;
            }

            public void ValidateData()
            {
                validLink = !string.IsNullOrEmpty(link);
                validPlatform = HasValidPlatform();
                validDate = HasValidDate();
                validCountry = HasValidCountry(Singleton<GeoFind>.Instance.countryCodeBase);
                // 1 always passes. Otherwise it passes when Random.value is not above the
                // probability, so 0.25 passes roughly one time in four.
                validProbability = probability == 1 || probability >= UnityEngine.Random.value;
            }

            /// <summary>
            /// Returns null for both null and empty input, so the country checks only need to test
            /// for null or zero length.
            /// </summary>
            string[] CloneAndLowercaseArray(string[] array)
            {
                if (array == null || array.Length == 0)
                    return null;

                var arrayClone = new string[array.Length];

                for (var i = 0; i < array.Length; i++)
                    arrayClone[i] = array[i].ToLower();

                return arrayClone;
            }

            /// <summary>
            /// Label preference: id, then type name, then the image file name.
            /// </summary>
            public override string ToString()
            {
                if (!string.IsNullOrEmpty(id))
                    return id;

                if (type != Type.Download)
                    return type.ToString();

                return Path.GetFileName(imageURL);
            }

            public class Date
            {
                public int day;
                public int month;
                public int year;

                /// <summary>
                /// Expects exactly three dash-separated integer parts in day-month-year order. Any
                /// other shape returns null, and a null date counts as "no limit" in HasValidDate.
                /// </summary>
                public static Date ParseFromString(string source)
                {
                    if (string.IsNullOrEmpty(source))    // Either "DD-MM-YYYY" or empty
                        return null;

                    var split = source.Split(new[] { "-" }, System.StringSplitOptions.None);

                    if (split == null || split.Length != 3)
                        return null;

                    var date = new Date();

                    if (!int.TryParse(split[0], out date.day))
                        return null;

                    if (!int.TryParse(split[1], out date.month))
                        return null;

                    if (!int.TryParse(split[2], out date.year))
                        return null;

                    return date;
                }

                /// <summary>
                /// No zero padding: day 5 and month 3 give "5-3-" followed by the year.
                /// </summary>
                public string ParseToString()
                {
                    return day + "-" + month + "-" + year;
                }
            }
        }
    }
}
