/*
 * The event that linked level elements hand to each other, and the contract every linked element
 * meets: a linker polls SendEvent on its senders, passes a sendable event to ReceiveEvent on its
 * receivers, then calls UseEvent on the senders.
 */
namespace RenraNix.Link
{
    public class MagicEvent
    {
        /// <summary>
        /// One of the MagicEventName values.
        /// </summary>
        public string eventName;
        public bool canSendEvent;
        /// <summary>
        /// Asks the linker that delivered the event to deactivate itself.
        /// </summary>
        public bool needDesactivated;
    }

    public interface ILinkedObject
    {
        MagicEvent SendEvent();

        void UseEvent();

        void ReceiveEvent(MagicEvent magicEvent);

        void Connect(ILinkedObject receiverLinkedObject);
    }
}
