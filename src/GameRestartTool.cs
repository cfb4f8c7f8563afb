/*
 * Restarts the game through a dedicated scene: GameRestart loads it, and Start there destroys
 * every object except the main camera and this tool, resets pause state and time scale, then loads
 * the main scene.
 */
using UnityEngine;

/// <summary>
/// 游戏重启全局脚本工具
///
/// 使用技巧
/// 可以尝试使用一套逻辑，隔离两个场景：重启场景和正常游戏场景。重启场景的作用是完成重启活动，使之回到初始化状态，所以该场景当且只当重启的时候才跳转过去，在void start()方法中就加载游戏正常场景。（当然也可以使用脚本异步加载）。
///
/// 使用方式
///   GameRestartTool.GameRestart();
///
/// </summary>
public class GameRestartTool : MonoBehaviour
{
	void Start()
	{
		GameObject[] allObjs = FindObjectsOfType<GameObject>();
		foreach (GameObject go in allObjs)
		{
			if (go.name != "Main Camera" && go.name != "GameRestartTool")
			{
				Destroy(go); // 删除游戏中存在的对象，除了主摄像机和重启桥梁对象外，其他对象都重新重建
			}
		}

		this.StopAllCoroutines();   // 停止一切协程

		// Destroy is deferred to the end of the frame, so the timer manager can still be reached
		// here.
		if (MonoSingleton<GameTimerMgr>.One != null)
			GameTimerMgr.UnPauseAll(); // 清除静态暂停请求
		Time.timeScale = 1f;        // 恢复默认时间流速

		UnityEngine.SceneManagement.SceneManager.LoadScene("MainScene"); // 加载游戏正常场景
	}

	/// <summary>
	/// 游戏重启
	/// </summary>
	public static void GameRestart()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("GameReStartScene"); // 加载重启场景
	}
}
