/*
 * On Start, loads asynchronously the scene whose build index GameManager reports as the target,
 * and keeps a coroutine running until the load finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    // Start is called before the first frame update
    public void Start()
    {

        StartCoroutine(LoadSceneAsync());
    }

    private IEnumerator LoadSceneAsync()
    {
        int targetScene = GameManager.Instance.GetTargetScene();
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(targetScene);

        // Yields once per frame until the load completes; nothing follows the loop.
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }
}
