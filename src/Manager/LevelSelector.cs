using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

namespace Manager
{
    public class LevelSelector : MonoBehaviour
    {
        public int levelCount = 5;
        public string levelScenePrefix = "Level_";
        public Button levelButtonPrefab;

        void Awake()
        {
            GenerateButtons();
        }

        void GenerateButtons()
        {
            for (int i = 1; i <= levelCount; i++)
            {
                // Copied per iteration because the lambda below would otherwise capture the shared
                // loop variable i, and every button would load levelCount + 1.
                int sceneIndex = i;
                
                Button btn = Instantiate(levelButtonPrefab, transform);
                TMP_Text label = btn.GetComponentInChildren<TMP_Text>();

                label.text = $"Level {i}";

                btn.onClick.AddListener(() => LoadLevel(sceneIndex));
            }
        }

        static void LoadLevel(int index)
        {
            // Loads by build index, so the button labelled Level 3 opens build index 3; indices 1
            // through levelCount must be in the build settings.
            SceneManager.LoadScene(index);
        }
    }

}
