/*
 * Drives a loading overlay made of a blocking image and an icon that a color tween fades in and
 * out. Callers show it under integer ids, and the overlay stays up until every id has been hidden,
 * or until the parameterless Hide clears them all. Showing activates the object and plays the
 * tween forward. Hiding plays it in reverse, and OnFinish_Hide deactivates the object when that
 * finishes.
 */
using System.Collections.Generic;
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI : MonoBehaviour
{
    [SerializeField]
    private Image _block = null;
    [SerializeField]
    private Image _loadingIcon = null;
    [SerializeField]
    private ArkColorTween _loadingIconShowTween = null;

    public bool IsBlock = true;

    /// <summary>
    /// Ids of the callers that currently want the overlay; adding a duplicate id has no effect.
    /// </summary>
    private HashSet<int> _showIdxMap = new HashSet<int>();
    private void OnDisable()
    {
        // If the object is disabled during a fade-out, the view is reset to its start and the
        // object is deactivated here instead of waiting for the finish callback.
        if (_loadingIconShowTween != null && _loadingIconShowTween.IsPlaying && _loadingIconShowTween.IsPlayForward == false)
        {
            _loadingIconShowTween.ResetViewToFrom();
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        _block = null;
        _loadingIcon = null;
        _loadingIconShowTween.RemoveOnFinished(OnFinish_Hide);
        _loadingIconShowTween = null;
    }

    public void Show(int idx = 0)
    {
        _showIdxMap.Add(idx);
        // Already visible or fading in, so only the id is recorded.
        if (IsShow())
        {
            return;
        }
        
        _block.raycastTarget = IsBlock;
        gameObject.SetActive(true);
        
        // Drops a pending hide callback, so an interrupted fade-out cannot deactivate the object
        // after this show.
        _loadingIconShowTween.RemoveOnFinished(OnFinish_Hide);
        _loadingIconShowTween.PlayForward(false);
    }

    public void Hide()
    {
        _showIdxMap.Clear();
        if (gameObject.activeSelf == false)
        {
            return;
        }
        
        // A fade-out is already running, so it is not restarted.
        if (_loadingIconShowTween.IsPlaying && _loadingIconShowTween.IsPlayForward == false)
        {
            return;
        }

        _loadingIconShowTween.SetOnFinished(OnFinish_Hide);
        _loadingIconShowTween.PlayReverse(false);
    }

    public void Hide(int idx)
    {
        _showIdxMap.Remove(idx);
        if (_showIdxMap.Count == 0)
        {
            Hide();
        }
    }

    public bool IsShow()
    {
        if (gameObject.activeSelf == false)
        {
            return false;
        }

        // While the tween runs, only a forward play counts as shown, so a fading-out overlay
        // reports false.
        if (_loadingIconShowTween.IsPlaying)
        {
            return _loadingIconShowTween.IsPlayForward;
        }

        return true;
    }

    public bool IsShow(int idx)
    {
        if (IsShow())
        {
            return _showIdxMap.Contains(idx);
        }

        return false;
    }


    private void OnFinish_Hide()
    {
        _loadingIconShowTween.RemoveOnFinished(OnFinish_Hide);
        
        gameObject.SetActive(false);
    }
}
