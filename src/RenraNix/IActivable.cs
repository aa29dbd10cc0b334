/*
 * Contract for objects that are switched on or off and receive an array of event names with each
 * call.
 */
namespace RenraNix
{
    public interface IActivable
    {
        void OnActivate(string[] eventName);

        void OnDeactivate(string[] eventName);
    }
}
