/*
 * Contract for serializing objects to strings and back, either generically or by a given type,
 * with a settable SerializationBinder.
 */
using System.Runtime.Serialization;

namespace ZENMETRA.Common.Utils.Serialization
{
  internal interface INSerialization
  {
    string Serialize<TObjectType>(TObjectType objToSerialize);
    string Serialize(object objToSerialize);
    ReturnType Deserialize<ReturnType>(string streamedObj);
    object Deserialize(string streamedObj);
    object Deserialize(string streamedObj, System.Type instanceType);
    SerializationBinder DefaultBinder { get; set; }
  }
}
