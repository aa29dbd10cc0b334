/*
 * Starts the speech balloon on the caller's controller and stops it after stopAfter seconds. The
 * caller must be a MagicBehavior whose controller has a SpeechBalloonTrigger.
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
                // With 0 or the default -1, StopSpeech runs right after activation.
                if (stopAfter > 0)
                    MagicUtility.RunAfter(sbt.StopSpeech, stopAfter);
                else
                    sbt.StopSpeech();

            }
        }
    }
}
