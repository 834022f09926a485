/*
 * Resets the saved coins to 300 on menu start, and quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuScript : MonoBehaviour
{
    void Start()
    {
        PlayerPrefs.SetInt("Coins", 300);
    }
    
    public void Quit()
    {
        Debug.Log("Exit");
        Application.Quit();
    }
}
