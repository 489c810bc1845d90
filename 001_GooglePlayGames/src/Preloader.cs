/*
 * Loads the Game scene asynchronously and stretches the loading image horizontally by the load
 * progress each frame until the operation finishes. Activation is allowed, so the scene switches
 * in as soon as it is ready.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Preloader : MonoBehaviour
{
    public Image loadingImage;

    void Start()
    {
        StartCoroutine(LoadGame());
    }

    IEnumerator LoadGame()
    {
        AsyncOperation op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Game");
        op.allowSceneActivation = true;

        while (!op.isDone)
        {
            loadingImage.rectTransform.localScale = new Vector3(op.progress, 1, 1);
            yield return null;
        }
    }
}
