using UnityEngine;
using System.Collections.Generic;

namespace ValriZo
{
    /// <summary>
    /// CmdHandler controller
    /// </summary>
    public class CmdHandler : ISingleton<CmdHandler>
    {
        /// <summary>
        /// The number of batched commands still waiting for a reply.
        /// </summary>
        public int MultiCmdCount { get { return _multiCmdCount; } }

        /// <summary> 多重命令 開始傳送標記 </summary>
        private bool _isMultiCmdAddStart = false;

        /// <summary> 多重命令 完成所有命令並接受回應 </summary>
        public event System.Action<bool> onMultiCmdEnd;

        /// <summary> 多重命令 開始傳送標記 </summary>
        private bool _isMultiCmdSendStart = false;

        /// <summary> 紀錄多重命令數量 </summary>
        private int _multiCmdCount = 0;

        /// <summary> 多重命令 所有回應皆成功 </summary>
        private bool _isMultiCmdSuccess = true;

        /// <summary> Waiting ui id </summary>
        private int _waitingUIId = 0;

        /// <summary> Loading ui </summary>
        private LoadingUI _loadingUI = null;
        private List<string> _multiCmdSnList = new List<string>();
        private bool _showLoadingUI = true;

        /// <summary>
        /// 可以設定執行下面命令
        /// SendCmd(sn1);
        /// SendCmd(sn2);
        /// SendCmd(sn3);
        /// if (完成命令並接受回應){ endAction(isSuccess); }
        /// </summary>
        public void MultiCmdAddStart()
        {
            // Opens a batch. It resets the count, the result, the sn list and the end callback, so
            // any batch still running is dropped.
            Debug.Log("MultiCmdAddStart");

            _isMultiCmdAddStart = true;
            _isMultiCmdSendStart = true;
            _multiCmdCount = 0;
            _isMultiCmdSuccess = true;
            _multiCmdSnList.Clear();
            onMultiCmdEnd = null;
        }

        /// <summary>
        /// 結束
        /// </summary>
        /// <param name="endAction"> 完成所有命令並接受回應 return is isCmdSuccess </param>
        public void MultiCmdAddEnd(System.Action<bool> endAction = null, LoadingUI loadingUI = null, bool showLoadingUI = true)
        {
            // Closes the batch. From this point SendCmd stops counting, but replies to the counted
            // commands are still tracked.
            Debug.Log("MultiCmdAddEnd");

            _isMultiCmdAddStart = false;

            _showLoadingUI = showLoadingUI;

            // 沒有傳送過任何命令
            if (_multiCmdCount == 0)
            {
                _isMultiCmdSendStart = false;

                if (endAction != null)
                {
                    // Complete.
                    endAction(true);
                }
                return;
            }

            // 顯示WaitingUI，依據傳入的 _loadingUI 決定.
            if(_showLoadingUI)
            {
                _loadingUI = loadingUI;
                if (_loadingUI)
                {
                    _loadingUI.Show();
                }
                else
                {
                    // With no LoadingUI given, the shared waiting UI is used. Its id is kept so
                    // the matching Hide call can find it.
                    _waitingUIId = ISingletonMonoDynamic<VeldaNo.WaitingUIHandler>.Inst.Show("請求資料", ISingletonMonoDynamic<VeldaNo.GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
                }
            }
            // The callback is set after the UI is shown. Replies that finished the batch before
            // this line would find no callback.
            onMultiCmdEnd = endAction;
        }

        /// <summary>
        /// 傳送命令並且記錄 
        /// </summary>
        /// <param name="sn"> LandeTo.Send 回傳的字串 sn </param>
        public void SendCmd(string sn)
        {
            // Only commands sent between MultiCmdAddStart and MultiCmdAddEnd count toward the
            // batch.
            if (_isMultiCmdAddStart)
            {
                _multiCmdCount++;
                _multiCmdSnList.Add(sn);
                Debug.Log("MultiCmdCount++ = " + _multiCmdCount);
            }
        }

        /// <summary>
        /// 當傳送的命令回應時(SendCmd) 會呼叫此事件
        /// </summary>
        /// <param name="isSuccess"> 成功與否 </param>
        /// <param name="sn"> LandeTo.署名 傳送與收到此id一致 </param>
        public void OnCmdCallback(bool isSuccess, string sn)
        {
            if (_isMultiCmdSendStart)
            {
                // Replies not in the batch are ignored, and so are repeated replies for the same
                // sn.
                if (!_multiCmdSnList.Contains(sn))
                {
                    return;
                }
                _multiCmdSnList.Remove(sn);

                _multiCmdCount--;
                _isMultiCmdSuccess &= isSuccess;
                Debug.Log("MultiCmdCount-- = " + _multiCmdCount);
                // The batch ends on the last reply and succeeds only if every reply did. For
                // example, replies fail, ok, ok end with false.
                if (_multiCmdCount <= 0)
                {
                    // Cleared first, so a reply arriving afterwards does nothing until a new batch
                    // starts, and a batch that the end callback starts is tracked.
                    _isMultiCmdSendStart = false;

                    if(_showLoadingUI)
                    {
                        // 隱藏WaitingUI.
                        if (_loadingUI)
                        {
                            _loadingUI.Hide();
                        }
                        else
                        {
                            ISingletonMonoDynamic<VeldaNo.WaitingUIHandler>.Inst.Hide(_waitingUIId);
                        }
                    }

                    if (onMultiCmdEnd != null)
                    {
                        Debug.Log("onMultiCmdEnd");
                        // 回應已完成
                        onMultiCmdEnd(_isMultiCmdSuccess);
                    }
                }
            }
        }
    }
}
