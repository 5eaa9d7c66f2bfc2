using System.Collections.Generic;
using System.Reflection;
using Evvezo.Acm;
using Evvezo.GameLobby;
using FluffyUnderware.Curvy;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The scenes' objects, built as Unity would build them from the scene files.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The in-house content helper's object; the Android SDK answers to it by this name.
        /// </summary>
        public static InHouseAcmHelper AddInHouseAcmHelper()
        {
            return EngineHost.AddSceneObject<InHouseAcmHelper>("InHouseAcmHelper");
        }
    
        /// <summary>
        /// The game's start, then the gameplay scene. MainGameManager starts first (it initializes the
        /// in-house helper); then the track, the ball, the tap gesture, the stamina bar and the loading
        /// canvas, whose LoadingGamePlayCtrl gets its serialized fields before it wakes.
        /// </summary>
        public static LoadingGamePlayCtrl BuildGameplay()
        {
            AddInHouseAcmHelper();
            EngineHost.AddSceneObject<MainGameManager>("MainGameManager");
            EngineHost.Frame();

            InfiniteTrack track = EngineHost.AddSceneObject<InfiniteTrack>("InfiniteTrack");
            track.gameObject.AddComponent<AudioSource>();
            CurvyController curvy = EngineHost.AddSceneObject<CurvyController>("Ball");
            BallController ball = curvy.gameObject.AddComponent<BallController>();
            PressGesture tap = EngineHost.AddSceneObject<PressGesture>("TapArea");
            tap.enabled = false;
            StaminaView stamina = EngineHost.AddSceneObject<StaminaView>("StaminaView");

            GameObject canvasObject = new GameObject("LoadingCanvas");
            canvasObject.SetActive(false);
            LoadingGamePlayCtrl loading = canvasObject.AddComponent<LoadingGamePlayCtrl>();
            loading.myCanvas = canvasObject.AddComponent<Canvas>();
            loading.progressBar = new GameObject("ProgressBar").AddComponent<RectTransform>();
            loading.progressBar.sizeDelta = new Vector2(400, 20);
            loading.progressBarValue = UiObject<Image>("ProgressBarValue");
            loading.progressBarValue.rectTransform.sizeDelta = new Vector2(0, 20);
            loading.progressBarMessage = UiObject<Text>("ProgressBarMessage");
            loading.btnRetry = new GameObject("BtnRetry");
            loading.btnRetry.SetActive(false);
            loading.infiniteTrack = track;
            loading.curvyCtrl = curvy;
            loading.ballCtrl = ball;
            loading.tapGesture = tap;
            Serialize(loading, "staminaView", stamina);
            Serialize(loading, "backText", UiObject<Text>("BackText"));
            Serialize(loading, "retryText", UiObject<Text>("RetryText"));
            canvasObject.SetActive(true);
            return loading;
        }

        private static T UiObject<T>(string name) where T : Graphic
        {
            GameObject gameObject = new GameObject(name);
            gameObject.AddComponent<RectTransform>();
            return gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Sets a private [SerializeField] as the scene file would.
        /// </summary>
        private static void Serialize(object component, string field, object value)
        {
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
        }
    
        /// <summary>
        /// The ids that the board holds (its private list, as the editor's inspector shows it).
        /// </summary>
        public static List<string> FriendIds(FriendBoard board)
        {
            var ids = (List<string>)typeof(FriendBoard).GetField("listFriend", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(board);
            return ids ?? new List<string>();
        }
    }
}
