/*
 * Runs the story intro: it shows chapters one at a time, then displays closing text and loads the
 * game scene. Start fades out the flashback overlay, hides all chapters and subscribes
 * StartChapter to Story.CHAPTER_END, and half a second later the first chapter starts. After the
 * last chapter ends, SetText fades the text in and only then starts LoadGame. Meanwhile Update
 * animates trailing dots on the loading label.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class StoryManager : MonoBehaviour
{
    [SerializeField]
    private Story[] stories;
    [SerializeField]
    private int startChapter;
    [SerializeField]
    private Text textField;
    [SerializeField]
    private Text loadingText;
    [SerializeField]
    private string textToDiaply;
    [SerializeField]
    private string loadingString;
    [SerializeField]
    private CanvasGroup flashBack;

    private int counter;
    private float timeAccu;
    private bool loadGame;

    public float delay = 0.25f;

    void Start()
    {
        if (flashBack == null)
        {
            flashBack = GameObject.Find("FlashBack").GetComponent<CanvasGroup>();
        }
        ShowFlashBack(1);
        
        Story.CHAPTER_END += StartChapter;
        Invoke("DelayStart", 0.5f);
        loadGame = false;
        if(stories != null && stories.Length > 1) {
            for (int i = 0; i < stories.Length; i++) {
                stories[i].Activate(false);
            }
        }
        SetText();
    }

    void Update() {
        if(loadGame) {
            timeAccu += Time.deltaTime;
            if(timeAccu >= delay) {
                // PadRight adds counter % 4 dots, cycling Loading, Loading., Loading.., Loading...
                // once every delay seconds.
                loadingText.text = loadingString.PadRight(loadingString.Length + (counter % 4), '.');
                counter++;
                timeAccu = 0f;
            }
        }
    }

    public void ShowFlashBack(float time = 1.0f)
    {
        flashBack.DOFade(0, time);
    }

    void SetText(string text = "") {
        if(textField != null) {
            textField.text = text;
            // Empty text hides the field instantly and blanks the loading label; non-empty text
            // starts loading only after its one-second fade completes.
            if(text == string.Empty) {
                loadingString = string.Empty;
                loadingText.text = loadingString;
                textField.DOFade(0, 0);
            } else {
                textField.DOFade(1, 1f).OnComplete(() => {
                    loadingString = "Loading";
                    loadingText.text = loadingString;
                    loadGame = true;
                    StartCoroutine(LoadGame());
                });
            }
        }
    }
    void DelayStart()
    {
        StartChapter();
    }


    void StartChapter()
    {
        if (stories != null && stories.Length > 1)
        {
            for (int i = 0; i < stories.Length; i++)
            {
                if (i == startChapter)
                {
                    stories[i].Activate(true);
                }
                else
                {
                    stories[i].Activate(false);
                }
            }
        }

        // With three stories and startChapter 0, the first three calls activate chapters 0, 1 and
        // 2. The fourth call activates none and raises the counter to 4, which exceeds 3, so the
        // text is shown.
        startChapter++;
        if (startChapter > stories.Length)
        {
            SetText(textToDiaply);
        }
    }

    IEnumerator LoadGame()
    {
        // Reopens the main database and loads settings before the flags below are set, so
        // IsWorldOneTutorialCompleted is written to that file.
        GameData.Instance.CreateDatabase(GameData.DATABASE_NAME);
        GameData.Instance.Initialize();
        GameData.Instance.skipMainMenu = true;
        GameData.Instance.IsWorldOneTutorialCompleted = true;

        string myEvent = "Story";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("coins", GameData.Instance.Coins);
        parameters.Add("version", Application.version);
        Analytics.CustomEvent(myEvent, parameters);

        yield return new WaitForSeconds(1f);

        AsyncOperation async = SceneManager.LoadSceneAsync("game");
        // Yields once per frame until the scene load finishes.
        while(!async.isDone) {
            yield return null;
        }
    }
        
    void RemoveEvents () {
        Story.CHAPTER_END -= StartChapter;
    }

    void OnDestroy ()
    {
        RemoveEvents();
    }
}
