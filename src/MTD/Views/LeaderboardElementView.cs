/*
 * Fills one leaderboard row from a rank entry and gives the player's own row a different
 * background sprite. It fetches the profile picture over HTTP with five-second connect and overall
 * timeouts. The response callback replaces the row's texture only when the request finished; any
 * other state leaves the previous texture in place. Release clears the texture so that a pooled
 * row does not show an old picture.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;

namespace MTD.Views
{
    public class LeaderboardElementView : BaseElementView
    {
        public Image ImageBg;

        public Text RankText;

        public Text ScoreText;

        public Text NameText;

        public RawImage ProfileImage;

        public void Init(Melsatra.SocialPlatformService.FacebookService.FBRankInfo info, bool isPlayer = false)
        {
            RankText.text = info.Rank.ToString();
            NameText.text = info.Name;
            ScoreText.text = info.Score.ToString();

            if (isPlayer)
            {
                ImageBg.sprite = ViewManager.UIAtlas.GetSprite("button_rank_select");
            }
            else
            {
                ImageBg.sprite = ViewManager.UIAtlas.GetSprite("button_brown");
            }

            HTTPRequest req = new HTTPRequest(new Uri(info.ProfileUrl), LoadImageSuccess);
            req.ConnectTimeout = TimeSpan.FromSeconds(5);
            req.Timeout = TimeSpan.FromSeconds(5);
            req.Send();
        }

        private void LoadImageSuccess(HTTPRequest request, HTTPResponse response)
        {
            switch (request.State)
            {
                case HTTPRequestStates.Finished:
                    {
                        // LoadImage resizes this 0x0 texture to the size of the decoded image.
                        Texture2D tex = new Texture2D(0, 0);
                        tex.LoadImage(response.Data);

                        ProfileImage.texture = tex;
                    }
                    break;
                default:
                    break;
            }
        }

        public void Release()
        {
            ProfileImage.texture = null;
        }
    }
}
