/*
 * Yes/no message pop-up that remembers the listeners it puts on its two buttons. Init and every
 * Show remove the previous pair before new ones go on, so each button carries one caller action at
 * a time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class MsgWithAcitionPopUIHandler : BasePopMsgUIHandler
    {
        [SerializeField]
        private Button yesBtn;
        [SerializeField]
        private Button noBtn;

        private UnityEngine.Events.UnityAction curYesAction;
        private UnityEngine.Events.UnityAction curNoAction;
        public override void Init()
        {
            if(curYesAction != null)
            {
                    yesBtn.onClick.RemoveListener(curYesAction);
                    curYesAction = null;
            }

            if (curNoAction != null)
            {
                noBtn.onClick.RemoveListener(curNoAction);
                curNoAction = null;
            }

            base.Init(); 
        } 

        public void Show(string content, UnityEngine.Events.UnityAction onYes, UnityEngine.Events.UnityAction onNo)
        {
            // The base message shows first; the button listeners are swapped after it.
            base.Show(content);

            if (curYesAction != null)
            {
                yesBtn.onClick.RemoveListener(curYesAction);
                curYesAction = null;
            }

            if (curNoAction != null)
            {
                noBtn.onClick.RemoveListener(curNoAction);
                curNoAction = null;
            }

            // The actions are stored so the next Show or Init can remove exactly these listeners.
            curYesAction = onYes;
            yesBtn.onClick.AddListener(onYes);
            curNoAction = onNo;
            noBtn.onClick.AddListener(onNo);
        }
         
    }
}
