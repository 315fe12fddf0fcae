/*
 * Wrappers that hold one setting in the form the registry stores, as bytes, a 32-bit integer or a
 * string, and convert it to and from the caller's type. SetValue turns an incoming object into
 * that raw form, GetValue turns it back into a requested type, and RawValue gives the stored form
 * directly for writing. The string wrapper converts through TypeDescriptor converters in the
 * invariant culture, and the integer wrapper through Convert. The binary wrapper uses SOAP
 * serialization unless the type is Byte[].
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Security.Permissions;
using System.IO;

namespace Allador.Windows
{
    [Serializable]
    public abstract class CSettingsValue : ICloneable
    {
        abstract public Object GetValue(Type t);

        abstract public Object RawValue { get; set; }

        abstract public void SetValue(Object v);

        abstract public Object Clone();
    }

    [Serializable]
    internal class CSettingsValueBinary : CSettingsValue
    {
        /// <summary>
        /// Holds either a SOAP-serialized object or bytes stored as given; it is null until set
        /// when created by CSettingsProviderBase.
        /// </summary>
        Byte[] m_RawValue;

        public CSettingsValueBinary(Byte[] v)
        {
            m_RawValue = v;
        }

        public override Object RawValue
        {
            get { return m_RawValue; }
            set { m_RawValue = (Byte[])value; }
        }

        /// <summary>
        /// The clone shares the same byte array as the original.
        /// </summary>
        public override Object Clone()
        {
            return new CSettingsValueBinary(this.m_RawValue);
        }

        public override Object GetValue(Type t)
        {
            Object v = null;
            MemoryStream s = null;

            // Byte[] is returned as stored, so data written through SetBytes reads back without
            // deserialization.
            if (t == typeof(Byte[]))
            {
                v = m_RawValue;
            }
            else
            {
                // Deserialize the CSettingsValueBinary to the given Type
                s = new MemoryStream(m_RawValue);
                SoapFormatter sp = new SoapFormatter();
                // A binder built from the requested type is set before the SOAP payload is
                // deserialized, and Convert.ChangeType then returns the result as t.
                sp.Binder = new CSettingsSerializationBinder(t);
                v = Convert.ChangeType(sp.Deserialize(s), t);
            }

            return v;
        }

        public override void SetValue(Object v)
        {
            MemoryStream s = null;

            // Byte[] values are stored as they are; any other value must be serializable by the
            // SoapFormatter.
            if (v.GetType() == typeof(Byte[]))
            {
                m_RawValue = (Byte[])v;
            }
            else
            {
                s = new MemoryStream();
                SoapFormatter sp = new SoapFormatter();
                sp.Serialize(s, v);

                m_RawValue = s.ToArray();
            }
        }

        #region ISerializable Members
        // Special serialization constructor
        protected CSettingsValueBinary(SerializationInfo info,
            StreamingContext context)
        {
            // Reset the member fields from the serialized info
            m_RawValue = (Byte[])info.GetValue("RawValue", typeof(Byte[]));
        }

        // Method called to serialize the object
        [SecurityPermissionAttribute(SecurityAction.Demand,
        SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info,
            StreamingContext context)
        {
            // Serialize the member fields
            info.AddValue("RawValue", m_RawValue, typeof(Byte[]));
        }

        #endregion
    }

    [Serializable]
    internal class CSettingsValueInt32 : CSettingsValue
    {
        Int32 m_RawValue;

        public CSettingsValueInt32(Int32 v)
        {
            m_RawValue = v;
        }


        public override Object RawValue
        {
            get { return m_RawValue; }
            set { m_RawValue = (Int32)value; }
        }

        public override Object Clone()
        {
            return new CSettingsValueInt32(this.m_RawValue);
        }

        /// <summary>
        /// Convert.ChangeType turns the integer into the requested type, e.g. 1 into true for
        /// Boolean or 640 into 640.0 for Double.
        /// </summary>
        public override Object GetValue(Type t)
        {
            return Convert.ChangeType(m_RawValue, t);
        }

        public override void SetValue(Object v)
        {
            // Accepts anything Convert.ToInt32 accepts, e.g. true becomes 1 and the string "42"
            // becomes 42.
            this.m_RawValue = Convert.ToInt32(v);
        }

        #region ISerializable Members
        // Special serialization constructor
        protected CSettingsValueInt32(SerializationInfo info,
            StreamingContext context)
        {
            // Reset the member fields from the serialized info
            m_RawValue = info.GetInt32("RawValue");
        }

        // Method called to serialize the object
        [SecurityPermissionAttribute(SecurityAction.Demand,
        SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info,
            StreamingContext context)
        {
            // Serialize the member fields
            info.AddValue("RawValue", m_RawValue);
        }

        #endregion
    }

    [Serializable]
    internal class CSettingsValueString : CSettingsValue
    {
        String m_RawValue;

        public CSettingsValueString(String v)
        {
            m_RawValue = v;
        }

        public override Object RawValue
        {
            get { return m_RawValue; }
            set { m_RawValue = (String)value; }
        }

        public override Object Clone()
        {
            return new CSettingsValueString(this.m_RawValue);
        }

        public override Object GetValue(Type t)
        {
            // Parses in the invariant culture, so a stored "1.5" reads as 1.5 whatever the user's
            // locale is. The stored text must match the converter format for t.
            return TypeDescriptor.GetConverter(t).ConvertFromInvariantString(m_RawValue);
        }

        public override void SetValue(Object v)
        {
            // The converter is looked up from the value instance, and invariant formatting keeps
            // the stored text independent of the current culture.
            m_RawValue = TypeDescriptor.GetConverter(v).ConvertToInvariantString(v);
        }

        #region ISerializable Members
        // Special serialization constructor
        protected CSettingsValueString(SerializationInfo info,
            StreamingContext context)
        {
            // Reset the member fields from the serialized info
            m_RawValue = info.GetString("RawValue");
        }

        // Method called to serialize the object
        [SecurityPermissionAttribute(SecurityAction.Demand,
        SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info,
            StreamingContext context)
        {
            // Serialize the member fields
            info.AddValue("RawValue", m_RawValue);
        }

        #endregion
    }
}
