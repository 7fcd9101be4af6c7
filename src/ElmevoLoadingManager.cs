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
        // After 9 seconds this screen unloads its own scene, ElmevoLoadingScene, so the overlay
        // goes away even when no score answer arrives.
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
        SceneManager.UnloadScene("ElmevoLoadingScene");
    }
}
