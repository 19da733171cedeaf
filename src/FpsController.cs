/*
 * Measures the frame rate over fixed intervals, shows it on screen in debug builds, and sets the
 * screen resolution from a list derived from the device's current resolution. The first instance
 * keeps its parent object across scenes, fixes Application.targetFrameRate and listens for
 * scene-loading events. While a scene loads, counting pauses. It resumes one second after loading
 * ends, so load hitches stay out of the average.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FpsController : MonoBehaviour {
    [SerializeField]
    private int MinFps = 20;
    [SerializeField]
    private float updateInteralQuality = 10f;
    [SerializeField]
    private int currentResolutionIndex;
    private int countResolutions = 3;
    public static FpsController Instance;
    public float updateInterval = 2;
    public GameObject infoTextObject;
    public GameObject fpsTextObject;
    public int frameRate = 35;
    public bool showFps;

    private float lastInterval;
    private int frames;
    private float fps;
    private Text fpsText;
    private Resolution[] resolutions;
    private bool sceneChanging;
    private Coroutine sceneChangingWaitCoroutine;

    private void Awake() {
        if (Instance == null) {
            // The parent object is the one kept across scenes, so everything beneath it is kept as
            // well.
            DontDestroyOnLoad(transform.parent.gameObject);
            Instance = this;
            Application.targetFrameRate = frameRate;
            showFps = Debug.isDebugBuild;
            Messenger<bool>.AddListener(POPUP_EVENT.SCENE_LOADING, this.SceneLoading, gameObject);
        }
    }

    private void Start() {
        // When showFps is off, fpsText stays null. Update checks showFps before it touches
        // fpsText.
        if (!showFps) {
            infoTextObject.SetActive(false);
            fpsTextObject.SetActive(false);
        } else {
            lastInterval = Time.realtimeSinceStartup;
            frames = 0;

            fpsText = fpsTextObject.GetComponent<Text>();
        }
        SetResolutions();
        // currentResolutionIndex comes from the serialized field, and index 0 keeps the native
        // resolution.
        SetResolution(currentResolutionIndex);
    }

    private void Update() {
        if (!sceneChanging) {
            frames++;
            float timeNow = Time.realtimeSinceStartup;
            // Example: 120 frames over 2.4 s give fps = 50. The counter and the interval start are
            // then reset.
            if (timeNow > lastInterval + updateInterval) {
                fps = frames / (timeNow - lastInterval);
                frames = 0;
                lastInterval = timeNow;
                if (showFps) {
                    fpsText.text = fps.ToString();
                }
            }
        }
    }

    void SceneLoading(bool value) {
        // A new event cancels any pending resume, so a true that arrives soon after a false keeps
        // counting paused.
        if (sceneChangingWaitCoroutine != null) {
            StopCoroutine(sceneChangingWaitCoroutine);
        }

        if (value) {
            sceneChanging = true;
        } else {
            // Frames are zeroed as loading ends, but counting stays off and lastInterval is reset
            // only after the one-second wait, so the first interval afterwards starts fresh.
            frames = 0;
            sceneChangingWaitCoroutine = StartCoroutine(EndSceneLoadingIEnum());
        }
    }

    IEnumerator EndSceneLoadingIEnum() {
        yield return new WaitForSeconds(1);

        lastInterval = Time.realtimeSinceStartup;
        sceneChanging = false;
        sceneChangingWaitCoroutine = null;
    }

    void OnDestroy() {
        if (Instance == this) {
            Instance = null;
        }
    }

    /// <summary>
    /// Builds countResolutions entries, each one the previous entry divided by 1.5 and truncated. A
    /// 1920x1080 screen gives 1920x1080, 1280x720 and 853x480.
    /// </summary>
    void SetResolutions() {
        Resolution baseResolution = Screen.currentResolution;
        resolutions = new Resolution[countResolutions];
        for (int i = 0; i < countResolutions; ++i) {
            Resolution currentRes = new Resolution();
            if (i > 0) {
                currentRes.height = (int)(resolutions[i - 1].height / 1.5f);
                currentRes.width = (int)(resolutions[i - 1].width / 1.5f);
            } else {
                currentRes.height = baseResolution.height;
                currentRes.width = baseResolution.width;
            }
            resolutions[i] = currentRes;
        }
    }

    /// <summary>
    /// index must lie between 0 and countResolutions-1, and SetResolutions must have run first.
    /// Fullscreen is always requested.
    /// </summary>
    public void SetResolution(int index) {
        Resolution newRes = resolutions[index];
        Screen.SetResolution(newRes.width, newRes.height, true);
        currentResolutionIndex = index;
    }
}
