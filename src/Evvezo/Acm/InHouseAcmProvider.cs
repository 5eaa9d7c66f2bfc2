/*
 * Abstract contract for an ACM provider. The helper assigns the public delegate fields below to
 * its own handlers, then calls these methods, starting Initialize as a coroutine with the combined
 * id string. Subclasses decide how requests and song events reach the service behind them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Evvezo.Acm
{
    public abstract class InHouseAcmProvider
    {
        /// <summary>
        /// Plain delegate fields, so an assignment replaces any earlier handler instead of adding
        /// one.
        /// </summary>
        public Action OnInitFail;
        public Action<string> OnInitSuccess;

        public Action OnGetFileMp3Fail;
        public Action<string> OnGetFileMp3Success;

        public Action OnGetFileMidiFail;
        public Action<string> OnGetFileMidiSuccess;
        public abstract string Name();
        public abstract IEnumerator Initialize(string final);
        public abstract void OnApplicationPaused(bool isPaused);
        public abstract void OnEnabled();
        public abstract bool IsInitReady();
        /// <summary>
        /// retryTime starts at 0 for a request and goes up by one with each timeout retry from the
        /// helper.
        /// </summary>
        public abstract void GetFileMp3(string songId, string songName, int retryTime);
        public abstract void GetFileMidi(string songId, int retryTime);
        public abstract void EventSongRequest(string songName, string songId);
        public abstract void EventSongStart(string songName, string songId, int level, string unlock);
        public abstract void EventSongEnd(string songName, string songId, int level, string unlock);
        public abstract void EventSongResult(string songName, string songId, int level, string unlock, int progress, int score, int playtime, int currency);
        public abstract void EventSongFail(string songName, string songId, int level, string unlock, int progress, int score, int playtime, int currency, string challenge, string obstacle);
    }
}
