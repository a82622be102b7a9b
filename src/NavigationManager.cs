/*
 * Button handlers that play the click sound and then load the main menu or the game scene by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NavigationManager : MonoBehaviour
{
    public void GoHome()
    {
        SoundsManager.instance.Play(SoundsManager.instance.buttonSound);
        SceneManager.LoadScene("MainMenu");
    }

    public void StartGame()
    {
        SoundsManager.instance.Play(SoundsManager.instance.buttonSound);
        SceneManager.LoadScene("Game");
    }
}
