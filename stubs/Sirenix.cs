// Stand-in for the Odin inspector (Sirenix.OdinInspector, Sirenix.Serialization), which no package
// registry serves: the inspector attributes and the serialized behaviour base the scripts use.
// There is no editor and no serializer here.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class BoxGroupAttribute : Attribute { public BoxGroupAttribute(string group) { } }
    public class TableColumnWidthAttribute : Attribute { public TableColumnWidthAttribute(int width) { } }
    public class SerializedMonoBehaviour : MonoBehaviour { }
}

namespace Sirenix.Serialization
{
    public enum DataFormat
    {
        Binary,
        JSON,
        Nodes
    }

    public interface IOverridesSerializationFormat
    {
        DataFormat GetFormatToSerializeAs(bool isPlayer);
    }
}
