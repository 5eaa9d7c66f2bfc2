/*
 * Loads what a song needs before gameplay, then starts the play scene. Each load runs in two steps
 * that chain through callbacks. Step 1 fetches the audio clip, either from a URL or cache or
 * through the in-house ACM helper. Step 2 fetches the note file and decodes it into NoteData.
 * After that, IESetUpSetting configures the track, ball and road and waits for the track to
 * initialise. Both steps update the shared progress bar and set currentStep, so the retry button
 * can restart whichever step failed.
 */
using Evvezo.Data;
using Evvezo.Utils;
using RenbeVik.GMConsole;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Evvezo.PianoVirtual;
using Evvezo.Acm;
using Evvezo.GameLobby;

public class LoadingGamePlayCtrl : MonoBehaviour {
    [Header("ProgressBar")]
    public RectTransform progressBar;
    public Image progressBarValue;
    public Text progressBarMessage;
    public GameObject btnRetry;
    public Canvas myCanvas;

    [Header("ControlGamePlay")]
    public InfiniteTrack infiniteTrack;
    public FluffyUnderware.Curvy.CurvyController curvyCtrl;
    public BallController ballCtrl;
    public TouchScript.Gestures.PressGesture tapGesture;

    /// <summary>
    /// Step currently running: 1 for audio, 2 for notes. It stays 0 until PrepareSoundData first
    /// runs, and Redownload treats any other value as an error.
    /// </summary>
    private int currentStep = 0;
    // Data Source
    private List<NoteData> notesData = default;
    /// <summary>
    /// Filled by step 1; becomes the track's current song.
    /// </summary>
    private AudioClip backgroundTrack = default;
    [SerializeField]
    private StaminaView staminaView;

    [SerializeField] Text backText;
    [SerializeField] Text retryText;

    /// <summary>
    /// Set by PrepareMidiData so that the ACM note callback can read Tab, Line and NotePercentage
    /// later; that callback relies on this having run first.
    /// </summary>
    ConfigSongItem configSongItem;


    private void OnEnable() {
        // Hidden while loading; OnCompleteInitObstacle shows it again.
        this.staminaView.gameObject.SetActive(false); //stamina
        SingletonMono<AnalycticService>.Instance.LogEvent("Loading_GP", null);
        PrepareSoundData();
        // Subscribed here and removed in OnDisable, so re-enabling the object does not stack
        // handlers.
        SingletonMono<CyraraLocalization>.Instance.OnUpdateLocalization += OnUpdateLocalization;

        // Applies the current font at once, because the event only fires on later changes.
        OnUpdateLocalization();
    }

    void OnUpdateLocalization() {
        this.backText.font = SingletonMono<CyraraLocalization>.Instance.currentFont;
        this.retryText.font = SingletonMono<CyraraLocalization>.Instance.currentFont;
    }

    public void OnDisable() {
        SingletonMono<CyraraLocalization>.Instance.OnUpdateLocalization -= OnUpdateLocalization;
    }

    /// <summary>
    /// Re-Download the data of the current step
    /// </summary>
    public void Redownload() {
        this.btnRetry.SetActive(false);
        // currentStep was set at the start of the step that failed, so this re-runs only that step
        // and keeps the result of the earlier one.
        switch (currentStep) {
            case 1:
                PrepareSoundData();
                break;
            case 2:
                PrepareMidiData();
                break;
            default:
                Debug.LogError("Wrong Step re-Download");
                break;
        }
    }

    public void OnBackClicked() {
        SingletonMono<MainGameManager>.Instance.ComeBackMainMenuSceneUnity();
    }

    [ContextMenu("TEST")]
    public void TEST() {
        PrepareSoundData();
    }

