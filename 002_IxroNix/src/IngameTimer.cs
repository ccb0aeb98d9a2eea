/*
 * Timer panel that, while enabled, forwards each TournamentSession time update to its clock; its
 * tween-in waits for the root element's tween, which Awake prepares.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IngameTimer : BasePanelUI
    {
        [SerializeField] private ClockUI clock;
        public ClockUI Clock
        {
            get => clock;
            set => clock = value;
        }

        [SerializeField] private AnimatedElementUI root;

        private void Awake()
        {
            root.Setup();
        }
        
        private void OnEnable()
        {
            // Subscribing only while enabled keeps the static event from updating a hidden panel.
            TournamentSession.OnTimeUpdated += OnTimeUpdated;
        }

        private void OnDisable()
        {
            TournamentSession.OnTimeUpdated -= OnTimeUpdated;
        }

        private void OnTimeUpdated(float time)
        {
            clock.SetValue(time);
        }

        protected override IEnumerator TweenInPanel()
        {
                yield return new WaitForTween(root.StartTween());
            
        }
    }
