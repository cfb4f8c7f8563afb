using UnityEngine;
using System.Collections.Generic;
using ValriZo;

namespace VeldaNo
{
    /// <summary>
    /// Base for every request system. It owns the per-command error handlers and the fallback
    /// prompt that restarts the game.
    /// </summary>
    public abstract class BaseHttpSystem : IBaseHttpSystem
    {
        /// <summary>
        /// 是否使用預設的 OnError事件.
        /// </summary>
        private bool _useDefaultOnErrorCallback = true;

        /// <summary>
        /// OnError時會呼叫的函數. 
        /// Key: CmdName, Value: fn(ResultStatus). return true: Do not call the default onError callback function.
        /// </summary>
        private Dictionary<string, System.Func<Ark.LandeTo.ResultStatus, bool>> _onErrorCallbackByCmdName = new Dictionary<string, System.Func<Ark.LandeTo.ResultStatus, bool>>();

        /// <summary>
        /// The retry count and the timeout both come from the local config. The timeout is looked
        /// up by this system's cid.
        /// </summary>
        public BaseHttpSystem(string cmdId, bool useDefaultOnErrorCallback = true) :
            base(ValriZo.ISingleton<LobbyClient>.Inst.LandeTo,
                 cmdId,
                 ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdRestryTimes,
                 ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.GetSendCmdTimeout(cmdId))
        {
            _useDefaultOnErrorCallback = useDefaultOnErrorCallback;
            // One error hook per instance. Per-command handlers are looked up by cmdName when an
            // error fires.
            this.OnError += OnErrorAction;
        }

        ~BaseHttpSystem()
        {
            this.OnError -= OnErrorAction;

            // 清空 callback 的函式呼叫.
            ClearAllCallback();

            this._onErrorCallbackByCmdName = null;
        }

        public void ClearAllCallback()
        {
            // 清空 方法回呼 資料.
            ClearMyCallback();

            // 清空 OnError 回呼 資料.
            // The table is gone once this system's finalizer has run, which may come before that
            // of an owner calling here from its own finalizer (BindWechatChecker).
            _onErrorCallbackByCmdName?.Clear();
        }

        protected abstract void ClearMyCallback();

        /// <summary>
        /// A second registration for the same cmdName replaces the earlier one.
        /// </summary>
        protected void RegisterOnErrorByCmdName(string cmdName, System.Func<Ark.LandeTo.ResultStatus, bool> callback)
        {
            _onErrorCallbackByCmdName[cmdName] = callback;
        }

        /// <summary>
        /// Order of handling: the command's own handler runs first. If it returns true, nothing
        /// else runs. Otherwise the default prompt shows, unless this system turned it off.
        /// </summary>
        private void OnErrorAction(Ark.LandeTo.ResultStatus status, string cmdID, string cmdName)
        {
            System.Func<Ark.LandeTo.ResultStatus, bool> onError = null;

            if (_onErrorCallbackByCmdName.TryGetValue(cmdName, out onError))
            {
                // return true: Do not call the default onError callback function.
                if (onError(status))
                {
                    return;
                }
            }

            if (!_useDefaultOnErrorCallback)
            {
                return;
            }

            // Every waiting indicator is hidden first, so the prompt is not covered by a spinner.
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.HideAll();

            ISingletonMono<PopMsgUIHandler>.Inst.Show(
                PopMsgUIHandler.PopType.ConfirmMsg,
                ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)(SD5.LocalMsg.unexpect_error)).ToString()) + "\n[" + status.ToString() + "]",
                () =>
                {
                    // Confirming the prompt always restarts the game. There is no retry path.
                    ISingletonMonoDynamic<GameManager>.Inst.ReStart();
                });
        }
    }
}
