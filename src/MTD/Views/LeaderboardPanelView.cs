/*
 * Shows a map's leaderboard, fetching rank lists by the map's level: 1 for Normal and 2 for any
 * other level. After that it switches between the stored user list and top list. Row views are
 * pooled. MakeList first moves every current row under the Cache object and into a queue, then
 * takes rows from that queue before instantiating new ones from the prefab. The two tabs share the
 * same rows and differ only in which stored list they render and which disable image is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MTD.Views
{
    public class LeaderboardPanelView : BasePausePanelView
    {
        public GameObject LeaderboardElementViewPerfab;

        public GameObject Cache;

        public Image ImageDisableYourRank;

        public Image ImageDisableTopRank;

        public GameObject Grid;

        public Text TitleText;

        /// <summary>
        /// Rows released by RemoveAllElement and waiting for reuse; the queue is created lazily on
        /// first access.
        /// </summary>
        private Queue<LeaderboardElementView> _cacheElement;
        private Queue<LeaderboardElementView> CacheElement
        {
            get
            {
                if (_cacheElement == null)
                {
                    _cacheElement = new Queue<LeaderboardElementView>();
                }
                return _cacheElement;
            }
        }

        private List<Melsatra.SocialPlatformService.FacebookService.FBRankInfo> _topList;

        private List<Melsatra.SocialPlatformService.FacebookService.FBRankInfo> _userList;

        /// <summary>
        /// The player's rank, compared with each entry's Rank to pick the highlighted row.
        /// </summary>
        private int _currentRank;

        /// <summary>
        /// Rows currently parented under Grid; RemoveAllElement empties this list and moves its
        /// rows into the pool.
        /// </summary>
        private List<LeaderboardElementView> _elementList;
        private List<LeaderboardElementView> ElementList
        {
            get
            {
                if (_elementList == null)
                {
                    _elementList = new List<LeaderboardElementView>();
                }
                return _elementList;
            }
        }

        private LeaderboardElementView GetLeaderboardElementView()
        {
            if (CacheElement.Count > 0)
            {
                return CacheElement.Dequeue();
            }
            else
            {
                GameObject go = Instantiate(LeaderboardElementViewPerfab);
                return go.GetComponent<LeaderboardElementView>();
            }
        }

        private void RemoveAllElement()
        {
            for (int i = 0; i < ElementList.Count; i++)
            {
                ElementList[i].Release();
                ElementList[i].transform.SetParent(Cache.transform, false);
                CacheElement.Enqueue(ElementList[i]);
            }
            // Unloading runs only when at least one row was released, so the profile textures
            // cleared by Release can be freed. An empty list skips the call.
            if (ElementList.Count > 0)
            {
                ElementList.Clear();
                Resources.UnloadUnusedAssets();
            }
        }

        public void Init(Business.Map map)
        {
            ViewManager.ShowLoadingText(true);
            string levelTextKey = (map.MapLevel == "Normal") ? "NormalMapText" : "HardMapText";
            TitleText.text = string.Format("{0} : {1}", UserService.GetEnemyText("Name", map.BossEnemyId), UserService.GetUIText(levelTextKey));
            int rankType = map.MapLevel == "Normal" ? 1 : 2;
            // The callback hides the loading text whether or not the request succeeded. On failure
            // the stored lists keep their previous values and nothing is redrawn.
            FacebookService.GetRank(rankType, delegate (bool success, List<Melsatra.SocialPlatformService.FacebookService.FBRankInfo> topList, List<Melsatra.SocialPlatformService.FacebookService.FBRankInfo> userList, int currentRank)
            {
                ViewManager.ShowLoadingText(false);
                if (success)
                {
                    _topList = topList;
                    _userList = userList;
                    _currentRank = currentRank;
                    // Shows the user list first, which also plays the button sound.
                    OnBtnYourRankClick();
                }
            });

            RefreshLanguage();
        }

        public void OnBtnYourRankClick()
        {
            SoundManager.PlayButtonGeneral();
            MakeList(_userList);
            ImageDisableYourRank.gameObject.SetActive(true);
            ImageDisableTopRank.gameObject.SetActive(false);
        }

        public void OnBtnTopRankClick()
        {
            SoundManager.PlayButtonGeneral();
            MakeList(_topList);
            ImageDisableYourRank.gameObject.SetActive(false);
            ImageDisableTopRank.gameObject.SetActive(true);
        }

        private void MakeList(List<Melsatra.SocialPlatformService.FacebookService.FBRankInfo> list)
        {
            RemoveAllElement();
            // A null list, such as before the rank request has returned, leaves the grid empty.
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    LeaderboardElementView view = GetLeaderboardElementView();
                    view.Init(list[i], (_currentRank == list[i].Rank));
                    view.transform.SetParent(Grid.transform, false);
                    ElementList.Add(view);
                }
            }
        }

        public override void Close()
        {
            base.Close();
            // Returns every row to the pool when the panel closes.
            RemoveAllElement();
        }
    }
}