    private void PrepareSoundData() {
        SingletonMono<AnalycticService>.Instance.LogEvent("Init_GamePlay", new Dictionary<string, object>() { { "Step", "1" } });
        // Passing true hides the retry button while work is in progress.
        ShowMessageLoading(true, SingletonMono<CyraraLocalization>.Instance.GetString(607));
        Debug.Log("STEP 1");
        currentStep = 1;
        long idSongCurrent = Singleton<PlayerDataService>.Instance.GetPlayerData().settingPlayerData.song;
        ConfigSongItem songItem = Singleton<ConfigManager>.Instance.configSongData.GetSongDataById(idSongCurrent);
        string songUrl = songItem.GetLocalAudioFilePath();
        // This local flag is false on every path here. LoadSongNoAcm works out its own value.
        bool isLocal = false;
        // An AcmId of "0" means the song is loaded without ACM. A null or empty AcmId matches
        // neither branch, so no load starts and no message changes.
        if (string.Compare(songItem.AcmId, "0") == 0) {
            // Not use Acm
            LoadSongNoAcm(songItem, isLocal, songUrl);
        }
        else {
            if (!string.IsNullOrEmpty(songItem.AcmId)) {
                // Use Acm && have AcmId
                if (!isLocal)
                {
                    // Offline, the message and retry button are shown, but the helper calls below
                    // still run.
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                        ShowMessageLoading(false, SingletonMono<CyraraLocalization>.Instance.GetString(101));
                }
                Evvezo.Acm.InHouseAcmHelper.Instance.EventSongRequest(songItem.songName, songItem.AcmId);
                Evvezo.Acm.InHouseAcmHelper.Instance.GetFileMp3(songItem.AcmId, songItem.songName, OnCompleteMp3Fail, OnCompleteMp3Success);
            }
        }
    }

    private void LoadSongNoAcm(ConfigSongItem songItem, bool isLocal, string songUrl) {
        if (songItem.isLocal) {
            isLocal = true;
        } else {
            if (FileUtilities.IsFileExist(songItem.GetAudioFileName())) {
                isLocal = true;
            } else {
                isLocal = false;
                // The cache check uses GetAudioFileName, while the default URL comes from
                // GetLocalAudioFilePath.
                songUrl = songItem.urlSongData;
            }
        }
        if (isLocal && !songItem.isLocal) {
            songUrl = string.Format("file://{0}", songUrl);
        }
        // The offline check applies only to remote downloads, so local sources still load without
        // a network.
        if (!isLocal && Application.internetReachability == NetworkReachability.NotReachable)
            ShowMessageLoading(false, SingletonMono<CyraraLocalization>.Instance.GetString(101));
        else
            SingletonMono<DownloadFileUtil>.Instance.OnDownloadFile(songUrl, (resultCallback) => {
                if (resultCallback != null && string.IsNullOrEmpty(resultCallback.www.error)) {
                    // The audio step fills the bar from 0 to 0.75. Note loading then takes it from
                    // 0.75 up to 1.
                    ShowProgressLoading(0.75f);
                    // Only downloaded bytes are written to the cache, so the next run finds the
                    // file and takes the local branch.
                    if (!isLocal) {
                        string filePath = songItem.GetAudioFileName();
                        FileUtilities.SaveFile(resultCallback.www.bytes, filePath);
                    }
                    backgroundTrack = resultCallback.www.GetAudioClipCompressed();
                    // Step 2 starts only after the audio clip is ready, which keeps the two steps
                    // in order.
                    PrepareMidiData();
                } else {
                    Debug.Log("Fail To downloaded from server");
                    ShowMessageLoading(false, SingletonMono<CyraraLocalization>.Instance.GetString(101));
                }
            }, (progress) => {
                // Download progress from 0 to 1 maps onto 0 to 0.75 of the bar; half done shows
                // 0.375.
                ShowProgressLoading(progress * 0.75f); // 75 percent
            });
    }

    private void OnCompleteMp3Fail() {
        ShowMessageLoading(false, SingletonMono<CyraraLocalization>.Instance.GetString(101));
    }

    private void OnCompleteMp3Success(string path) {
        if (!path.Contains("http") && !path.Contains("file://")) {
            path = string.Format("file://{0}", path);
        }
        SingletonMono<DownloadFileUtil>.Instance.OnDownloadFile(path, (resultCallback) => {
            if (resultCallback != null && string.IsNullOrEmpty(resultCallback.www.error)) {
                ShowProgressLoading(0.75f);
                backgroundTrack = resultCallback.www.GetAudioClipCompressed();
                PrepareMidiData();
            } else {
                Debug.Log("Fail To downloaded from server");
                ShowMessageLoading(false, SingletonMono<CyraraLocalization>.Instance.GetString(101));
            }
        }, (progress) => {
            ShowProgressLoading(progress * 0.75f); // 75 percent
        });
    }

