/*
 * Hides the listed UI objects until any key or button is pressed, then hides this object and shows
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class WaitForStart : MonoBehaviour
    {
        public List<GameObject> underlyingUI;

        void Awake()
        {
            foreach (var ui in underlyingUI)
            {
                ui.SetActive(false);
            }
        }

        void Update()
        {
            // 有任意输入
            if (Input.anyKeyDown)
            {
                // Disabling this object stops its Update, so the swap happens only once.
                gameObject.SetActive(false);
                foreach (var ui in underlyingUI)
                {
                    ui.SetActive(true);
                }
            }
        }
    }
}
