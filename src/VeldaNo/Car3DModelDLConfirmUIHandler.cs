/*
 * Shows a confirmation window with close, no and change buttons. The button listeners are attached
 * only after the window finishes showing and are removed before it hides, so clicks do nothing
 * outside that span. Close and no both hide the window, while change sets the store bundle key and
 * then restarts the game manager.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VeldaNo
{
    public class Car3DModelDLConfirmUIHandler : MonoBehaviour
    {
        [SerializeField] private WindowHandler window;
        [SerializeField] private Button closeBtn;
        [SerializeField] private Button noBtn;
        [SerializeField] private Button changeBtn;
        [SerializeField] private GameObject unOwnBtn;

        private UnityAction onCloseAction;
        private UnityAction onChangeAction;

        private PlayerSystem playerSystem;


        private void Start()
        {
            init();
            window.OnAfterShow += onAfterShow;
            window.OnHideBefore += onHideBefore;
        }

        private void OnDestroy()
        {
            window.OnAfterShow -= onAfterShow;
            window.OnHideBefore -= onHideBefore;
        }

        /// <summary>
        /// Both delegates are built once and kept in fields, because RemoveListener in onHideBefore
        /// only detaches the same instances that onAfterShow added.
        /// </summary>
        private void init()
        {
            onCloseAction = () =>
            {
                this.Close();
            };

            onChangeAction = () =>
            {
                ValriZoFlow.Inst.SetStoreBundleKey();
                ISingletonMonoDynamic<GameManager>.Inst.ReStart();
            };
        }

        private void onAfterShow()
        {
            closeBtn.onClick.AddListener(onCloseAction);
            noBtn.onClick.AddListener(onCloseAction);
            changeBtn.onClick.AddListener(onChangeAction);
        }

        private void onHideBefore()
        {
            closeBtn.onClick.RemoveListener(onCloseAction);
            noBtn.onClick.RemoveListener(onCloseAction);
            changeBtn.onClick.RemoveListener(onChangeAction);
        }

        public void Open()
        {
            window.Show();
        }

        public void Close()
        {
            // Passes true to the window's Hide, where MsgPopUIHandler.Hide passes false.
            window.Hide(true);
        }
    }
}