    private void PrepareMidiData() {
        SingletonMono<AnalycticService>.Instance.LogEvent("Init_GamePlay", new Dictionary<string, object>() { { "Step", "2" } });
        ShowMessageLoading(true, SingletonMono<CyraraLocalization>.Instance.GetString(607));
        Debug.Log("STEP 2");
        currentStep = 2;
        long idsongCurrent = Singleton<PlayerDataService>.Instance.GetPlayerData().settingPlayerData.song;
        ConfigSongItem songItem = Singleton<ConfigManager>.Instance.configSongData.GetSongDataById(idsongCurrent);
        configSongItem = songItem;
        // midiFilePath is passed on to LoadMidiNoAcm for the non-ACM case. The ACM branch sets it
        // and loads the cached bytes, but GetFileMidi uses neither.
        string midiFilePath = songItem.urlNoteData;
        byte[] binaryNoteData = null;
        if (string.Compare(songItem.AcmId, "0") == 0) {
            // Not use Acm
            LoadMidiNoAcm(songItem, midiFilePath, binaryNoteData);
        }
        else {
            binaryNoteData = FileUtilities.LoadFile(songItem.GetLocalNoteDataPath());
            if (binaryNoteData == null) {
                midiFilePath = songItem.urlNoteData;
            }
            // As in step 1, a null or empty AcmId starts no load.
            if (!string.IsNullOrEmpty(songItem.AcmId)) {
                // Use Acm && have AcmId
                if (Application.internetReachability == NetworkReachability.NotReachable && !songItem.isLocal)
                    ShowMessageLoading(false, SingletonMono<CyraraLocalization>.Instance.GetString(101));
                Evvezo.Acm.InHouseAcmHelper.Instance.GetFileMidi(songItem.AcmId, OnCompleteMidiFail, OnCompleteMidiSuccess);
            }
            
        }
    }

    /// <summary>
    /// binaryNoteData arrives as a copy of the caller's variable, which is null. Anything loaded
    /// here stays local to this method and its callbacks.
    /// </summary>
    private void LoadMidiNoAcm(ConfigSongItem songItem, string noteUrl, byte[] binaryNoteData) {
        // A non-local song first tries the cached note file. If that fails, it falls back to the
        // remote urlNoteData.
        if (!songItem.isLocal) {
            binaryNoteData = FileUtilities.LoadFile(songItem.GetLocalNoteDataPath());
            if (binaryNoteData == null) {
                noteUrl = songItem.urlNoteData;
            }
        } else {
            // A bundled song leaves binaryNoteData null, so it also goes through the downloader,
            // reading its local path. The offline check below is skipped for it.
            noteUrl = songItem.GetLocalNoteDataPath();
        }
        if (binaryNoteData == null) {
            if (Application.internetReachability == NetworkReachability.NotReachable && !songItem.isLocal)
                ShowMessageLoading(false, SingletonMono<CyraraLocalization>.Instance.GetString(101));
            else
                SingletonMono<DownloadFileUtil>.Instance.OnDownloadFile(noteUrl, delegate (ExtraInfoDownload resultCallback) {
                    if (resultCallback != null && string.IsNullOrEmpty(resultCallback.www.error)) {
                        ShowProgressLoading(1f);
                        binaryNoteData = resultCallback.www.bytes;
                        // Without ACM the notes are always decoded at Expert difficulty.
                        NoteGeneration.LoadFileContent(binaryNoteData, Difficulty.Expert, resSuccess => {
                            // The cache is written only after decoding succeeds, so a file that
                            // fails to parse is not stored.
                            if (!songItem.isLocal) {
                                string filePath = songItem.GetNoteDataName();
                                FileUtilities.SaveFile(binaryNoteData, filePath);
                            }
                            notesData = resSuccess;
                            PrepareGamePlay();
                        }, resError => {
                            ShowMessageLoading(false, SingletonMono<CyraraLocalization>.Instance.GetString(103));
                            Debug.LogError("Error load midi data from binaryNoteData: ERROR:" + resError);
                        });
                    } else {
                        Debug.Log("Fail To downloaded from server");
                        ShowMessageLoading(false, SingletonMono<CyraraLocalization>.Instance.GetString(103));
                    }
                }, delegate (float progress) {
                    // Note download progress maps onto 0.75 to 0.95; for example, half done shows
                    // 0.85. Success then jumps the bar to 1.
                    ShowProgressLoading(0.75f + progress * 0.2f); // 20 percent
                }, 5f, 2);
        } else {
            Debug.Log("Already in local");
            // Cached bytes are decoded directly, with no download and no offline check.
            NoteGeneration.LoadFileContent(binaryNoteData, Difficulty.Expert, resSuccess => {
                notesData = resSuccess;
                ShowProgressLoading(1f);
                PrepareGamePlay();
            }, resError => {
                ShowMessageLoading(false, SingletonMono<CyraraLocalization>.Instance.GetString(103));
                Debug.LogError("Error load midi data from binaryNoteData: ERROR:" + resError);
            });
        }
    }

