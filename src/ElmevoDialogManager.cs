/*
 * Runs inside a separate dialog scene, which it unloads by name to close itself. On Start it plays
 * one of three animated panels, chosen by the static desideCode set beforehand. Each panel wires
 * its buttons to open the store page, show a rewarded ad, reload scene 0, or just close.
 * showDialog separately fills a yes/no question whose buttons run the caller's actions and then
 * close the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class ElmevoDialogManager : MonoBehaviour {
    public static ElmevoDialogManager instance = null;

    public Text textInfo;
    public Button yesButton, noButton;
    string dialogScene = "ElmevoDialogScene";

    //to show video offer
    public Animator animatorVideoOffer;
    public Button btnVideoOfferClose, btnVideoShow;

    //review panel
    public Animator animatorReviewPanel;
    public Button btnReview;
    public Button[] btnStarArray;
    public Sprite starImageOn, starImageOff;
    int starCount;

    //update panel...
    public Animator animatorUpdatePanel;
    public Button btnUpdateYes, btnUpdateNo;

    //this will be set from others 0=video 1=review 2=update
    public static int desideCode;

    private void Awake()
    {
        // Only the first instance is stored; later ones leave the static reference untouched.
        if (instance == null)
        {
            instance = this;
        }
    }

    private void Start()
    {
        // Any code other than 0, 1 or 2 shows no panel.
        if (desideCode == 0)
        {
            showVideoOffer();
        }
        else if (desideCode == 1)
        {
            showReviewPanel();
        }
        else if (desideCode == 2)
        {
            updateTheAppPanel();
        }
    }

    public void updateTheAppPanel()
    {
        animatorUpdatePanel.Play("UpdateAppSlideIn");

        // Listeners are added each time this panel is shown, without removing earlier ones.
        btnUpdateYes.onClick.AddListener(() =>
        {
            string androidUrl = DataPreferance.app_android_url;
            string iosUrl = DataPreferance.app_ios_url;

            string theUrl = iosUrl;
            if (Application.platform == RuntimePlatform.Android)
                theUrl = androidUrl;

            Application.OpenURL(theUrl);
            SceneManager.UnloadScene(dialogScene);
        });

        btnUpdateNo.onClick.AddListener(() =>
        {
            // Declining loads build index 0 as a single scene, which replaces every loaded scene,
            // the dialog included.
            SceneManager.LoadScene(0);
        });
    }

    void showReviewPanel()
    {
        animatorReviewPanel.Play("ReviewPanelSlideIn");

        btnReview.onClick.AddListener(() =>
        {
            goForReview(starCount);
        });


        for (int i=0; i< btnStarArray.Length;i++)
        {
            // Copies the loop index so each listener keeps its own button number; clicking the
            // third button sets starCount to 3.
            int capturedNumber = i;
            btnStarArray[i].onClick.AddListener(() =>
            {
                starCount = capturedNumber + 1;
                RenderStarOnClick(starCount);
            });
            
        }

    }

    void RenderStarOnClick(int toPoint)
    {
        // Always updates five buttons, so btnStarArray needs at least five entries. With toPoint
        // 3, the first three get starImageOn and the rest starImageOff.
        for (int i = 0; i < 5; i++)
        {
            if (i < toPoint)
            {
                btnStarArray[i].GetComponent<Image>().sprite = starImageOn;
            }
            else
            {
                btnStarArray[i].GetComponent<Image>().sprite = starImageOff;
            }
        }
    }


    void goForReview(int starCount)
    {
        // One or two stars, or no star picked (starCount still 0), only close the dialog; three or
        // more open the store page first.
        if (starCount<=2)
        {
            SceneManager.UnloadScene(dialogScene);
        }
        else
        {
            //Go for Review...
            string androidUrl = DataPreferance.app_android_url;
            string iosUrl = DataPreferance.app_ios_url;

            string theUrl = iosUrl;
            if (Application.platform == RuntimePlatform.Android)
                theUrl = androidUrl;

            Application.OpenURL(theUrl);
            SceneManager.UnloadScene(dialogScene);



        }

        //the review done.
        DataPreferance.instance.isReviewDone(true);
    }

    void showVideoOffer()
    {
        animatorVideoOffer.Play("LockLevelVideoOffer");

        btnVideoOfferClose.onClick.AddListener(() =>
        {

            SceneManager.UnloadScene(dialogScene);

        });


        btnVideoShow.onClick.AddListener(() =>
        {
            // Starts the rewarded coin ad and unloads the dialog at once; the coins arrive later
            // through AdsScriptUnity's result callback.
            AdsScriptUnity.instance.ShowUnityRewardedAdForCoin();
            SceneManager.UnloadScene(dialogScene);
        });

    }

    public void showDialog(string theQuestion,UnityAction yesEvent, UnityAction noEvent)
    {
        //clear all listeners
        yesButton.onClick.RemoveAllListeners();
        // Listeners fire in the order added, so the caller's action runs before closePanel.
        // Clearing first stops actions from earlier calls firing as well.
        yesButton.onClick.AddListener(yesEvent);
        yesButton.onClick.AddListener(closePanel);

        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(noEvent);
        noButton.onClick.AddListener(closePanel);


        textInfo.text = theQuestion;
    }

    void closePanel()
    {
        SceneManager.UnloadScene(dialogScene);
    }
}
