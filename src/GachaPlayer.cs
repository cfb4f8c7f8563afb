/*
 * Plays the gacha reveal sequence. Play fills the cards, picks the medal animation from the
 * highest rarity and starts CheckMainAnimEnd. When the main animator reaches its Out state, or
 * when Skip is called first, ShowCard starts a coroutine. That coroutine reveals the cards, runs
 * each card's replacement and finally reports back through GachaUIHandler.GachaPlayEnd. _skipFlag
 * and _showCardFlag are shared by these paths, so skipping shortens the waits and the cards are
 * shown once.
 */
using VeldaNo;
using System.Collections;
using UnityEngine;

public class GachaPlayer : MonoBehaviour
{
    [SerializeField] GachaUIHandler _gachaUIHandler;

    [SerializeField] Animator _animator_Main;
    [SerializeField] VariableImage[] _imageForMedal;
    [SerializeField] AnimEvent_ParticleCtrl _particleCtrl;

    [SerializeField] GachaCardObj _gachaCardObj_1;
    [SerializeField] GachaCardObj[] _gachaCardObj_10;

    // 共用功能
    VeldaNo.GachaNum _currentGachaNum;
    VeldaNo.GachaRare _topRare;

    // 控制跳過用
    bool _skipFlag;
    bool _showCardFlag;
    [SerializeField] float _showCardGapTime = 0.1f;
    [SerializeField] float _stepWaitTime = 1.0f;

    void OnDestroy()
    {
        _gachaUIHandler = null;

        StopAllCoroutines();
    }

    #region Main Func

    public void Play(GachaResult[] gachaResults)
    {
        _skipFlag = false;
        _showCardFlag = false;
        // The result count is cast straight to GachaNum, so only a count equal to GachaNum.One
        // takes the single card path. Any other count fills _gachaCardObj_10 by index and needs
        // that many card objects.
        _currentGachaNum = (VeldaNo.GachaNum)(byte)gachaResults.Length;
        _topRare = VeldaNo.GachaRare.Min;

        // Set
        if (_currentGachaNum == VeldaNo.GachaNum.One)
        {
            _topRare = gachaResults[0].Rare;
            _gachaCardObj_1.Set(gachaResults[0]);
        }
        else
        {
            for (int i = 0; i < gachaResults.Length; i++)
            {
                if (gachaResults[i].Rare > _topRare)
                    _topRare = gachaResults[i].Rare;

                _gachaCardObj_10[i].Set(gachaResults[i]);
            }
        }

        // Play
        if (_topRare == VeldaNo.GachaRare.Rainbow)
        {
            // When there is more than one result and the top rarity is rainbow, Random.Range(0,
            // 100) yields 0 to 99. Values below 20, a 20 percent chance, show a gold medal one
            // rarity below rainbow first and then turn it rainbow.
            if (gachaResults.Length > (byte)VeldaNo.GachaNum.One && UnityEngine.Random.Range(0, 100) < 20)
            {
                // 演飛過去的金色，再出彩蛋
                SetMedal((VeldaNo.GachaRare)(byte)((byte)_topRare - 1));
                _animator_Main.SetTrigger("Gold_Turn_Rainbow");
            }
            else
            {
                SetMedal(_topRare);
                _animator_Main.SetTrigger("Rainbow");
            }
        }
        else
        {
            // 一般卡以及只有金雞時
            SetMedal(_topRare);
            _animator_Main.SetTrigger("Normal");
        }

        // The cards stay hidden until ShowCard reveals them.
        Hide();
        StartCoroutine(CheckMainAnimEnd());
    }
    #endregion
    /// <summary>
    /// The first call sets _skipFlag so that running waits end early. If the cards are not showing
    /// yet, it reveals them now and stops the main animation. Later calls do nothing.
    /// </summary>
    public void Skip()
    {
        if (_skipFlag)
            return;

        _skipFlag = true;

        if (_showCardFlag)
            return;

        ShowCard();
        _animator_Main.SetTrigger("All_Stop");
    }

    #region Anim Func

    public void PlayGachaEnd()
    {
        _gachaUIHandler.GachaPlayEnd();
    }

    public void Hide()
    {
        _gachaCardObj_1.Hide();

        for (int i = 0; i < _gachaCardObj_10.Length; i++)
        {
            _gachaCardObj_10[i].Hide();
        }
    }

    public void AnimEvent_PlayEffect()
    {
        _particleCtrl.Anim_PlayParticle((byte)_topRare);
    }
    #endregion

    IEnumerator CheckMainAnimEnd()
    {
        // Polls every frame until layer 0 enters the state named Out.
        while (!_animator_Main.GetCurrentAnimatorStateInfo(0).IsName("Out"))
        {
            yield return null;
        }
        ShowCard();
    }

    void SetMedal(VeldaNo.GachaRare rare)
    {
        var idx = (byte)rare;

        for (int i = 0; i < _imageForMedal.Length; i++)
        {
            _imageForMedal[i].ChangeSprite(idx);
        }
    }

    void ShowCard()
    {
        // This guard stops a second reveal when Skip and CheckMainAnimEnd both reach this point.
        if (_showCardFlag)
            return;

        _animator_Main.SetTrigger("Out_To_Off");
        _showCardFlag = true;

        if (_currentGachaNum == VeldaNo.GachaNum.One)
        {
            StartCoroutine(StartShwoCard1());
        }
        else
        {
            StartCoroutine(StartShwoCard10());
        }
    }

    IEnumerator StartShwoCard1()
    {
        _gachaCardObj_1.StartShowCard();

        if (!_skipFlag)
            yield return StartCoroutine(WaitTimeBySkip(_stepWaitTime));

        bool replaceFlag = _gachaCardObj_1.StartReplace();
        if (replaceFlag)
            yield return new WaitForSeconds(_stepWaitTime);

        PlayGachaEnd();
    }

    IEnumerator StartShwoCard10()
    {
        for (int i = 0; i < _gachaCardObj_10.Length; i++)
        {
            _gachaCardObj_10[i].StartShowCard();

            // There is no gap after the last card; the step wait below follows instead.
            if (!_skipFlag && i < _gachaCardObj_10.Length - 1)
                yield return StartCoroutine(WaitTimeBySkip(_showCardGapTime));
        }

        if (!_skipFlag)
            yield return StartCoroutine(WaitTimeBySkip(_stepWaitTime));

        bool replaceFlag = false;
        for (int i = 0; i < _gachaCardObj_10.Length; i++)
        {
            bool isReplace = _gachaCardObj_10[i].StartReplace();
            if (isReplace)
            {
                replaceFlag = true;
                if (!_skipFlag)
                    yield return StartCoroutine(WaitTimeBySkip(_showCardGapTime));
            }
        }

        if (replaceFlag)
            yield return new WaitForSeconds(_stepWaitTime);

        //以上動畫全部completed結束
        PlayGachaEnd();
    }

    IEnumerator WaitTimeBySkip(float time)
    {
        // The wait uses real time, so it ignores the time scale, and it exits once _skipFlag is
        // set. A 1 second wait skipped after 0.3 seconds ends on the next frame.
        float goalTime = Time.realtimeSinceStartup + time;

        while (!_skipFlag && Time.realtimeSinceStartup < goalTime)
        {
            yield return null;
        }
    }
}
