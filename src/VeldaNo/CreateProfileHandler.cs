/*
 * Creates a profile through two chained debug requests on PlayerSystem. It first fetches profile
 * data for the given car id and then sets it, reporting the outcome once through onFinished. A
 * failed fetch skips the set step.
 */
using UnityEngine;
using ValriZo;
using VeldaNo;

namespace VeldaNo
{
    public class CreateProfileHandler
    {
        private PlayerSystem playerSystem;
        private System.Action<bool> onFinished;

        public CreateProfileHandler(PlayerSystem playerSystem)
        {
            this.playerSystem = playerSystem;
        }

        public void CreateProfile(string defaultCarId, System.Action<bool> onFinished)
        {
            // Overwritten on each call, so overlapping calls report to the latest callback.
            this.onFinished = onFinished;
            playerSystem.DebugOnGetProfileRes += oDebugOnCreateProfileRes;
            playerSystem.SendDebugGetProfile(defaultCarId);
        }

        private void oDebugOnCreateProfileRes(bool success, JSON data)
        {
            // Each handler unsubscribes itself first, so it runs for one reply only.
            playerSystem.DebugOnGetProfileRes -= oDebugOnCreateProfileRes;
            if (success)
            {
                playerSystem.DebugOnSetProfileRes += onDebugOnSetProfileRes;
                playerSystem.SendDebugSetProfile(data);
            }
            else
            {
                onFinished(false);
            }
        }

        private void onDebugOnSetProfileRes(bool success)
        {
            playerSystem.DebugOnSetProfileRes -= onDebugOnSetProfileRes;
            if (success)
            {
                Debug.Log("建立車手帳號成功");  
            }
            onFinished(success); 
        }
    }
}
