/*
 * Each frame, Escape (the Android back button) loads sceneName if one is set, and otherwise quits
 * the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuitOnBack : MonoBehaviour
{
    public string sceneName;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!string.IsNullOrEmpty(sceneName))
            {
                SceneManager.LoadScene(sceneName);
            }
            else
            {
                Application.Quit();
            }
        }
    }
}
