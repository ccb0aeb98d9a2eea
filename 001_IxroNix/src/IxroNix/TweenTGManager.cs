using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IxroNix
{
    /// <summary>
    /// Runs every tween as a coroutine on one persistent object; tween ids and group ids share one
    /// counter, so they are never equal.
    /// </summary>
    public class TweenTGManager : SingletonBehaviour<TweenTGManager>
    {

        #region structures, enums, etc

        int idCounter = 0;

        /// <summary>Dictionary of all active Tweens</summary>
        Dictionary<int, Coroutine> activeTweens = new Dictionary<int, Coroutine>();
        /// <summary>
        /// Maps a tween id to the group that owns it, so a finishing tween can remove itself from
        /// that group.
        /// </summary>
        Dictionary<int, int> activeGroupsTweens = new Dictionary<int, int>();
        /// <summary>Dictionary of all groups and relationships to Tweens</summary>
        Dictionary<int, List<int>> activeGroups = new Dictionary<int, List<int>>();

        #endregion

        #region start/step/destroy

        protected override void Init()
        {
            // Kept across scene loads so tweens started during a transition keep running.
            DontDestroyOnLoad(gameObject);
        }

        #endregion

        #region API

        public int StartTween(float time, Action<float> tweenAction)
        {
            return StartTween(time, tweenAction, null);
        }

        /// <summary>Starts a tween. A tween is some type of enumeration / over time between a given start and end point</summary>
        /// <param name="time">The amount of seconds. If this is greater than 0, then the rate of change will be scaled by the Time.timeScale. If less than zero, then Time.unscaledTime is used, so the tween still runs when Time.timeScale is 0.</param>
        /// <param name="tweenAction">Action to be applied to the enumeration every cycle. The argument is a value 0-1 within the time</param>
        /// <param name="finishedAction">Action to be called when the tween has completed</param>
        /// <returns>id of the tween, or -1 if it could not be started</returns>
        public int StartTween(float time, Action<float> tweenAction, Action finishedAction)
        {
            //save the tween data
            int newID = GetNewID();
            Coroutine co = null;
            // A duration of exactly zero starts no coroutine and falls through to the error below.
            if (time > 0)
            {
                //uses scaled time (a time scale of 0 pauses it)
                co = StartCoroutine(DoTween(newID, time, tweenAction, finishedAction));
            }
            else if (time < 0)
            {
                //uses unscaled time (Time.unscaledTime runs regardless of TimeScale) - useful for running UI pauses that need to work as intended
                co = StartCoroutine(DoTweenUnscaled(newID, time * -1, tweenAction, finishedAction));
            }
            //if the coroutine did not start
            if (co == null)
            {
                Debug.LogError("Coroutine returned null. Make sure tween duration is > 0");
                return -1;
            }
            //record the coroutine for stopping / groups
            activeTweens.Add(newID, co);
            return newID;
        }

        /// <summary>Stops a tween where id is a valid tween id</summary>
        /// <param name="id">Tween id</param>
        public void StopTween(int id)
        {
            if (id < 0)
            {
                return;
            }

            // Also called by the coroutine when it ends on its own; StopCoroutine on that running
            // coroutine is harmless because it ends right after.
            if (activeTweens.ContainsKey(id))
            {
                StopCoroutine(activeTweens[id]);
                activeTweens.Remove(id);

                if (activeGroupsTweens.ContainsKey(id))
                {
                    if (activeGroups.ContainsKey(activeGroupsTweens[id]))
                    {
                        // Removing the tween leaves an empty group in place; only GroupStop
                        // removes the group itself.
                        activeGroups[activeGroupsTweens[id]].Remove(id);
                    }
                    activeGroupsTweens.Remove(id);
                }
            }
        }

        /// <summary>
        /// Gets whether this tween is still active or not
        /// </summary>
        public bool ValidID(int id)
        {
            return activeTweens.ContainsKey(id);
        }

        /// <summary>Is this group valid - are there active tweens within this group</summary>
        public bool GroupContainsActiveTweens(int id)
        {
            if (activeGroups.ContainsKey(id))
            {
                return activeGroups[id].Count > 0;
            }
            return false;
        }

        /// <summary>Creates a new group of tweens</summary>
        /// <returns>group id</returns>
        public int GroupNew()
        {
            int newID = GetNewID();
            activeGroups.Add(newID, new List<int>());
            return newID;
        }

        /// <summary>Stops all tweens within the group and removes the group</summary>
        public void GroupStop(int groupId)
        {
            if (activeGroups.ContainsKey(groupId))
            {
                // Walks backwards because StopTween removes each id from this same list.
                for (int i = activeGroups[groupId].Count - 1; i >= 0; --i)
                {
                    StopTween(activeGroups[groupId][i]);
                }
                activeGroups.Remove(groupId);
            }
        }

        /// <summary>Adds a tween id to the group id</summary>
        public void GroupAdd(int groupID, int id)
        {
            // Tweens added to an unknown or stopped group are silently ignored.
            if (activeGroups.ContainsKey(groupID))
            {
                activeGroups[groupID].Add(id);
                activeGroupsTweens.Add(id, groupID);
            }
        }

        #endregion


        #region helpers

        int GetNewID()
        {
            // Pre-increment makes the first id 1, so 0 and negative values are never valid ids.
            ++idCounter;
            return idCounter;
        }

        #endregion

        #region coroutines

        IEnumerator DoTween(int id, float time, Action<float> tweenAction, Action finishedAction)
        {
            float t = 0;
            float startTime = Time.time;
            // Progress is elapsed time over duration, for example 0.5 seconds into a 2-second
            // tween gives t = 0.25; t stays below 1 inside the loop.
            while (Time.time < startTime + time)
            {
                t = (Time.time - startTime) / time;
                tweenAction(t);
                yield return null;
            }
            // A final call with exactly 1 makes the tween land on its end value even if the last
            // frame fell short.
            tweenAction(1f);
            // The tween is unregistered before the callback, so the callback can start new tweens
            // or read ValidID as false.
            StopTween(id);
            if (finishedAction != null)
            {
                finishedAction();
            }
        }

        IEnumerator DoTweenUnscaled(int id, float time, Action<float> tweenAction, Action finishedAction)
        {
            float t = 0;
            // Uses unscaled time so the tween still advances while Time.timeScale is 0.
            float startTime = Time.unscaledTime;
            while (Time.unscaledTime < startTime + time)
            {
                t = (Time.unscaledTime - startTime) / time;
                tweenAction(t);
                yield return null;
            }
            tweenAction(1f);
            StopTween(id);
            if (finishedAction != null)
            {
                finishedAction();
            }
        }
        #endregion

    }
}
