/*
 * Runs the loading scene: it makes sure a persistent data object exists and logs in through it,
 * and once login reports ready data or a fatal error, it loads scene 1 in the background with
 * activation held back. When progress crosses the threshold it broadcasts "level_load_done", which
 * fades the panel out; SwitchScene must then be called to activate the loaded scene.
 */
using UnityEngine;
using System.Collections;

public class LoadingSceneCtrl : MonoBehaviour {


    MiscDataStore dataStore; 
    LoadingPanelLogic loadingPanel;  
    public float FadeTriggerProgressThress;

    private AsyncOperation loadAO;


    void Start () {
        Debug.Log("start loading scene...");

        loadingPanel = transform.FindChild("LoadingPanel").GetComponent<LoadingPanelLogic>();
        if (null == loadingPanel)
        {
            Debug.LogWarning("got null loadingPanel");
        }

        // Unity's async progress stops at 0.9 while activation is held back, so a threshold at or
        // above that would never be reached.
        if (FadeTriggerProgressThress > 0.88f)
        {
            FadeTriggerProgressThress = 0.88f;
        }

        GameObject DataStoreObj = GameObject.Find("Persistent Object");
        // A missing object marks a first launch; an existing one means a return to this scene,
        // which is shown as reconnecting.
        if (null == DataStoreObj)
        {
            DataStoreObj = new GameObject("Persistent Object");
            DataStoreObj.AddComponent<MiscDataStore>();
            DataStoreObj.AddComponent<CloudStats>();
            DataStoreObj.AddComponent<GameCenterManager>();
            GameObject.DontDestroyOnLoad(DataStoreObj);
            loadingPanel.SetPrompt(string.Empty);
        }
        else
        {
            loadingPanel.SetPrompt(Strings.getString(StringEnum.RECONNECTING));
            DataStoreObj.GetComponent<MiscDataStore>().isFirstLoad = false;
        }

        dataStore = DataStoreObj.GetComponent<MiscDataStore>();
        dataStore.Login();
        Messenger.AddListener("level_load_done",onLevelLoadDone);
    }

    void OnDestroy()
    {
    }

    void onLevelLoadDone()
    {
        loadingPanel.Dismiss();
    }

    void StartLoadLevel(int level)
    {
        loadAO = Application.LoadLevelAsync(level);
        loadAO.allowSceneActivation = false;
        StartCoroutine(CheckLoadProgress());
    }

    void Update () {
        if (dataStore.initLoading)
        {
            if (dataStore.lobbyDataReady)
            {
                Debug.Log("web done");
                StartLoadLevel(1);
                // Clearing initLoading keeps the load from starting again on later frames; the
                // error path loads the same scene.
                dataStore.initLoading = false;
            }
            else if (dataStore.loginFatalError)
            {
                Debug.Log("web done with error");
                StartLoadLevel(1);
                dataStore.initLoading = false;
            }
        }
    }

    IEnumerator CheckLoadProgress()
    {
        while (loadAO.progress < FadeTriggerProgressThress)
        {
            yield return new WaitForEndOfFrame();
        }
        Debug.Log("load done");
        Messenger.Broadcast("level_load_done");
    }

    public void SwitchScene()
    {
        loadAO.allowSceneActivation = true;
        Messenger.Cleanup();
        Screen.SetResolution(1280, 720, true);
    }
}
