/*
 * Wraps DataContractSerializer behind the common serialization contract, but only the generic
 * Serialize and Deserialize overloads work; the object-typed overloads throw. Each call builds a
 * fresh DataContractSerializer for the generic type argument, so the compile-time type, not the
 * runtime type, defines the contract.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Utils.Serialization.DataContract
{
  internal class NDataContractSerialization :
    NSerializationBase<NDataContractSerialization>
  {
    /// <summary>
    /// Generic Method 
    /// ( Verilen objeyi Generic yapar (T), 
    /// DataContractSerializer ile serialize eder)
    /// serializer or formatle ilgili herhangi bir rutinin 
    /// uygulanmasi durumunda reimplement edilebilir
    /// </summary>
    public override string Serialize<TObjectType>(TObjectType objToSerialize)
    {
      if (objToSerialize.NotAssigned())
      {
        // A null object serializes to string.Empty.
        return string.Empty;
      }
      DataContractSerializer ser = new DataContractSerializer(typeof(TObjectType));

      using (MemoryStream stm = new MemoryStream())
      {
        ser.WriteObject(stm, objToSerialize);
        // WriteObject leaves the position at the end, so the stream is rewound to its start here.
        stm.Position = 0;
        return stm.StreamToStr();
      }
    }

    public override string Serialize(object objToSerialize)
    {
      // Callers must use the generic overload, since the contract type comes from the type
      // argument.
      throw new MethodAccessException(
        string.Format("{0} sınıfı için Generic tipli Serialize metodu kullanılmalıdır.",
        this.GetType().Name));
    }

    public override ReturnType Deserialize<ReturnType>(string streamedObj)
    {
      if (streamedObj.NotAssigned())
      {
        return default(ReturnType);
      }

      using (MemoryStream memStream = streamedObj.StrToStream())
      {
        // Every reader quota is raised to Int32.MaxValue so that large arrays, long strings and
        // deep nesting are not rejected by the default limits.
        XmlDictionaryReaderQuotas quotas = new XmlDictionaryReaderQuotas()
        {
          MaxArrayLength = Int32.MaxValue,
          MaxBytesPerRead = Int32.MaxValue,
          MaxDepth = Int32.MaxValue,
          MaxNameTableCharCount = Int32.MaxValue,
          MaxStringContentLength = Int32.MaxValue,
        };
        using (var reader = XmlDictionaryReader.CreateTextReader(memStream,
          quotas))
        {
          try
          {
            DataContractSerializer serializer =
              new DataContractSerializer(typeof(ReturnType));

            // verifyObjectName true makes ReadObject throw when the root element does not match
            // the data contract name of ReturnType.
            return (ReturnType)serializer.ReadObject(reader, true);
          }
          finally
          {
            reader.Close();
            memStream.Close();
          }
        }
      }
    }

    /// <summary>
    /// These overloads always throw, so they are hidden from designers and IntelliSense.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override object Deserialize(string streamedObj)
    {
      throw new NotSupportedException();
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public override object Deserialize(string streamedObj, Type instanceType)
    {
      throw new NotSupportedException();
    }
  }
}