    private void OnCompleteMidiFail() {
        ShowMessageLoading(false, SingletonMono<CyraraLocalization>.Instance.GetString(103));
    }

    private void OnCompleteMidiSuccess(string path) {
        byte[] binaryNoteData = null;
        if (!path.Contains("http") && !path.Contains("file://")) {
            path = string.Format("file://{0}", path);
        }
        {
            SingletonMono<DownloadFileUtil>.Instance.OnDownloadFile(path, (resultCallback) => {
                if (resultCallback != null && string.IsNullOrEmpty(resultCallback.www.error)) {
                    ShowProgressLoading(1f);
                    binaryNoteData = resultCallback.www.bytes;
                    // The ACM pipeline decodes at the difficulty mapped from Tab, keeps only the
                    // notes on one string, then thins them by percentage. All three settings come
                    // from configSongItem.
                    NoteGeneration.LoadFileContent(binaryNoteData, ConvertTab(configSongItem.Tab), resSuccess => {
                        List<NoteData> lineNotes = ConvertLine(configSongItem.Line, resSuccess);
                        notesData = ConvertLinePercent(configSongItem.NotePercentage, lineNotes);
                        PrepareGamePlay();
                    }, resError => {
                        ShowMessageLoading(false, SingletonMono<CyraraLocalization>.Instance.GetString(103));
                        Debug.LogError("Error load midi data from binaryNoteData: ERROR:" + resError);
                    });
                } else {
                    Debug.Log("Fail To downloaded from server");
                    ShowMessageLoading(false, SingletonMono<CyraraLocalization>.Instance.GetString(103));
                }
            }, (progress) => {
                ShowProgressLoading(0.75f + progress * 0.2f); // 20 percent
            }, 5f, 2);
        }
    }
    

    /// <summary>
    /// Maps the tab number to a Difficulty. Any value outside the five known tabs falls back to
    /// Normal.
    /// </summary>
    private Difficulty ConvertTab(int tabMidi) {
        Difficulty currentDif = Difficulty.Normal;
        switch ((TabMidi)tabMidi) {
            case TabMidi.TabOne:
                currentDif = Difficulty.Easy;
                break;
            case TabMidi.TabTwo:
                currentDif = Difficulty.Normal;
                break;
            case TabMidi.TabThree:
                currentDif = Difficulty.Hard;
                break;
            case TabMidi.TabFour:
                currentDif = Difficulty.Expert;
                break;
            case TabMidi.TabFive:
                currentDif = Difficulty.Expert_Plus;
                break;
            default:
                break;
        }
        return currentDif;
    }
    /// <summary>
    /// Keeps notes whose stringIndex equals line, in their original order. If no note matches, the
    /// result is an empty list.
    /// </summary>
    private List<NoteData> ConvertLine(int line, List<NoteData> noteList) {
        List<NoteData> resList = new List<NoteData>();
        for (int i = 0; i < noteList.Count; i++) {
            if (noteList[i].stringIndex == line) {
                resList.Add(noteList[i]);
            }
        }
        return resList;
    }

    /// <summary>
    /// Keeps the first percent/10 notes of every block of ten. Integer division drops the
    /// remainder. For example, 35 keeps 3 of each 10 (notes 0–2, 10–12, …). A value of 0 keeps
    /// none, and 100 or more keeps all.
    /// </summary>
    private List<NoteData> ConvertLinePercent(int percent, List<NoteData> noteList) {
        List<NoteData> resList = new List<NoteData>();
        int index = 0;
        for (int i = 0; i < noteList.Count; i++) {
            if (index < percent / 10) {
                resList.Add(noteList[i]);
            }
            index++;
            // The counter resets every ten notes, so each block of ten gets the same quota.
            if (index >= 10) index = 0;
        }
        return resList;
    }

