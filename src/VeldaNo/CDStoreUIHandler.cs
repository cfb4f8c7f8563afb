/*
 * Drives a store window for CD albums, using the CD config for the selected item's preview sprite
 * and name and playing a preview BGM track whose name is built from the id. Showing the window
 * starts a deferred audio asset load, and hiding it stops the music and clears the preview. The
 * overrides supply the config and the hooks that the base store handler calls.
 */
using ValriZo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace VeldaNo
{
    public class CDStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField]
        LayoutElement MiddleArea;

        [SerializeField]
        LayoutElement DownArea;

        [SerializeField]
        Image ViewImg;

        [SerializeField]
        Text ViewName;

        [SerializeField]
        AudioSource Audiosource;

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton< UIConfigMgr >.Inst.CDConfig;
        }

        protected override void changePreviewItem(string id)
        {
            var spr = ISingleton<UIConfigMgr>.Inst.CDConfig.GetResource<UnityEngine.Sprite>(id, string.Empty);

            if (spr != null)
            {
                ViewImg.sprite = spr;
                ViewImg.enabled = true;
                ViewImg.SetNativeSize();
                // The sprite's native size is scaled by 1.5 on both axes, so a 200x100 sprite ends
                // up 300x150.
                ViewImg.rectTransform.sizeDelta = new UnityEngine.Vector2(ViewImg.rectTransform.sizeDelta.x * 1.5f, ViewImg.rectTransform.sizeDelta.y * 1.5f);
            }
            else
            {
                ViewImg.enabled = false;
            }
            
            ViewName.text = ISingleton<UIConfigMgr>.Inst.CDConfig.GetName(id);
            // Strips the "CDAlbum_bgm" prefix to get the track key, so the id "CDAlbum_bgm3" plays
            // "bgm3_audition".
            var bgmName = string.Format("bgm{0}_audition", id.Replace("CDAlbum_bgm", String.Empty));
            ISingletonMono<AudioManager>.Inst.PlayBGM(bgmName, false, false);
        }

        protected override void onshowWindow()
        {
           
            StartCoroutine(CRLoadAssetInit());
            MiddleArea.enabled = true;
            DownArea.enabled = false;
        }

        IEnumerator CRLoadAssetInit()
        {
            // Waits a frame, then polls every frame until the waiting UI reports that it is
            // showing. It gives up after about one second of real time so the load is never
            // blocked, then waits a further 0.2 s before starting the audio load.
            yield return new UnityEngine.WaitForEndOfFrame();

            var preTimne = UnityEngine.Time.realtimeSinceStartup;
            while (!ISingletonMonoDynamic<WaitingUIHandler>.Inst.IsShowing())
            {
                yield return null;
                if (UnityEngine.Time.realtimeSinceStartup - preTimne > 1.0f)
                {
                    break;
                }
            }
            yield return new UnityEngine.WaitForSeconds(0.2f);
            ISingletonMono<AudioDataBase>.Inst.LoadAssetInit();
        }

        protected override void onHideWindow()
        {
            ISingletonMono<AudioManager>.Inst.StopBGM(false);
            ViewImg.enabled = false;
            ViewName.text = string.Empty;

        }
    }
}
