/*
 * Converts objects to and from DataContractSerializer XML text, with the static type argument T as
 * the root contract in both directions; the obsolete attribute with error set makes any reference
 * fail to compile.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Utils.Serialization
{
    [Obsolete("Not used anymore. Use NSerializer.DC instead if possible", true)]
    internal static class NDCSerialization
    {
        public static string Serialize<T>(T objToSerialize)
        {
            using (var stream = new MemoryStream())
            {
                try
                {
                    // The serializer is built for typeof(T) rather than the runtime type, so a
                    // derived instance must be a known type of T or WriteObject throws.
                    var ser = new DataContractSerializer(typeof(T));
                    ser.WriteObject(stream, objToSerialize);

                    return stream.StreamToStr();
                }
                finally
                {
                    stream.Close();
                }
            }
        }

        public static T Deserialize<T>(string serializedObject)
        {
            var quotas = new XmlDictionaryReaderQuotas();

            // Every quota is raised to int.MaxValue, so large arrays, long strings, deep nesting
            // and long names do not hit the reader's limits.
            quotas.MaxArrayLength = int.MaxValue;
            quotas.MaxBytesPerRead = int.MaxValue;
            quotas.MaxDepth = int.MaxValue;
            quotas.MaxNameTableCharCount = int.MaxValue;
            quotas.MaxStringContentLength = int.MaxValue;

            using (var ms = serializedObject.StrToStream())
            {
                using (var reader = XmlDictionaryReader.CreateTextReader(ms, quotas))
                {
                    try
                    {
                        var ser = new DataContractSerializer(typeof(T));
                        // With verifyObjectName true, ReadObject throws when the root element does
                        // not match the contract name and namespace of T.
                        return (T)ser.ReadObject(reader, true);
                    }
                    finally
                    {
                        reader.Close();
                        ms.Close();
                    }
                }
            }
        }
    }
}
