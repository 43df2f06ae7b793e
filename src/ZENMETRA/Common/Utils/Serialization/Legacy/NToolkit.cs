/*
 * Groups older static helpers for binary, XML and JSON serialization under NToolkit.Serializer.
 * The binary helpers route streams, byte arrays and files through NBinarySerializer; the byte and
 * file overloads only open a stream and delegate to the stream overload. The XML helpers build an
 * XmlSerializer per call from either the runtime type or the type argument and convert text with
 * UTF-8. The nested JSON class builds fresh Json.NET settings on every call and can switch type
 * names on per call. A registry of base serializable types rejects duplicates.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using ZENMETRA.Common.Utils.Serialization;

namespace ZENMETRA.Common.Utils.Serialization.Legacy
{
  sealed class NToolkit
  {
    public static class Serializer
    {
      public enum SerializationVersion
      {
        BINARY,
        XML,
      }

      internal static readonly List<Type> BaseSerilizableTypes;

      static Serializer()
      {
        BaseSerilizableTypes = new List<Type>();
      }

      public static void AddBaseSerializableType(Type t)
      {
        // Contains uses Type equality, so registering the same Type twice leaves one entry.
        if (!BaseSerilizableTypes.Contains(t))
        {
          BaseSerilizableTypes.Add(t);
        }
      }

      /// <summary>
      /// DataContractSerializer'ýn handle edemediði objeleri handle etmek için
      /// BinarySerializer Kullanýlmaktadýr.
      /// </summary>
      [Obsolete("Use NSerializer.Binary Instead")]
      public static void BinarySerializeEntity<T>(T entity, Stream stream)
      {
        NBinarySerializer binSerializer = new NBinarySerializer();
        binSerializer.Serialize(stream, entity);
      }

      /// <summary>
      /// DataContractSerializer'ýn handle edemediði objeleri handle etmek için
      /// BinarySerializer Kullanýlmaktadýr.
      /// </summary>
      [Obsolete("Use NSerializer.Binary Instead")]
      public static byte[] BinarySerializeEntity<T>(T entity)
      {
        using (MemoryStream memStream = new MemoryStream())
        {
          BinarySerializeEntity(entity, memStream);
          // ToArray copies the whole written content regardless of position.
          memStream.Seek(0, SeekOrigin.Begin);
          byte[] data = memStream.ToArray();
          memStream.Close();

          return data;
        }
      }

      /// <summary>
      /// DataContractSerializer'ýn handle edemediði objeleri handle etmek için
      /// BinarySerializer Kullanýlmaktadýr.
      /// </summary>
      [Obsolete("Use NSerializer.Binary Instead")]
      public static void BinarySerializeEntity<T>(T entity, string fileLocation)
      {
        // FileMode.Create overwrites an existing file or creates a missing one; the directory must
        // already exist.
        using (FileStream fStream = new FileStream(fileLocation,
          FileMode.Create, FileAccess.Write))
        {
          BinarySerializeEntity(entity, fStream);
          fStream.Close();
        }
      }

      /// <summary>
      /// DataContractSerializer'ýn handle edemediði objeleri handle etmek için
      /// BinarySerializer Kullanýlmaktadýr.
      /// </summary>
      [Obsolete("Use NSerializer.Binary Instead")]
      public static T BinaryDeserializeEntity<T>(Stream stream)
      {
        NBinarySerializer binSerializer = new NBinarySerializer();
        return (T)binSerializer.Deserialize(stream);
      }

      /// <summary>
      /// DataContractSerializer'ýn handle edemediði objeleri handle etmek için
      /// BinarySerializer Kullanýlmaktadýr.
      /// </summary>
      [Obsolete("Use NSerializer.Binary Instead")]
      public static T BinaryDeserializeEntity<T>(byte[] data)
      {
        using (MemoryStream memStream = new MemoryStream())
        {
          // The bytes are copied into a new stream and rewound so deserialization starts at byte
          // 0.
          memStream.Write(data, 0, data.Length);
          memStream.Seek(0, SeekOrigin.Begin);
          T res = BinaryDeserializeEntity<T>(memStream);
          memStream.Close();

          return res;
        }
      }

      /// <summary>
      /// DataContractSerializer'ýn handle edemediði objeleri handle etmek için
      /// BinarySerializer Kullanýlmaktadýr.
      /// </summary>
      [Obsolete("Use NSerializer.Binary Instead")]
      public static T BinaryDeserializeEntity<T>(string fileLocation)
      {
        // FileMode.Open throws FileNotFoundException when the file does not exist.
        using (FileStream fStream = new FileStream(fileLocation,
          FileMode.Open, FileAccess.Read))
        {
          T res = BinaryDeserializeEntity<T>(fStream);
          fStream.Close();
          return res;
        }
      }

      /// <summary>
      /// XML Serializer ile objeyi serialize eder,
      /// verilen Object için XML formatýna dönüþtürme
      /// </summary>
      public static string XmlSerialize(object entity)
      {
        using (MemoryStream stm = new MemoryStream())
        {
          // The serializer uses the runtime type, so derived instances serialize with their own
          // members, and a null entity throws on GetType.
          XmlSerializer ser = new XmlSerializer(entity.GetType());
          ser.Serialize(stm, entity);
          stm.Seek(0, SeekOrigin.Begin);
          // The whole stream is read back and decoded as UTF-8, the encoding XmlSerializer writes
          // to a stream by default.
          byte[] bytes = new byte[stm.Length];
          stm.Read(bytes, 0, (int)stm.Length);
          string res = Encoding.UTF8.GetString(bytes);
          stm.Close();
          return res;
        }
      }

      /// <summary>
      /// XML Serializer ile objeyi serialize eder,
      /// verilen conf dosyasý lokasyonunda kaydedilir
      /// </summary>
      public static void XmlSerialize<T>(string fileName, T entity)
      {
        using (FileStream fileStm = new FileStream(fileName,
          FileMode.Create, FileAccess.Write))
        {
          // This overload uses typeof(T), so the declared type, not the runtime type, sets the XML
          // root and members.
          XmlSerializer ser = new XmlSerializer(typeof(T));
          ser.Serialize(fileStm, entity);
        }
      }

      /// <summary>
      /// XML Serializer ile objeyi deserialize eder,
      /// </summary>
      public static T XmlDeserialize<T>(string xml)
      {
        // Both generic overloads delegate to the Type-based versions and cast the result to T.
        return (T)XmlDeserialize(typeof(T), xml);
      }

      /// <summary>
      /// XML Serializer ile objeyi deserialize eder,
      /// verilen string i XML formatýnda varsayar
      /// </summary>
      public static T XmlDeserialize<T>(Stream stream)
      {
        return (T)XmlDeserialize(typeof(T), stream);
      }

      /// <summary>
      /// XML Serializer ile objeyi deserialize eder,
      /// verilen inputStream'i XML formatýnda varsayar
      /// </summary>
      public static object XmlDeserialize(Type type, Stream stream)
      {
        XmlSerializer ser = new XmlSerializer(type);
        return ser.Deserialize(stream);
      }

      /// <summary>
      /// XML Serializer ile objeyi deserialize eder,
      /// verilen objeyi XML formatýnda varsayar
      /// </summary>
      public static object XmlDeserialize(Type type, string xml)
      {
        using (MemoryStream stm = new MemoryStream())
        {
          // The text is encoded as UTF-8 into a stream, rewound, and then parsed from its first
          // byte.
          byte[] bytes = Encoding.UTF8.GetBytes(xml);
          XmlSerializer ser = new XmlSerializer(type);
          stm.Write(bytes, 0, bytes.Length);
          stm.Seek(0, SeekOrigin.Begin);
          object res = ser.Deserialize(stm);
          stm.Close();
          return res;
        }
      }

      /// <summary>
      /// XML Serializer ile objeyi deserialize eder,
      /// OverRide edilmiþ Extratypes;verilen conf dosyasý
      /// lokasyonundan objeyi XML formatýnda deserialize eder
      /// </summary>
      public static object XmlDeserialize(Type type, Stream stream,
        Type[] extraTypes)
      {
        // extraTypes lists additional types the serializer may meet in polymorphic members, beyond
        // those reachable from type.
        XmlSerializer ser = new XmlSerializer(type, extraTypes);
        return ser.Deserialize(stream);
      }

      [Obsolete("Use NSerializer.JSON / JSONLight / JSONSimple Instead")]
      public static class JSON
      {
        public static string Serialize(object objToSerialize,
          bool typeNameHandling = false)
        {
          // These settings keep the default contract, so only public members are handled and dates
          // follow Json.NET defaults.
          var _JSSettings = new Newtonsoft.Json.JsonSerializerSettings();
          // With typeNameHandling false, nothing writes type names. With true, $type is added on
          // objects only.
          if (typeNameHandling)
          {
            _JSSettings.TypeNameHandling =
              Newtonsoft.Json.TypeNameHandling.Objects;
          }
          return Newtonsoft.Json.JsonConvert.SerializeObject(objToSerialize,
            _JSSettings);
        }

        public static T Deserialize<T>(string streamedObj,
          bool typeNameHandling = false)
        {
          var _JSSettings = new Newtonsoft.Json.JsonSerializerSettings();
          if (typeNameHandling)
          {
            _JSSettings.TypeNameHandling =
              Newtonsoft.Json.TypeNameHandling.Objects;
          }
          return Newtonsoft.Json.JsonConvert.
            DeserializeObject<T>(streamedObj, _JSSettings);
        }

        public static object Deserialize(string streamedObj,
          bool typeNameHandling = false)
        {
          var _JSSettings = new Newtonsoft.Json.JsonSerializerSettings();
          if (typeNameHandling)
          {
            _JSSettings.TypeNameHandling =
              Newtonsoft.Json.TypeNameHandling.Objects;
          }
          return Newtonsoft.Json.JsonConvert.DeserializeObject(streamedObj,
            _JSSettings);
        }
      }
    }
  }
}
