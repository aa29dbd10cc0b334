// Stand-in for I2 localization (I2.Loc), which no package registry serves: the term attribute and
// a Localize component that holds the term it shows. No translation tables are loaded.
using System;
using UnityEngine;

namespace I2.Loc
{
    public class I2TermAttribute : Attribute { }

    public class Localize : MonoBehaviour
    {
        public string Term { get; set; }
    }
}
