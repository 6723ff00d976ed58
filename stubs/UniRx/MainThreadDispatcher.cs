// Replaces UniRx: MainThreadDispatcher, the hidden MonoBehaviour on which UniRx runs its
// coroutines (FromCoroutine, EveryUpdate, TimerFrame, NextFrame, ObserveEveryValueChanged) and,
// each frame, the work that Scheduler.MainThread has come due.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx
{
    internal sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;
        static volatile bool isAlive;

        /// <summary>The live dispatcher, made on a DontDestroyOnLoad object when there is none
        /// (at first use, or after its object was destroyed). Main thread only.</summary>
        public static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    var holder = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(holder);
                    instance = holder.AddComponent<MainThreadDispatcher>();
                    isAlive = true;
                }
                return instance;
            }
        }

        /// <summary>Makes sure a dispatcher exists; from any thread (made in the next frame when
        /// asked off the frame loop and there is none).</summary>
        internal static void Wake()
        {
            if (!isAlive)
            {
                UnityEngine.StandIn.Player.Post(() => { _ = Instance; });
            }
        }

        /// <summary>Starts the routine on the dispatcher: its first step runs at once.</summary>
        public static Coroutine SendStartCoroutine(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        void Update()
        {
            MainThreadScheduler.RunDue();
        }

        void OnDestroy()
        {
            if (instance != this) return;
            instance = null;
            isAlive = false;
            // Whatever was waiting for the frame loop belongs to the objects just torn down.
            MainThreadScheduler.Clear();
        }
    }
}
