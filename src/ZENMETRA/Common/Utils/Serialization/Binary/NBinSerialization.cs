/*
 * Serializes objects with BinaryFormatter into a string and back, converting through the
 * StreamToStr and StrToStream extensions. Unlike the BSON class, it builds a new formatter for
 * each call instead of using the cached GetSerializer.
 */
using System.Runtime.Serialization.Formatters.Binary;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Utils.Serialization.Binary
{
  internal class NBinSerialization :
    NSerializationBase<NBinSerialization, BinaryFormatter>
  {
    protected override BinaryFormatter CreateSerializer()
    {
      return new BinaryFormatter();
    }

    public override string Serialize<TObjectType>(TObjectType objToSerialize)
    {
      return Serialize((object)objToSerialize);
    }

    public override string Serialize(object objToSerialize)
    {
      using (var stream = new System.IO.MemoryStream())
      {
        try
        {
          CreateSerializer().Serialize(stream, objToSerialize);
          return stream.StreamToStr();
        }
        finally
        {
          stream.Close();
        }
      }
    }

    public override ReturnType Deserialize<ReturnType>(string streamedObj)
    {
      return (ReturnType)Deserialize(streamedObj);
    }

    public override object Deserialize(string streamedObj)
    {
      using (var stream = streamedObj.StrToStream())
      {
        try
        {
          return CreateSerializer().Deserialize(stream);
        }
        finally
        {
          stream.Close();
        }
      }
    }

    public override object Deserialize(string streamedObj,
      System.Type instanceType)
    {
      // instanceType is ignored, because the binary payload itself records the type.
      return Deserialize(streamedObj);
    }
  }
}
