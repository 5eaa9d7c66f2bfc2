using System;
using Evvezo.Acm;
using RenbeVik.GMConsole;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Evvezo.GameLobby
{
    /// <summary>
    /// The game's manager. Its Start initializes the in-house content helper, which the gameplay
    /// loading screen fetches ACM songs through.
    /// </summary>
    public class MainGameManager : SingletonMono<MainGameManager>
    {
        public const string MAIN_MENU_SCENE = "MainMenu";

        public bool isNoDie;
        public MainGameConfigs mainGameConfigs = new MainGameConfigs();

        void Start()
        {
            InHouseAcmHelper.Instance.Initialize((config, text) => Debug.Log("InHouseAcmHelper initialized"));
        }

        public void ComeBackMainMenuSceneUnity()
        {
            SceneManager.LoadScene(MAIN_MENU_SCENE);
        }
    }

    [Serializable]
    public class MainGameConfigs
    {
        /// <summary>
        /// Seconds: notes closer than this to the last obstacle's note get no obstacle.
        /// </summary>
        public float MIN_NOTE_SYNC = 0.5f;
        /// <summary>
        /// Track units that an obstacle stands before its note.
        /// </summary>
        public int OBSTACLE_DISTANCE = 4;
    }
}
