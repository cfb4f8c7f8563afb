/*
 * Copies this object's own active flag onto the separate BG object whenever this component is
 * enabled or disabled.
 */
using UnityEngine;

public class StoreUIBgHandler : MonoBehaviour
{
    [SerializeField]
    private GameObject BG;

    private void OnEnable()
    {
        
        BG.SetActive(this.gameObject.activeSelf);
       
    }

    private void OnDisable()
    {
        
        BG.SetActive(this.gameObject.activeSelf);
        
    }
}
