using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// One pooled banner of a carousel (login notices, news, store entry): shows the image at a
    /// URL. The owning handler runs the download, since it stays active while the banner is
    /// pooled.
    /// </summary>
    public class ActivityUI : MonoBehaviour
    {
        [SerializeField]
        private Button linkBtn;
        public Button LinkBtn { get { return linkBtn; } }
        [SerializeField]
        private RawImage image;
        public string ID;

        private string curUrl;

        public void RefreshUI(string url, LoginUIHandler handler)
        {
            loadImage(url, handler);
        }

        public void RefreshUI(BannerInfo info, NewsUIHandler handler)
        {
            loadImage(info.ImgURL, handler);
        }

        public void RefreshUI(BannerInfo info, StoreEntryUIHandler handler)
        {
            loadImage(info.ImgURL, handler);
        }

        private void loadImage(string url, MonoBehaviour runner)
        {
            curUrl = url;
            image.texture = null;
            if (!string.IsNullOrEmpty(url))
            {
                runner.StartCoroutine(downloadImage(url));
            }
        }

        private IEnumerator downloadImage(string url)
        {
            WWW www = new WWW(url);
            yield return www;
            // A pooled banner may have been refilled with another URL meanwhile.
            if (this != null && url == curUrl && string.IsNullOrEmpty(www.error))
            {
                image.texture = www.texture;
            }
        }
    }
}
