using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class ElmevoInterimManager : MonoBehaviour
{
    public Text textInterim;
    public CanvasGroup bgPanel;

    /// <summary>
    /// Callers set these statics before loading the scene, and they keep their last values for the
    /// next visit.
    /// </summary>
    public static string msgInterim = "Loading...";
    public static string nextSceneName = "MainMenuHome";
    public static string panelColorBG = "#0F9275FF";
    public static bool isLoading = true;

    void Start()
    {
        Color bgPanelColor = new Color();
        // An unparsable colour leaves the panel colour from the editor.
        if (ColorUtility.TryParseHtmlString(panelColorBG, out bgPanelColor))
        {
            bgPanel.GetComponent<Image>().color = bgPanelColor;
        }
        StartCoroutine(LoadNewScene(nextSceneName));
    }


    void Update()
    {
        textInterim.text = msgInterim;
        if (isLoading)
        {
            // Alpha runs 0 to 1 and back every 2 seconds.
            textInterim.color = new Color(textInterim.color.r, textInterim.color.g, textInterim.color.b, Mathf.PingPong(Time.time, 1));
        }
    }
    IEnumerator LoadNewScene(string sceneName)
    {
        // Keeps the message visible for at least 3 seconds.
        yield return new WaitForSeconds(3);

        // Start an asynchronous operation to load the scene that was passed to the LoadNewScene coroutine.
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);
        // While the asynchronous operation to load the new scene is not yet complete, continue waiting until it's done.
        while (!async.isDone)
        {
            yield return null;
        }
    }

}
