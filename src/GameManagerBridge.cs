using UnityEngine;

public class GameManagerBridge : MonoBehaviour
{

    /* Continues a save of the game*/
    public void ContinueGame()
    {
        GameManager.Instance.ContinueGame();
    }
    /* Starts a new game*/
    public void NewGame()
    {
        // Always starts at scene id 2. Use NewGameWithSceneId for any other scene.
        GameManager.Instance.NewGame(2);
    }

    public void NewGameWithSceneId(int scene)
    {
        GameManager.Instance.NewGame(scene);
    }

    /* Exits the game*/
    public void ExitGame()
    {
        GameManager.Instance.Quit();
    }

    public void SetMaxScene(int i)
    {
        GameManager.Instance.SetMaxScene(i);
    }
}
