/*
 * Shows its GameObject only if the team config grants Authority to Pos, checked once in Start.
 */
using ValriZo;
using VeldaNo;
using UnityEngine;

[DisallowMultipleComponent]
public class TeamMemberPosAuthorityUI : MonoBehaviour {

    public TeamMemberPos Pos;
    public TeamMemberPosAuthority Authority;
    
    void Start () {
        gameObject.SetActive(ISingleton<DataMgr>.Inst.TeamConfig.CheckPosAuthority(Pos, Authority));
    }

}
