/*
 * Shows a player's portrait and rank, or one of two blank states. SetNoData shows only the no-info
 * object, and SetEmpty hides everything. Set moves the portrait image to a height chosen by avatar
 * type, loads its sprite by the avatar's icon name and passes the rank on to PlayerRankUI.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class PlayerAvatarUI : MonoBehaviour
    {
        [SerializeField] private GameObject _characterPicRoot = null;
        [SerializeField] private Image _characterPic = null;
        [SerializeField] private PlayerRankUI _rank = null;
        [SerializeField] private GameObject _noneInfo = null;
        private const float _characterPicPosY_Boy = -120;
        private const float _characterPicPosY_Girl = -100;

        public void Set(Avatar avatar, PlayerRank rank)
        {
            _characterPicRoot.SetActive(true);
            _rank.gameObject.SetActive(true);
            _noneInfo.SetActive(false);

            Vector3 vector = Vector3.zero;
            // An ID starting with "boy" puts the image at y = -120, and any other ID puts it at y
            // = -100.
            if (avatar.ID.StartsWith("boy"))
            {
                vector.y = _characterPicPosY_Boy;
            }
            else
            {
                vector.y = _characterPicPosY_Girl;
            }
            // Both x and z come from Vector3.zero, so the image sits horizontally centred in its
            // parent.
            _characterPic.transform.localPosition = vector;
            _characterPic.sprite = UIConfigMgr.Inst.PcConfig.GetResource<Sprite>(avatar.GetIconName(), string.Empty);
            _rank.Set(rank);
        }

        public void SetNoData()
        {
            _characterPicRoot.SetActive(false);
            _rank.gameObject.SetActive(false);
            _noneInfo.SetActive(true);
        }

        public void SetEmpty()
        {
            _characterPicRoot.SetActive(false);
            _rank.gameObject.SetActive(false);
            _noneInfo.SetActive(false);
        }
    }
}
