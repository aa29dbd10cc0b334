/*
 * Base for trigger components that keeps a reference to the linker they are attached to and offers
 * an overridable awake hook. SetLink ignores null, so once a linker is stored it can only be
 * replaced by another linker, never cleared.
 */
using RenraNix.Link;
using UnityEngine;

namespace RenraNix
{
    public abstract class GPETrigger : MagicBehavior, IOnAwake
    {
        [Space]
        GPELinker link; //The GPELinker obj which who this link is attached

        protected override void LinkAllDependencies()
        {
            
        }

        public virtual void OnAwake() 
        {
            
        }

        public void OnObjectToAddChange()
        {

        }

        public GPELinker GetLink()
        {
            return link;
        }

        public void SetLink(GPELinker linker)
        {
            if (linker != null)
            {
                link = linker;
            }
        }
        public void OnDrawGizmosSelected()
        {
            
        }       

    }
}
