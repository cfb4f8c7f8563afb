/*
 * Fills one row of a team challenge ranking list, either as a player entry or as a separator row.
 * Both paths set the background sprite and then resize the row to that sprite's height, so rows
 * with different backgrounds get different heights.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

public class TeamChallengeRankUIObj : MonoBehaviour
{
    [SerializeField] private VariableImage _bg = null;
    [SerializeField] private GameObject _contentRoot = null;
    [SerializeField] private GameObject _bgForSelf = null;
    [SerializeField] private VariableImage _rankBG = null;
    [SerializeField] private Text _rank = null;
    [SerializeField] private Text _playerName = null;
    [SerializeField] private Text _time = null;
    [SerializeField] private Text _reward = null;
    
    [SerializeField] private GameObject _separatorText = null;

    #region public functions

    public void Setup( int rank, 
        VeldaNo.TeamChallengeRank.RankObjData targetData)
    {
        _contentRoot.SetActive(true);
        _separatorText.SetActive(false);
        
        _rank.text = rank.ToString();
        // Only the top three get a rank badge: rank 1 uses sprite 0 and rank 3 uses sprite 2.
        // Lower ranks hide the badge image.
        if (rank <= 3)
        {
            _rankBG.Target.enabled = true;
            _rankBG.ChangeSprite(rank - 1);
        }
        else
        {
            _rankBG.Target.enabled = false;
        }
        _playerName.text = targetData.PlayerName;
        _time.text = TimeConverter.SecondConvert(targetData.Time);
        _bgForSelf.SetActive(targetData.IsMe);
        if (targetData.Reward.HasValue)
        {
            _reward.text = targetData.Reward.Value.ToString();
        }
        else
        {
            _reward.text = VeldaNo.ProfileUIHandler.NoneString;
        }
        
        // Background sprite 0 marks a passed entry and sprite 1 any other, while the separator
        // uses sprite 2.
        _bg.ChangeSprite(targetData.isPass == true ? 0 : 1);
        
        ResetMyHeight();
    }

    public void SetupSeparator()
    {
        _contentRoot.SetActive(false);
        _separatorText.SetActive(true);
        _bg.ChangeSprite(2);
        ResetMyHeight();
    }

    #endregion
    
    #region private functions

    /// <summary>
    /// Copies the current background sprite's pixel height into the row's sizeDelta and keeps the
    /// width, so it must run after _bg.ChangeSprite.
    /// </summary>
    private void ResetMyHeight()
    {
        var myTransform = transform as RectTransform;
        var size = myTransform.sizeDelta;
        size.y = _bg.Target.sprite.rect.height;
        myTransform.sizeDelta = size;
    }

    #endregion
}
