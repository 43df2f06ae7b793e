/*
 * Redirects Json.NET type resolution during deserialization. Each JsonNSBindingDef maps one
 * assembly name and type name to a replacement Type. JsonNSBinder asks all of its definitions
 * before falling back to the default binder.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Serialization;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.Utils.Serialization.Binders
{
  internal class JsonNSBindingDef
  {
    public JsonNSBindingDef()
    {
      FromAssembly = string.Empty;
      FromType = string.Empty;
      ToType = default(Type);
    }

    public string FromAssembly { get; set; }

    public string FromType { get; set; }

    public Type ToType { get; set; }

    public virtual Type GetNewType(string assemblyName, string typeName)
    {
      // If any of the three settings is left unassigned, this definition matches nothing.
      if (FromAssembly.NotAssigned() ||
        FromType.NotAssigned() ||
        ToType.NotAssigned())
      {
        return null;
      }

      // Both names compare with ordinal, case-sensitive string equality, so the incoming assembly
      // name must be spelled exactly as FromAssembly.
      if (!assemblyName.Equals(FromAssembly) ||
        !FromType.Equals(typeName))
      {
        return null;
      }

      return ToType;
    }
  }

  /// <summary>
  /// Birbirleri ile yollarý uyusmayan Assemblyler arasý type tespiti için,
  /// Kendi namespace'imiz üzerinden çalýþýr.
  /// 
  /// Dikkat: Serialize iþlemi sýrasýnda TypeNameAssemblyFormat >> Simple olmalýdýr.
  /// App.Config de Assembly binding ile de iþlerimiz çözülmez.
  /// </summary>
  internal class JsonNSBinder : DefaultSerializationBinder
  {
    private readonly JsonNSBindingDef[] fBindings;

    public JsonNSBinder(params JsonNSBindingDef[] bindings)
    {
      fBindings = bindings;
    }

    /// <summary>
    /// Deserialize Ederken Protokol Assembly'sindeki tiplerin çalýþmasýný önleyip,
    /// Kendi assemblymizdeki muadil ( ayný isimlendirmeye sahip tipler) kullanýlmasý için olan mekanizma
    /// 
    /// Interface üzeride olan fromTypes referanslarýnýn objelere dönüþtürmesi için user defined
    /// </summary>
    public override Type BindToType(string assemblyName,
      string typeName)
    {
      var typeList = fBindings.
      Select(b => b.GetNewType(assemblyName, typeName)).ToList();
      // Bulunamayan Typleri Elemine Edecek
      typeList.RemoveAll(t => t.NotAssigned());

      // When several definitions match, the last one in constructor order wins. For example, if
      // bindings A then B both map the same names, B's ToType is returned. With no match, the
      // DefaultSerializationBinder resolves the names.
      return !typeList.IsNullOrEmpty() ? typeList.LastOrDefault() :
        base.BindToType(assemblyName, typeName);
    }
  }
}