    public void PrepareGamePlay() {
        StartCoroutine(IESetUpSetting());
    }

    private IEnumerator IESetUpSetting() {
        // This runs before setup so the start events are logged even if setup takes several
        // frames.
        CheckAnalyticEvent();

        PlayerDataModel playerData = Singleton<PlayerDataService>.Instance.GetPlayerData();
        int ballModelId = Singleton<ConfigManager>.Instance.configBallData.GetBallDataByID(playerData.settingPlayerData.ball).ballModelId;
        long songId = Singleton<PlayerDataService>.Instance.GetPlayerData().settingPlayerData.song;
        // The theme and models are applied before StartGamePlay so the track builds with the
        // chosen assets.
        this.infiniteTrack.ThemeIdCurrent = Singleton<ConfigManager>.Instance.configSongData.GetSongDataById(songId).themeId;
        this.ballCtrl.SetBallModelByID(ballModelId);
        int roadModelId = Singleton<ConfigManager>.Instance.configRoadData.GetRoadById(playerData.settingPlayerData.road).roadModelId;
        this.infiniteTrack.SetRoadModelById(roadModelId);
        this.infiniteTrack.SetNoteData(notesData);
        // This is the clip from step 1. On the ACM path, it came from OnCompleteMp3Success.
        this.infiniteTrack._currentSong = backgroundTrack;
        this.infiniteTrack.StartGamePlay();
        SingletonMono<SoundPalette>.Instance.StopAll(2f);
        ballCtrl.SetDontDie(SingletonMono<MainGameManager>.Instance.isNoDie);
        // This sets the bar back to 0.75 while the track initialises, whatever the earlier steps
        // reached.
        ShowProgressLoading(0.75f);
        while (!this.infiniteTrack.GetmInitState()) yield return 0;
        infiniteTrack.GenerateObstacle(SingletonMono<MainGameManager>.Instance.mainGameConfigs.MIN_NOTE_SYNC, SingletonMono<MainGameManager>.Instance.mainGameConfigs.OBSTACLE_DISTANCE);
        // The last quarter animates over 2.5 s. The 3 s wait below lets that animation finish
        // before the loading screen is hidden.
        ShowProgressLoading(1f, 2.5f);
        yield return new WaitForSeconds(3);
        OnCompleteInitObstacle();
    }

    private void OnCompleteInitObstacle() {
        // The music coroutine runs on infiniteTrack, so it belongs to the track rather than to
        // this loading component.
        this.infiniteTrack.StartCoroutine(this.infiniteTrack.PlayMusic());
        this.tapGesture.enabled = true;
        curvyCtrl.Play();
        // Hiding the loading canvas reveals the scene. Touch input and the curvy controller are
        // already running by this point.
        this.myCanvas.enabled = false;
        this.staminaView.gameObject.SetActive(true); //stamina 
    }

    private void ShowProgressLoading(float value, float time = .1f) {
        // The fill width is value times the full bar width; with a 600-unit bar, 0.75 gives 450.
        // Height is kept, and snapping is on.
        progressBarValue.rectTransform.DOSizeDelta(new Vector2(value * progressBar.sizeDelta.x, progressBarValue.rectTransform.sizeDelta.y), time, true).Play();
    }

    private void ShowMessageLoading(bool isProcessing, string textInfo) {
        // Any message sent with isProcessing false is treated as a failure and shows the retry
        // button, which calls Redownload.
        btnRetry.SetActive(!isProcessing);
        progressBarMessage.text = textInfo;
    }

    public void CheckAnalyticEvent() {
        // ReplayGame is reset before logging, so the Value sent with Song_start is always 0 from
        // this method.
        infiniteTrack.ReplayGame = 0;

        SingletonMono<AnalycticService>.Instance.LogEvent("Init_GamePlay", new Dictionary<string, object>() { { "Step", "Final" } });
        long songId = Singleton<PlayerDataService>.Instance.GetPlayerData().settingPlayerData.song;
        ConfigSongItem songData = Singleton<ConfigManager>.Instance.configSongData.GetSongDataById(songId);
        SingletonMono<AnalycticService>.Instance.LogEvent("Song_start", new Dictionary<string, object>() {{"SongName", songData.songName },{ "Value" ,infiniteTrack.ReplayGame} });
    }


}
