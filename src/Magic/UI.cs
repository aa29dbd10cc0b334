/*
 * The game's interface pieces. A UIModule is a panel shown or hidden as a whole. The dialog box
 * shows one line of a dialog at a time: it moves on when the player confirms, or by itself after
 * a while when no confirmation is needed. A speech balloon does the same above a character and
 * tells its owner when a line is shown. The fade manager darkens and clears the screen.
 */
using System;
using System.Collections.Generic;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

namespace Magic.UI
{
    public class UIParams : SingletonScriptableObject<UIParams>
    {
        public float defaultFadeDurationTransition = 0.5f;
        /// <summary>
        /// How long a line stays when nobody has to confirm it.
        /// </summary>
        public float lineDuration = 2f;
    }

    public class UIModule : MonoBehaviour
    {
        public bool IsDisplay => gameObject.activeSelf;

        public virtual void DisplayUI(bool instant = true)
        {
            gameObject.SetActive(true);
        }

        public virtual void HideUI(bool instant = true)
        {
            gameObject.SetActive(false);
        }
    }

    public class DialogManagerUI : SingletonNoEdit<DialogManagerUI>
    {
        public MagicAsset speechBallonStoryTextPrefab;
        List<string> lines;
        int lineIndex = -1;
        bool needConfirmation;
        float lineTimer;

        public string CurrentLine => IsDialogActive() ? lines[lineIndex] : null;
        public Transform Anchor { get; private set; }

        public bool IsDialogActive()
        {
            return lineIndex >= 0;
        }

        /// <summary>
        /// Shows the first line at the anchor; maxLines -1 shows every line.
        /// </summary>
        public void LaunchDialog(List<string> dialogLines, bool needConfirmation, int maxLines, Transform anchor)
        {
            if (dialogLines == null || dialogLines.Count == 0)
            {
                MagicDebug.DebugLogError("Dialog launched without lines", anchor);
                return;
            }
            lines = maxLines < 0 ? dialogLines : dialogLines.GetRange(0, Math.Min(maxLines, dialogLines.Count));
            this.needConfirmation = needConfirmation;
            Anchor = anchor;
            ShowLine(0);
        }

        /// <summary>
        /// The player's confirmation: the next line, or the end after the last one.
        /// </summary>
        public void NextLine()
        {
            if (!IsDialogActive())
                return;
            if (lineIndex + 1 < lines.Count)
                ShowLine(lineIndex + 1);
            else
                EndOfDialog();
        }

        public void EndOfDialog()
        {
            lineIndex = -1;
            Anchor = null;
            Debug.Log("[dialog] end");
        }

        void ShowLine(int index)
        {
            lineIndex = index;
            lineTimer = SingletonScriptableObject<UIParams>.Instance.lineDuration;
            Debug.Log("[dialog] " + (Anchor ? Anchor.name : "") + ": " + lines[index]);
        }

        void Update()
        {
            if (IsDialogActive() && !needConfirmation)
            {
                lineTimer -= Time.deltaTime;
                if (lineTimer <= 0)
                    NextLine();
            }
        }
    }

    /// <summary>
    /// A balloon waiting for input shows its line, says it is done, and waits for
    /// InputNextWasDoneFromOutside. A balloon that does not wait moves on alone and says it is
    /// done, and that the dialog ended, after its last line.
    /// </summary>
    public class SpeechBalloonDialogTextUI : UIModule
    {
        public Action onDialogEnd;
        public event Action ToDoOnDialogDone;
        public bool InputNextWasDoneFromOutside { get; set; }
        public string CurrentLine { get; private set; }

        List<string> lines;
        int lineIndex;
        bool waitInput;
        bool lineShown;
        float lineTimer;

        public void Init(List<string> dialogLines, bool waitInputForNext = true)
        {
            ToDoOnDialogDone = null;
            InputNextWasDoneFromOutside = false;
            lines = dialogLines ?? new List<string>();
            waitInput = waitInputForNext;
            DisplayUI();
            ShowLine(0);
        }

        void ShowLine(int index)
        {
            lineIndex = index;
            lineShown = false;
            lineTimer = SingletonScriptableObject<UIParams>.Instance.lineDuration;
            CurrentLine = index < lines.Count ? lines[index] : null;
            Debug.Log("[balloon] " + CurrentLine);
        }

        void Update()
        {
            if (lines == null)
                return;
            if (InputNextWasDoneFromOutside)
            {
                InputNextWasDoneFromOutside = false;
                ShowLine(lineIndex + 1);
                return;
            }
            if (waitInput)
            {
                if (!lineShown)
                {
                    lineShown = true;
                    ToDoOnDialogDone?.Invoke();
                }
                return;
            }
            lineTimer -= Time.deltaTime;
            if (lineTimer > 0)
                return;
            if (lineIndex + 1 < lines.Count)
                ShowLine(lineIndex + 1);
            else
            {
                lines = null;
                ToDoOnDialogDone?.Invoke();
                onDialogEnd?.Invoke();
            }
        }
    }

    public class FadeTransitionManager : SingletonMagic<FadeTransitionManager>
    {
        /// <summary>
        /// 0 is a clear screen, 1 a black one.
        /// </summary>
        public float alpha;

        /// <summary>
        /// Darkens the screen over duration seconds (-1: the UIParams default) and then calls onDone.
        /// </summary>
        public void DoFadeOut(int layer, Action onDone, float duration)
        {
            StartCoroutine(Fade(1, onDone, duration));
        }

        public void DoFadeIn(int layer, Action onDone, float duration)
        {
            StartCoroutine(Fade(0, onDone, duration));
        }

        System.Collections.IEnumerator Fade(float target, Action onDone, float duration)
        {
            if (duration < 0)
                duration = SingletonScriptableObject<UIParams>.Instance.defaultFadeDurationTransition;
            float start = alpha;
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                alpha = Mathf.Lerp(start, target, t / duration);
                yield return null;
            }
            alpha = target;
            onDone?.Invoke();
        }
    }
}
