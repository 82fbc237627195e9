/*
 * Plays a week-league animation when a match's experience gain lifts the player past the row
 * directly ahead in the league. The static Show decides whether there is anything to show, finds
 * or creates the single window instance and calls ShowWindow, which lays out one row per league
 * entry. Once the element animator reports the window as shown, StartAnimation moves the player's
 * row up over the overtaken rows and RefreshPlaces renumbers them. The static showing flag blocks
 * repeated Show calls until the window is destroyed, and Update keeps the scroll centred on the
 * player's row.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace FightUI
{
    public class WeekLeagueWindow : MonoBehaviour
    {
        [SerializeField] private LeaderboardPlayer baseRow;
        [SerializeField] private Color defaultFieldColor;
        [SerializeField] private Color playerFieldColor;
        [SerializeField] private Transform playerBorder;
        [SerializeField] private RectTransform content;
        [SerializeField] private RectTransform viewport;

        /// <summary>
        /// Shared by all instances; set by Show and cleared only in OnDestroy.
        /// </summary>
        static bool showing = false;
        private IElementAnimator animator;

        private LeaderboardPlayer playerRow;
        float viewportHeight;

        static WeekLeagueWindow instance = null;

        private static void GenerateWindow()
        {
            // Reuses a window already present in the scene before loading the prefab; the animator
            // is re-initialised on every call that gets past this check.
            if (instance != null) return;

            instance = FindObjectOfType<WeekLeagueWindow>();

            if (instance == null)
            {
                GameObject window = Instantiate(Resources.Load("Prefab/Game/Windows/WeekLeagueWindow") as GameObject);
                instance = window.GetComponentInChildren<WeekLeagueWindow>(true);
                showing = false;
            }
            instance.animator = instance.GetComponent<IElementAnimator>();
            if (instance.animator != null)
            {
                instance.animator.Init(false);
            }
        }

        public static void Show(float expGain, Action onHide)
        {
            if (showing) return;

            int currentPlace = LeaderboardWindow.GetWeekLeaguePlace();

            if (currentPlace < 0)
            {
                if (onHide != null) onHide();
                return;
            }

            var leagueList = LeaderboardWindow.GetWeekLeague();

            DataBaseManager.PlayerSnapshotWithPlaceAndDelta nextPlayer = null;

            float curentDeltaExp = 0;

            for (int i = 0; i < leagueList.Count; i++)
            {
                // Finds the entry one place ahead of the player and the player's own weekly delta;
                // because of the else, the player's entry is never also taken as nextPlayer.
                if (leagueList[i].Place == currentPlace - 1)
                {
                    nextPlayer = leagueList[i];
                }
                else if (leagueList[i].ID == GameCenterManager.PlayerID)
                {
                    curentDeltaExp = leagueList[i].DeltaExp;
                }
            }

            curentDeltaExp += expGain;

            // The window appears only when the new total beats the player directly ahead;
            // otherwise onHide runs at once so the caller's flow continues.
            if (nextPlayer == null || nextPlayer.DeltaExp >= curentDeltaExp)
            {
                if (onHide != null) onHide();
                return;
            }

            GenerateWindow();
            instance.ShowWindow(leagueList, curentDeltaExp, onHide);
            showing = true;
        }

        void ShowWindow(List<DataBaseManager.PlayerSnapshotWithPlaceAndDelta> leagueList, float newExp, Action onHide)
        {
            int nextIndex = -1, curentIndex = -1;

            List<LeaderboardPlayer> rowsList = new List<LeaderboardPlayer>();

            for (int i = 0; i < leagueList.Count; i++)
            {
                LeaderboardPlayer player;

                if (i == 0)
                {
                    player = baseRow;
                }
                else
                {
                    player = Instantiate(baseRow, content);
                }

                rowsList.Add(player);
                player.transform.SetSiblingIndex(i);
                // Rows are 70 units tall and laid out downwards from the top: row 0 sits at y -35,
                // row 1 at -105. The first row reuses baseRow, and the rest are clones placed
                // under content.
                player.transform.localPosition = new Vector3(0, -(i + 0.5f) * 70, 0);

                if (leagueList[i].ID == GameCenterManager.PlayerID)
                {
                    player.Show(leagueList[i].Place, (int)newExp, leagueList[i], playerFieldColor, playerBorder);
                    playerRow = player;
                    curentIndex = i;
                }
                else
                {
                    player.Show(leagueList[i].Place, leagueList[i].DeltaExp, leagueList[i], defaultFieldColor);

                    // nextIndex becomes the first other row, in list order, whose delta is below
                    // the player's new total; the player's row moves into that slot.
                    if (nextIndex < 0 && leagueList[i].DeltaExp < newExp)
                    {
                        nextIndex = i;
                    }
                }
            }

            // The move animation waits until the animator reports that the window is shown.
            animator.OnShow = () =>
            {
                StartAnimation(rowsList, curentIndex, nextIndex, onHide);
            };

            animator.Show();
        }

        void StartAnimation(List<LeaderboardPlayer> rowsList, int currentIndex, int nextIndex, Action onHide)
        {
            var seq = DOTween.Sequence();

            seq
                .AppendInterval(1f)
                .Append(playerRow.transform.DOScale(1.1f, 0.5f));

            // Move duration in seconds equals the number of rows passed, clamped to 1..2.5: moving
            // from row 7 to row 3 gives 4, clamped to 2.5.
            float lerpTime = currentIndex - nextIndex;

            if (lerpTime > 2.5f) lerpTime = 2.5f;
            else if (lerpTime < 1f) lerpTime = 1f;

            seq.Append(playerRow.transform.DOLocalMove(rowsList[nextIndex].transform.localPosition, lerpTime).OnComplete(() =>
             {
                 RefreshPlaces(rowsList, currentIndex, nextIndex);
             }));

            // Each overtaken row slides down one row height at the same time as the player's move.
            for (int i = nextIndex; i < currentIndex; i++)
            {
                if (rowsList[i] == playerRow) continue;

                seq.Join(rowsList[i].transform.DOLocalMoveY(rowsList[i].transform.localPosition.y - 70, lerpTime));
            }

            // SetUpdate(true) makes the sequence an independent update, so it runs regardless of
            // Time.timeScale.
            seq
                .Append(playerRow.transform.DOScale(1f, 0.5f))
                .AppendInterval(1)
                .OnComplete(() =>
            {
                if (onHide != null) onHide();
            })
                .SetUpdate(true);
        }


        void Update()
        {
            if (playerRow != null)
            {
                // Retried each frame until the viewport reports a positive height.
                if (viewportHeight <= 0)
                {
                    viewportHeight = viewport.rect.height / 2;
                }

                // Keeps the player's row vertically centred. With a half viewport height of 200
                // and a row at y -595, content scrolls to 395; rows near the top give negative
                // values, which are clamped to 0.
                var scroll = -(playerRow.transform.localPosition.y + viewportHeight);

                if (scroll < 0)
                {
                    scroll = 0;
                }

                content.anchoredPosition = new Vector3(0, scroll);
            }
        }

        private void RefreshPlaces(List<LeaderboardPlayer> rowsList, int currentIndex, int nextIndex)
        {
            // The player takes place nextIndex + 1 and each overtaken row drops by one. With
            // nextIndex 3 and currentIndex 7, the player becomes 4 and rows 3..6 become places
            // 5..8.
            playerRow.SetPlace(nextIndex + 1);

            for (int i = nextIndex; i < currentIndex; i++)
            {
                rowsList[i].SetPlace(i + 2);
            }
        }

        void OnDestroy()
        {
            // Allows a later Show once this window is gone.
            showing = false;
        }
    }
}
