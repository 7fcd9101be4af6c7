using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class ElmevoToastManager : MonoBehaviour
{
    public Text textToast;
    public static string msgToast = string.Empty;


    // Use this for initialization
    void Start()
    {
        // The toast closes its own scene after 3 seconds.
        StartCoroutine(ExecuteAfterTime(3));
    }

    // Update is called once per frame
    void Update()
    {
        textToast.text = msgToast;
    }
    IEnumerator ExecuteAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        SceneManager.UnloadScene("ElmevoToastScene");
    }
}
