using System;
using System.Runtime.Serialization;

namespace Allador.Windows
{
    /// <summary>
    /// Lets a formatter create only the types a stored setting is expected to hold: the expected types
    /// and the other types of their own assembly (unless it is the framework's), primitives, enums,
    /// strings, and arrays and generic collections of these.
    /// </summary>
    internal sealed class CSettingsSerializationBinder : SerializationBinder
    {
        private Type[] m_ExpectedTypes;

        public CSettingsSerializationBinder(params Type[] expectedTypes)
        {
            m_ExpectedTypes = expectedTypes;
        }

        public override Type BindToType(String assemblyName, String typeName)
        {
            Type t = Type.GetType(typeName + ", " + assemblyName, true);
            if (!IsExpected(t))
            {
                throw new SerializationException("A stored setting may not hold the type " + t.FullName + ".");
            }
            return t;
        }

        private Boolean IsExpected(Type t)
        {
            if (t.IsArray)
            {
                return IsExpected(t.GetElementType());
            }
            if (t.IsGenericType && t.Namespace == "System.Collections.Generic")
            {
                return Array.TrueForAll(t.GetGenericArguments(), IsExpected);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(String) ||
                   Array.Exists(m_ExpectedTypes, e => e == t || (e.Assembly == t.Assembly &&
                       e.Assembly != typeof(Object).Assembly && !e.Assembly.GlobalAssemblyCache));
        }
    }
}
