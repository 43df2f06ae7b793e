/*
 * Configures Json.NET settings per serializer instance and exposes three fixed variants.
 * NJSONSerialization includes non-public properties and fields with type names,
 * NJSONSerializationLight keeps public members with type names, and NJSONSerializationSimple keeps
 * public members without type names. All variants write ISO dates and parse them as
 * DateTimeOffset. The nested PrivateSetter resolver widens the member list and then marks members
 * readable or writable, so private setters and fields round-trip. DefaultBinder lets callers plug
 * a binder such as JsonNSBinder into the same settings used by later calls.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ZENMETRA.Common.Utils.Extensions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;

namespace ZENMETRA.Common.Utils.Serialization.JSON
{
  internal class NJSONSerializationBase<T> : NSerializationBase<T>
    where T : INSerialization, new()
  {
    /// <summary>
    /// JSON serializer implementation that can serialize/deserialize private setters.
    /// Manipulates the Newtonsoft's internal refelction methods.
    /// </summary>
    private class PrivateSetter : DefaultContractResolver
    {
      private const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

      private static bool HasSetter(PropertyInfo property)
      {
        // Private setters count, since the search includes the non-public instance methods of the
        // declaring type.
        return property.DeclaringType.GetMethods(flags).Any(m => m.Name == "set_" + property.Name);
      }

      private static bool HasGetter(PropertyInfo property)
      {
        return property.DeclaringType.GetMethods(flags).Any(m => m.Name == "get_" + property.Name);
      }

      protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type objectType)
      {
        //Private Setter definitionlari alinir
        var properties = objectType.GetProperties(flags);
        // Properties include non-public ones. Fields drop compiler-generated members such as
        // auto-property backing fields, so each auto-property is emitted once through its
        // property. Union keeps one entry per member.
        var fields = objectType.GetFields(flags).Cast<MemberInfo>()
          .Where(f => f.GetCustomAttribute<CompilerGeneratedAttribute>().NotAssigned());
        return properties.Cast<MemberInfo>().Union(fields).ToList();
      }

      protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
      {
        var prop = base.CreateProperty(member, memberSerialization);
        // A property without an accessible setter becomes writable when any set_ method exists.
        // Every field becomes writable, readonly fields included.
        if (!prop.Writable)
        {
          var property = member as PropertyInfo;
          if (property.Assigned())
          {
            prop.Writable = HasSetter(property);
          }
          else
          {
            var fld = member as FieldInfo;
            if (fld.Assigned())
            {
              prop.Writable = true;
            }
          }
        }
        // Non-public fields are forced readable so their values are written out.
        if (!prop.Readable)
        {
          var fld = member as FieldInfo;
          if (fld.Assigned())
          {
            prop.Readable = true;
          }
        }

        return prop;
      }
    }

    JsonSerializerSettings jss = new JsonSerializerSettings();

    public NJSONSerializationBase()
      : this(false, true)
    {
    }

    protected NJSONSerializationBase(bool publicPropOnly,
      bool handleObjectNames = true)
      : base()
    {
      if (!publicPropOnly)
      {
        jss.ContractResolver = new PrivateSetter();
      }

      if (handleObjectNames)
      {
        // Objects writes $type only for objects, not for arrays or collections, and the Simple
        // style omits assembly version details.
        jss.TypeNameHandling = TypeNameHandling.Objects;
        jss.TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple;
      }
      else
      {
        jss.TypeNameHandling = TypeNameHandling.None;
      }
      // Dates are written in ISO form, read back as DateTimeOffset, and keep their original kind
      // or offset.
      jss.DateFormatHandling = DateFormatHandling.IsoDateFormat;
      jss.DateParseHandling = DateParseHandling.DateTimeOffset;
      jss.DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind;
    }

    /// <summary>
    /// Dynamic Serializer Config to JSON
    /// </summary>
    public override SerializationBinder DefaultBinder
    {
      get
      {
        // Returns the binder held in jss. The base implementation throws, so only this JSON family
        // supports binders.
        return !jss.Assigned() ? null : jss.Binder;
      }
      set
      {
        if (jss.Assigned())
        {
          jss.Binder = value;
        }
      }
    }

    public override string Serialize<TObjectType>(TObjectType objToSerialize)
    {
      return Serialize((object)objToSerialize);
    }

    public override string Serialize(object objToSerialize)
    {
      return JsonConvert.SerializeObject(objToSerialize, jss);
    }

    public override ReturnType Deserialize<ReturnType>(string streamedObj)
    {
      return JsonConvert.DeserializeObject<ReturnType>(streamedObj, jss);
    }

    public override object Deserialize(string streamedObj)
    {
      return JsonConvert.DeserializeObject(streamedObj, jss);
    }

    public override object Deserialize(string streamedObj, Type instanceType)
    {
      return JsonConvert.DeserializeObject(streamedObj, instanceType, jss);
    }
  }

  internal class NJSONSerialization :
    NJSONSerializationBase<NJSONSerialization>
  {
    public NJSONSerialization()
      : base(false, true)
    { }
  }

  internal class NJSONSerializationLight :
    NJSONSerializationBase<NJSONSerializationLight>
  {
    public NJSONSerializationLight()
      : base(true, true)
    { }
  }

  internal class NJSONSerializationSimple :
    NJSONSerializationBase<NJSONSerializationSimple>
  {
    public NJSONSerializationSimple()
      : base(true, false)
    { }
  }
}
