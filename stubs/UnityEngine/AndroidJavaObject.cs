// Stand-in for the Unity engine's AndroidJavaObject: no Java here; static fields come from a table the host may fill.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // "class.FIELD" -> value, e.g. "android.os.Build.MODEL". Host/test API, not Unity.
        public static readonly Dictionary<string, object> StaticFields = new Dictionary<string, object>();

        protected readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
        }

        // The configured value when it has the right type, else default(T); never throws.
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            object value;
            lock (StaticFields)
            {
                if (StaticFields.TryGetValue(m_ClassName + "." + fieldName, out value) && value is FieldType)
                    return (FieldType)value;
            }
            return default(FieldType);
        }

        public void Dispose() { }
    }
}
