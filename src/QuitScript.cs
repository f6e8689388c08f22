using UnityEngine;

public class QuitScript : MonoBehaviour {

    // Update is called once per frame
    void Update()
    {
        // on android device back button
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            QuitGame();
            return;
        }
    }

    public void QuitGame()
    {
        // Ignored when running in the Unity Editor.
        Application.Quit();
    }
}
