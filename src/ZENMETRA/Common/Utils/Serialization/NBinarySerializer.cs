/*
 * Wraps a BinaryFormatter whose binder is this same object, so type names written to and read from
 * a stream pass through BindToName and BindToType. Each public method forwards to the formatter
 * and rethrows any failure as a plain Exception, with the original kept as the inner exception.
 * The class is marked obsolete with error set, so any reference to it fails to compile.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using static ZENMETRA.Common.Utils.Serialization.Legacy.NToolkit;

namespace ZENMETRA.Common.Utils.Serialization
{
    [Obsolete("Not used anymore. Use NSerializer.Binary instead if possible", true)]
    internal class NBinarySerializer : SerializationBinder
    {
        private BinaryFormatter formatter;
        
        public NBinarySerializer()
        {
            this.formatter = new BinaryFormatter
            {
                Binder = this
            };
        }

        public object Deserialize(Stream serializationStream)
        {
            try
            {
                return formatter.Deserialize(serializationStream);
            }
            catch (Exception ex)
            {
                throw new Exception("Object could not be deserialized with default binary formatter", ex);
            }
        }

        public object DeserializeObject(byte[] data)
        {
            using (var sourceStream = new MemoryStream(data))
            {
                try
                {
                    return formatter.Deserialize(sourceStream);
                }
                catch (Exception ex)
                {
                    throw new Exception("Object could not be deserialized with default binary formatter", ex);
                }
            }
        }

        public void Serialize(Stream serializationStream, object entity)
        {
            try
            {
                formatter.Serialize(serializationStream, entity);
            }
            catch (Exception ex)
            {
                throw new Exception("Object could not be serialized with default binary formatter", ex);
            }
        }

        public byte[] SerializeObject(object entity)
        {
            using (var ms = new MemoryStream())
            {
                try
                {
                    formatter.Serialize(ms, entity);
                    // ToArray runs inside the try and before the stream is disposed, so the
                    // returned bytes hold the complete output.
                    return ms.ToArray();
                }
                catch (Exception ex)
                {
                    throw new Exception("Object could not be serialized with default binary formatter", ex);
                }
            }
        }

        public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            typeName = null;

            if (serializedType == null)
            {
                return;
            }

            if (serializedType.BaseType != null)
            {
                foreach (var serializableType in Serializer.BaseSerilizableTypes)
                {
                    if (serializableType.IsAssignableFrom(serializedType))
                    {
                        // A type assignable to any entry of BaseSerilizableTypes, including a
                        // listed type itself, is recorded under its direct base type, so reading
                        // the stream back creates an instance of that base type rather than of the
                        // derived one.
                        assemblyName = serializedType.BaseType.Assembly.FullName;
                        typeName = serializedType.BaseType.FullName;

                        return;
                    }
                }
            }

            // For any other type the base binder leaves both names null, and the formatter then
            // writes the type's own names.
            base.BindToName(serializedType, out assemblyName, out typeName);
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Joins the parts into an assembly-qualified name, e.g. type "A.B" in assembly "C"
            // gives "A.B, C"; Type.GetType returns null when it cannot resolve that name.
            return System.Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
        }
    }
}
