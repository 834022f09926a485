/*
 * Loads one of two scenes by the build index set in the public fields, one handler for each.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Transition : MonoBehaviour
{
    public int Scene1;
    public int Scene2;
    
    public void FirstChangeScene()
    {
        SceneManager.LoadScene(Scene1);
    }
    
    public void SecondChangeScene()
    {
        SceneManager.LoadScene(Scene2);
    }
}
