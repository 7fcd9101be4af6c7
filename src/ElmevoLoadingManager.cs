using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class ElmevoLoadingManager : MonoBehaviour
{
    public Text textLoading;
    public Text textInfo;
    public static string msgLoading = "Loading...";
    public static string msgInfo = string.Empty;
    public static bool isLoading = true;


    // Use this for initialization
    void Start()
    {
        // This screen must run while ElmevoDialogScene is loaded, because after 9 seconds it
        // unloads that scene.
        StartCoroutine(ExecuteAfterTime(9));
    }

    // Update is called once per frame
    void Update()
    {
        textLoading.text = msgLoading;
        textInfo.text = msgInfo;
        if (isLoading)
        {
            textLoading.color = new Color(textLoading.color.r, textLoading.color.g, textLoading.color.b, Mathf.PingPong(Time.time, 1));
        }
    }
    IEnumerator ExecuteAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        SceneManager.UnloadScene("ElmevoDialogScene");
    }
}
