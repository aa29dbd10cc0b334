/*
 * When an activation event arrives, sets one named animator parameter to a configured value, or
 * fires it as a trigger, depending on parameterType. It never sends events of its own.
 */
using UnityEngine;
using RenraNix.Link;

namespace RenraNix
{
    public class ChangeAnimatorParamOnTrigger : GPETrigger, ILinkedObject
    {
        public enum ParamType { Float, Int, Bool, Trigger }

        public Animator animator;
        public ParamType parameterType = ParamType.Float;
        public string paramName;
        public float floatParam;
        public int intParam;
        public bool boolParam;

        public void Connect(ILinkedObject receiverLinkedObject)
        {

        }

        public void ReceiveEvent(MagicEvent magicEvent)
        {
            if (magicEvent == null)
                return;

            if (magicEvent.eventName == MagicEventName.activableEvent)
            {
                // The parameter is looked up by the hash of paramName, so the name must match the
                // animator's parameter name exactly.
                int paramToUse = Animator.StringToHash(paramName);

                switch (parameterType)
                {
                    case ParamType.Float:
                        animator.SetFloat(paramToUse, floatParam);
                        break;
                    case ParamType.Int:
                        animator.SetInteger(paramToUse, intParam);
                        break;
                    case ParamType.Bool:
                        animator.SetBool(paramToUse, boolParam);
                        break;
                    case ParamType.Trigger:
                        // Trigger mode ignores all three value fields.
                        animator.SetTrigger(paramToUse);
                        break;
                }
            }
        }

        public MagicEvent SendEvent()
        {
            return null;
        }

        public void UseEvent()
        {
           
        }
    }
}
