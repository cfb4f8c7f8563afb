/*
 * Holds one paint swatch: RefreshUI records the paint id and looks up its icon sprite in the car
 * paint config, and the exposed Button lets the list attach click handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using ValriZo;

namespace VeldaNo
{
    public class CarStorePaintUI : MonoBehaviour
    {
        #region field
        [SerializeField]
        Image paintImg;

        [SerializeField]
        Button button;
        #endregion
        #region publicFun
        public string PaintID { get; private set; }
        public Button Button { get { return button; } }
        public void RefreshUI(string paintID)
        {
            PaintID = paintID;
            BaseUIConfigHandler carPaintData = ISingleton<UIConfigMgr>.Inst.CarPaintConfig;
            paintImg.sprite = carPaintData.GetIcon<Sprite>(paintID);
        }
        #endregion
    }
}
