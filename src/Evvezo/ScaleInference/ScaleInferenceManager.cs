/*
 * Routes every scale-inference call through one lazily created ScaleInferenceBase, which is always
 * a ScaleInferenceForAndroid. Each public method forwards its argument and result unchanged.
 * Initialization also resumes the countdown check when the player's stored active time is
 * positive.
 */
using Evvezo.Utils;
using DG.Tweening;
using UnityEngine;

namespace Evvezo.ScaleInference
{
    public class ScaleInferenceManager : Singleton<ScaleInferenceManager>
    {
        private ScaleInferenceBase scaleInferenceBase;

        public ScaleInferenceBase GetScaleInference()
        {
            // The implementation is created on first use by any public method, so callers need no
            // separate setup step before calling SetConfigScaleInference or PushObserve.
            if (scaleInferenceBase == null)
            {
                scaleInferenceBase = new ScaleInferenceForAndroid();
            }
            return scaleInferenceBase;
        }


        public void InitialScaleInference()
        {
            GetScaleInference().InitialScaleInference();

            // This runs after the implementation's own initialization; a zero or negative stored
            // value skips the countdown check.
            if (Singleton<PlayerDataService>.instance.GetPlayerData().TimeActiveScaleInference > 0)
            {
                SingletonMono<CountDownTime>.instance.CheckTimeCoutDown();
            }
        }

        public int SetConfigScaleInference(int score)
        {
            return GetScaleInference().SetConfigScaleInference(score);
        }


        public int GetConfigScaleInference()
        {
            return GetScaleInference().GetConfigScaleInference();
        }

        public int GetSpeedRandom(int speed)
        {
            return GetScaleInference().GetSpeedRandom(speed);
        }

        public void PushObserve(int speed)
        {
            GetScaleInference().PushObserve(speed);
        }
    }
}
