using UnityEngine;
using UnityEngine.SceneManagement;

namespace Timeline
{
    // 终点旗帜：玩家到达时加载下一关，最后一关之后回到菜单（场景 0）
    [RequireComponent(typeof(Collider2D))]
    public class Flag : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag("Player")) return;

            int next = SceneManager.GetActiveScene().buildIndex + 1;
            SceneManager.LoadScene(next < SceneManager.sceneCountInBuildSettings ? next : 0);
        }
    }
}
