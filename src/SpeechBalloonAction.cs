/*
 * Starts the speech balloon on the caller's controller and stops it after stopAfter seconds when
 * that is set. The caller must be a MagicBehavior whose controller has a SpeechBalloonTrigger.
 */
using Magic;
using RenraNix;
using Magic.Helpers;
using UnityEngine;

public class SpeechBalloonAction : GameAction
{
    public float stopAfter = -1f;

    public override void Action(MonoBehaviour actionCaller)
    {
        if (actionCaller is MagicBehavior mb)
        {
            if (mb.controller.TryGetSpecificBehavior(out SpeechBalloonTrigger sbt))
            {
                sbt.AffectiveActivate();
                // With 0, StopSpeech runs right after activation; with the default -1 the balloon
                // is not stopped by this action.
                if (stopAfter > 0)
                    MagicUtility.RunAfter(sbt.StopSpeech, stopAfter);
                else if (stopAfter == 0)
                    sbt.StopSpeech();

            }
        }
    }
}
