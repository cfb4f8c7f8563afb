using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles.Manager
{
    /// <summary>
    /// A load that a coroutine can wait on: it yields until IsDone.
    /// </summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        public abstract bool IsDone();

        public virtual bool IsError()
        {
            return false;
        }
    }

    /// <summary>
    /// Loads a scene once its bundle is loaded. An error given at creation makes it done and failed at once.
    /// </summary>
    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        protected string m_DownloadingError;
        protected AsyncOperation m_Request;

        public AssetBundleLoadLevelOperation(string levelName, bool isAdditive, string error)
        {
            m_DownloadingError = error;
            if (string.IsNullOrEmpty(error))
            {
                m_Request = SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
                if (m_Request == null)
                {
                    m_DownloadingError = "Scene " + levelName + " can not be loaded";
                }
            }
        }

        public override bool IsDone()
        {
            return m_Request == null || m_Request.isDone;
        }

        public override bool IsError()
        {
            return !string.IsNullOrEmpty(m_DownloadingError);
        }
    }
}
