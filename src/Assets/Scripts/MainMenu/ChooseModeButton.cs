/*
 * Button handler that moves the main menu from its main body to the mode body: it hides one, waits
 * 0.4 s, then shows the other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
    public class ChooseModeButton : MonoBehaviour
    {
        Button _button;

        private void Awake()
        {
            _button = GetComponent<Button>();
            // Needs a Button component on the same GameObject.
            _button.onClick.AddListener(Click);
        }

        void Click()
        {
            StartCoroutine(GotoModeMenu());
        }

        static IEnumerator GotoModeMenu()
        {
            MainMenuManager.Instance.bodyMain.Hide();
            // WaitForSeconds uses scaled time, so this delay stretches or stalls with
            // Time.timeScale.
            yield return new WaitForSeconds(0.4f);
            MainMenuManager.Instance.bodyMode.Show();
        }
    }
}
