/*
 * Game-over menu actions: exit quits the application, which does nothing in the editor; retry
 * loads LVL1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverActions2D : MonoBehaviour
{
    public void OnExitPress()
    {
        Application.Quit();
        Debug.Log("Exit Pressed 2D");
    }

    public void OnTryAgainPress()
    {
        SceneManager.LoadScene("LVL1");
        Debug.Log("Try Again Pressed 2D");
    }
}
