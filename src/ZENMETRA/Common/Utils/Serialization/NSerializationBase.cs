/*
 * Defines the shared serializer contract. NSerializationBase<instanceType> declares the abstract
 * Serialize and Deserialize overloads every format implements and rejects binders by default.
 * NSerializationBase<instanceType, serializerType> adds a lazily created serializer object per
 * format. Subclasses supply CreateSerializer and read the object through GetSerializer, which
 * stores it the first time it is requested.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using ZENMETRA.Common.Types.Patterns;

namespace ZENMETRA.Common.Utils.Serialization
{
  internal abstract class NSerializationBase<instanceType> :
  NSingleton<instanceType>, INSerialization
    where instanceType : INSerialization, new()
  {
    /// <summary>
    /// Serializer'ý oneri ederek, 
    /// serializer ve formatý bilenecek alt siniflarin 
    /// serialize etmesini destekler
    /// </summary>
    public abstract string Serialize<TObjectType>(TObjectType objToSerialize);

    /// <summary>
    /// Serializer'ý oneri ederek, 
    /// serializer ve formatý bilenecek alt siniflarin 
    /// serialize etmesini destekler
    /// </summary>
    public abstract string Serialize(object objToSerialize);

    /// <summary>
    /// Serializer'ý oneri ederek, 
    /// serializer ve formatý bilenecek alt siniflarin 
    /// deserialize etmesini destekler
    /// </summary>
    public abstract ReturnType Deserialize<ReturnType>(string streamedObj);
    public abstract object Deserialize(string streamedObj);
    public abstract object Deserialize(string streamedObj, System.Type instanceType);

    /// <summary>
    /// Dynamic Serializer Config
    /// </summary>
    public virtual SerializationBinder DefaultBinder
    {
      // Only formats that override DefaultBinder accept a binder; reading or writing it elsewhere
      // throws NotSupportedException.
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }
  }

  internal abstract class NSerializationBase<instanceType, serializerType> :
    NSerializationBase<instanceType>
    where instanceType : INSerialization, new()
  {
    /// <summary>
    /// Because this is a static field of a generic class, each closed
    /// NSerializationBase&lt;instanceType, serializerType&gt; has its own dictionary.
    /// </summary>
    private static ConcurrentDictionary<string, serializerType> serDict =
      new ConcurrentDictionary<string, serializerType>();

    /// <summary>
    /// Serializer'ýn startup handling'i, EventHandler içinde (static) 
    ///çalýþmayacaðý(afaik) için her yapacak serializer'ý bilene ait
    ///get Serializer, cache sýrasýnda cagirilir.
    /// </summary>
    protected abstract serializerType CreateSerializer();

    private string ItemKey()
    {
      // Example: for NBSONSerialization the key is "NSerialization_NBSONSerialization". Only the
      // simple type name is used.
      return "NSerialization_" + typeof(instanceType).Name;
    }

    protected serializerType GetSerializer()
    {
      serializerType instanceSerializer = default(serializerType);
      var itemKey = ItemKey();

      if (!serDict.TryGetValue(itemKey, out instanceSerializer))
      {
        instanceSerializer = CreateSerializer();
        // If another thread adds the key first, TryAdd leaves the stored serializer in place, and
        // this call returns the one it just created.
        serDict.TryAdd(itemKey, instanceSerializer);
      }

      return instanceSerializer;
    }
  }
}
