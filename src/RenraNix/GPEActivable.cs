/*
 * Abstract base with empty virtual activate and deactivate hooks and no dependencies to link, so
 * subclasses override only the hooks they need.
 */
using RenraNix.Link;
using UnityEngine;

namespace RenraNix
{
    public abstract class GPEActivable : MagicBehavior, IActivable
    {
        public virtual void OnActivate(string[] eventName)
        {

        }
        public virtual void OnDeactivate(string[] eventName)
        {

        }

        protected override void LinkAllDependencies()
        {
            
        }
    }

}
