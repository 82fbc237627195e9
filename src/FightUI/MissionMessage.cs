/*
 * Gives static access to a single TutorialMessage used for mission text. Each static setter and
 * Show first makes sure an instance exists, loading the prefab from Resources and attaching it
 * under the HUD root if needed. The message always starts initialised and hidden, whether it came
 * from a scene copy's Awake or from CheckInstance.
 */
using System;
using UnityEngine;

namespace FightUI
{
    public class MissionMessage : MonoBehaviour
    {
        [SerializeField]
        private TutorialMessage tutorialMessage;

        /// <summary>
        /// Setter only: it assigns the callback on the underlying message, replacing any earlier
        /// one.
        /// </summary>
        public static System.Action OnShow
        {
            set
            {
                CheckInstance();
                instance.tutorialMessage.OnShow = value;
            }
        }

        public static System.Action OnHide
        {
            set
            {
                CheckInstance();
                instance.tutorialMessage.OnHide = value;
            }
        }      

        public static System.Action OnStartShow
        {
            set
            {
                CheckInstance();
                instance.tutorialMessage.OnStartShow = value;
            }
        }

        public static System.Action OnStartHide
        {
            set
            {
                CheckInstance();
                instance.tutorialMessage.OnStartHide = value;
            }
        }

        private static MissionMessage instance;

        private static void CheckInstance()
        {
            if (instance != null)
                return;

            var newInstanceGameObject = Instantiate(Resources.Load<GameObject>("Prefab/Game/FightUI/MissionMessage"));
            newInstanceGameObject.transform.parent = FightUI.MainTransform;
            // Unity runs Awake inside Instantiate for an active prefab, so Awake may already have
            // set the instance and initialised it. This second check avoids initialising it twice.
            if (instance == null)
            {
                instance = newInstanceGameObject.GetComponent<MissionMessage>();
                instance.tutorialMessage.Init(false);
                instance.tutorialMessage.InstantHide();
            }
        }

        /// <summary>
        /// A hideTimer of 0 is passed through unchanged; TutorialMessage decides what it means.
        /// </summary>
        public static void Show(string text, string secondText = "", float hideTimer = 0)
        {
            CheckInstance();

            instance.tutorialMessage.Show(text, secondText, hideTimer);
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
                tutorialMessage.Init(false);
                tutorialMessage.InstantHide();
            }
        }

        void OnDestroy()
        {
            instance = null;
        }
    }
}
