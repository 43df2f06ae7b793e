/*
 * Serializes objects to and from Newtonsoft BSON, writing type names for every value so
 * Deserialize can rebuild concrete types without an expected type. The configured JsonSerializer
 * is created once per class through the base GetSerializer and reused by every call.
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System.Runtime.Serialization.Formatters;
using ZENMETRA.Common.Utils.Extensions;
using System;

namespace ZENMETRA.Common.Utils.Serialization.BSON
{
  internal class NBSONSerialization :
    NSerializationBase<NBSONSerialization, JsonSerializer>
  {
    /// <summary>
    /// Serializer'ýn startup handling
    /// </summary>
    protected override JsonSerializer CreateSerializer()
    {
      var dataSerializer = new JsonSerializer();
      dataSerializer.TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple;
      // TypeNameHandling.All embeds type metadata on every object and collection. The Simple
      // assembly style omits version and key details from those names.
      dataSerializer.TypeNameHandling = TypeNameHandling.All;

      return dataSerializer;
    }

    public override string Serialize<TObjectType>(TObjectType objToSerialize)
    {
      return Serialize((object)objToSerialize);
    }

    public override string Serialize(object objToSerialize)
    {
      using (var memStream = new System.IO.MemoryStream())
      {
        BsonWriter bsonWrtr = new BsonWriter(
          memStream);

        GetSerializer().Serialize(bsonWrtr, objToSerialize);
        // Flush pushes the writer's buffered data into memStream before the stream is converted to
        // a string.
        bsonWrtr.Flush();

        return memStream.StreamToStr();
      }
    }

    public override ReturnType Deserialize<ReturnType>(string streamedObj)
    {
      return (ReturnType)Deserialize(streamedObj);
    }

    public override object Deserialize(string streamedObj)
    {
      // A null instanceType leaves the embedded type names to decide the result type.
      return Deserialize(streamedObj, null);
    }

    public override object Deserialize(string streamedObj,
      System.Type instanceType)
    {
      using (var memStream = streamedObj.StrToStream())
      {
        // Reading starts at byte 0 whatever position StrToStream leaves.
        memStream.Position = 0;
        memStream.Seek(0, SeekOrigin.Begin);

        BsonReader bsonReader =
          new BsonReader(memStream);

        return GetSerializer().Deserialize(bsonReader,
          instanceType);
      }
    }
  }
}
