/*
 * Controller for level-piece objects that adds an editable description and an icon path string. It
 * exposes the path through IconPath and the icon choices from IconHandler, and LoadIcon returns no
 * sprite.
 */
using Magic;
using System.Collections.Generic;
using UnityEngine;

namespace RenraNix
{
    public class RenraNixController : MagicCustomController, IIconHandler
    {
        [TextArea(2, 5)]
        public string customControllerDescription;
        public string icon;
        public string IconPath
        {
            get
            {
                return icon;
            }
        }

        public List<string> GetAllPossibleIcons()
        {
            return IconHandler.GetAllPossibleIcons();
        }

        public Sprite LoadIcon()
        {
            return null;
        }
    }
}
