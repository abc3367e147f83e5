/*
 * Same game-over actions as the 2D menu, except retry loads the LVL2 scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverActions3D : MonoBehaviour
{
    public void OnExitPress()
    {
        Application.Quit();
        Debug.Log("Exit Pressed 3D");
    }

    public void OnTryAgainPress()
    {
        SceneManager.LoadScene("LVL2");
        Debug.Log("Try Again Pressed 3D");
    }
}
