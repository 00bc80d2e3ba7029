/*
 * Shows one banner ad at a time, picked from an inspector list. Init drops banners that fail
 * IsBannerValid, initialises the rest and wires every close button to ActionClose. ShowAd
 * activates only the chosen banner and whichever holder contains it. The static helpers match
 * local banner kinds against external ones and shuffle chosen list positions among themselves.
 */
using DG.Tweening;
using DrariFen.Audio;
using DrariFen.SSS3.UI.Screens.Components.Ads;
using DrariFen.UI;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.SSS3.UI.Screens
{
    public class SSS3UIScreen_Ads : SSS3UIScreen
    {
        // the ads..
        public List<BannerAdBase> ads;
        // the time spans for the ads to show..
        public float[] adsTimeSpan;






        /// <summary>
        /// Fixed id used instead of the class name.
        /// </summary>
        public override string GetScreenID() { return "Ads"; }


        /// <summary>
        /// Reports the first active banner: its id if one is set, otherwise its GameObject name.
        /// Returns an empty string when no banner is active.
        /// </summary>
        public override string GetSubScreenID()
        {
            foreach ( BannerAdBase ad in ads )
            {
                if ( ad.gameObject.activeSelf == true )
                {
                    return !string.IsNullOrEmpty( ad.id ) ? ad.id : ad.gameObject.name;
                }
            }
            return string.Empty;
        }






        public override void Init( SSS3UIControl _ui )
        {
            base.Init( _ui );

            foreach ( UIButton buttonClose in buttonsClose )
            {
                buttonClose.onClick += ActionClose;
            }

            // Walks backwards so RemoveAt never shifts an entry that has not yet been visited. For
            // example, with three ads and index 1 invalid, it visits 2, then removes 1, then
            // visits 0.
            for ( int adKey = ( ads.Count - 1 ); adKey >= 0; adKey-- )
            {
                if ( ads[adKey].IsBannerValid() )
                {
                    ads[adKey].Init( _ui );
                }
                else
                {
                    ads.RemoveAt( adKey );
                }
            }
        }


        // visual ads..
        public GameObject solarUnlockAdsHolder;
        public GameObject customBannerAdsHolder;
        public UIButton[] buttonsClose;
        public UIButton buttonUpgrade;
        public UIButton buttonHideAds;
        public TextMeshProUGUI fieldPrice;









        public bool showImmediate = false;

        public BannerAdExternal bannerExternalPrefab;
        public RectTransform bannersExternalHolder;

        public bool ValidateShow()
        {
            return false;
        }

        /// <summary>
        /// IndexOf returns -1 for a banner not in the list, such as one removed in Init, and the
        /// index overload then ignores the call.
        /// </summary>
        public void ShowAd( BannerAdBase ad, bool enableHideAdsButton )
        {
            ShowAd( ads.IndexOf( ad ), enableHideAdsButton );
        }

        /// <summary>
        /// An out-of-range key is ignored. Each holder is active only if the chosen banner sits
        /// beneath it in the hierarchy, so at most the holder containing that banner stays on.
        /// </summary>
        public void ShowAd( int adKey, bool enableHideAdsButton )
        {
            if ( adKey < 0 || adKey >= ads.Count ) { return; }

            for ( int iAd = 0; iAd < ads.Count; iAd++ )
            {
                ads[iAd].gameObject.SetActive( iAd == adKey );
            }

            solarUnlockAdsHolder.SetActive( ads[adKey].transform.IsChildOf( solarUnlockAdsHolder.transform ) );
            customBannerAdsHolder.SetActive( ads[adKey].transform.IsChildOf( customBannerAdsHolder.transform ) );


            enableHideAdsButton = false;

            buttonHideAds.gameObject.SetActive( enableHideAdsButton );
        }








        protected override void LateUpdate()
        {
            base.LateUpdate();

            if ( !this.gameObject.activeSelf ) { return; }
        }


        private void OnDisable()
        {
        }










        /// <summary>
        /// Returns true only when both values name the same one of the five listed kinds. Every
        /// other pair returns false.
        /// </summary>
        public static bool CompareLocalAndExternal( BannerAdBase.Type localType, SSS3ExternalBanners.Banner.Type externalType )
        {
            if ( localType == BannerAdBase.Type.SSS3Ad1 && externalType == SSS3ExternalBanners.Banner.Type.SSS3Ad1 ) { return true; }
            if ( localType == BannerAdBase.Type.SSS3Ad2 && externalType == SSS3ExternalBanners.Banner.Type.SSS3Ad2 ) { return true; }
            if ( localType == BannerAdBase.Type.SSS3Ad3 && externalType == SSS3ExternalBanners.Banner.Type.SSS3Ad3 ) { return true; }
            if ( localType == BannerAdBase.Type.SSS3Merch && externalType == SSS3ExternalBanners.Banner.Type.SSS3Merch ) { return true; }
            if ( localType == BannerAdBase.Type.SolarVR && externalType == SSS3ExternalBanners.Banner.Type.SolarVR ) { return true; }
            return false;
        }





        /// <summary>
        /// Returns a new list in which the elements at the positions in randomizeKeys are shuffled
        /// among those positions, while all other positions keep their element. For example, list
        /// [A,B,C,D] with keys [0,2,3] and shuffled keys [3,0,2] gives [D,B,A,C]. The input list is
        /// not modified, and every key must be a valid index into it.
        /// </summary>
        public static List<T> RandomizeList<T>( List<T> list, List<int> randomizeKeys )
        {
            List<int> resultList = new List<int>();
            for ( int key = 0; key < randomizeKeys.Count; key++ )
            {
                resultList.Add( randomizeKeys[key] );
            }

            List<T> workingList = new List<T>();
            for ( int i = 0; i < list.Count; i++ )
            {
                workingList.Add( list[i] );
            }

            for ( int key = 0; key < randomizeKeys.Count; key++ )
            {
                int destKey1 = key;
                // The integer Random.Range excludes its maximum, so the swap partner is drawn from
                // key to Count-1 inclusive. This is a Fisher–Yates shuffle, so every ordering is
                // equally likely.
                int destKey2 = UnityEngine.Random.Range( key, randomizeKeys.Count );

                int valueKey1 = resultList[destKey1];
                int valueKey2 = resultList[destKey2];

                resultList[destKey1] = valueKey2;
                resultList[destKey2] = valueKey1;
            }

            for ( int key = 0; key < randomizeKeys.Count; key++ )
            {
                workingList[randomizeKeys[key]] = list[resultList[key]];
            }

            return workingList;
        }


    }
}
