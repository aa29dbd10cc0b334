/*
 * Trigger zone whose link hooks pass the linker to the base SetLink, or pass null when the link is
 * removed. It sends no event of its own and ignores events it receives. IsEnable reports whether
 * the object is active in the hierarchy.
 */
using RenraNix.Link;
using UnityEngine;

namespace RenraNix
{
    public class GPEPresurePlate : GPETriggerZone
    {
        public IActivable onPress;
        public IActivable onRelease;

        public void OnAttachToLink(GPELinker linkRef)
        {
            SetLink(linkRef);
        }

        public void OnLinkRemove()
        {
            // SetLink ignores null, so the stored linker stays in place.
            SetLink(null);
        }

        public MagicEvent SendEvent()
        {
            return null;
        }


        public void ReceiveEvent(MagicEvent receiveEvent)
        {
            
        }

        public bool IsEnable()
        {
            return gameObject.activeInHierarchy;
        }
    }
}
