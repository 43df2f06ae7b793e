/*
 * Resolves types from assembly-qualified names, optionally closing a generic definition over inner
 * type names, and keeps each resolved Type in a process-wide bag so repeated lookups skip
 * Type.GetType. Public calls go through Internal_GetFromCache. It scans the bag with FindFromCache
 * and, on a miss, builds an NTypeCacheInfo whose constructor resolves the Type before AddtoCache
 * stores it. NTypeCacheInfo compares entries by base name plus comma-joined inner names, with all
 * spaces removed. CreateInstance passes the cached Type to Activator.CreateInstance, so the type
 * needs a parameterless constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ZENMETRA.Common.Utils.Extensions;
using ZENMETRA.Common.Localization.Resource;

namespace ZENMETRA.Common.Utils.Reflection.TypeCache
{
  internal static class NTypeCache
  {

    /// <summary>
    /// Entries are only ever added here and are found by a linear scan. If two threads miss the
    /// same name at once, both add an entry, and later scans return whichever one the bag yields
    /// first.
    /// </summary>
    private static ConcurrentBag<NTypeCacheInfo> cache = new
      ConcurrentBag<NTypeCacheInfo>();

    private delegate object TypeCacheMethodInvoker();

    /// <summary>
    /// Using no reflection >> Method creator
    /// </summary>
    private static TypeCacheMethodInvoker
      CreateMethod(ConstructorInfo target)
    {
      // Making the constructor's declaring type the owner lets the emitted code reach that type's
      // non-public constructors. The method takes no parameters and returns object.
      var dynamic = new System.Reflection.Emit.DynamicMethod(
        string.Empty,
        typeof(object),
        new Type[0],
        target.DeclaringType
      );
      var ilGenerator = dynamic.GetILGenerator();

      ilGenerator.DeclareLocal(target.DeclaringType);
      // Nothing is pushed before newobj, so the emitted body only fits a constructor with no
      // parameters. The new object passes through local 0 and is returned.
      ilGenerator.Emit(System.Reflection.Emit.OpCodes.Newobj, target);
      ilGenerator.Emit(System.Reflection.Emit.OpCodes.Stloc_0);
      ilGenerator.Emit(System.Reflection.Emit.OpCodes.Ldloc_0);
      ilGenerator.Emit(System.Reflection.Emit.OpCodes.Ret);

      return (TypeCacheMethodInvoker)dynamic.
        CreateDelegate(typeof(TypeCacheMethodInvoker));
    }

    /// <summary>
    /// Cache icindeki tip tanýmlarý bulunursa Cache >> Cache tanýmý
    /// Bulunamazsa null doner
    /// </summary>
    private static NTypeCacheInfo FindFromCache(
      string outerType, string[] innerTypes)
    {
      // Spaces are stripped from both sides, so "System.Int32, mscorlib" and
      // "System.Int32,mscorlib" hit the same entry. Null and empty inner-type arrays both merge to
      // an empty string.
      string mergedInnerTypes = NTypeCacheInfo.MergeInnerTypes(innerTypes);
      mergedInnerTypes = mergedInnerTypes.Replace(" ", "");
      outerType = outerType.Replace(" ", "");
      foreach (var inCache in cache)
      {
        if (inCache.BaseType.Replace(" ", "").Equals(outerType) &&
           inCache.MergedInnerTypes.Replace(" ", "").
          Equals(mergedInnerTypes))
        {
          // The first match wins, and the bag has no ordering.
          return inCache;
        }
      }

      return null;
    }

    /// <summary>
    /// Cache'de olmadigi durumda tip tanimi olusturularak
    /// cache'e eklenir ve geri dondurulur
    /// </summary>
    private static NTypeCacheInfo AddtoCache(
      string outerType, string[] innerTypes)
    {
      // The constructor resolves the Type immediately, so an unknown name throws here and nothing
      // is added to the cache.
      var res = new NTypeCacheInfo(outerType, innerTypes);
      cache.Add(res);
      return res;
    }

    /// <summary>
    /// Returns the type from CACHE, adding it when not found and CreateIfNotFound is set.
    /// </summary>
    private static Type Internal_GetFromCache(string outerType,
      string[] innerTypes,
      bool CreateIfNotFound)
    {
      NTypeCacheInfo cacheFound = FindFromCache(outerType, innerTypes);
      if (cacheFound.NotAssigned())
      {
        // With CreateIfNotFound false, a miss returns null. Every public entry point passes true.
        if (CreateIfNotFound)
        {
          cacheFound = AddtoCache(outerType, innerTypes);
        }
      }

      return cacheFound.Assigned() ?
        cacheFound.ResultingType : null;
    }

    /// <summary>
    /// Creates an instance of given type through the constructor matching the argument types.
    /// </summary>
    private static object Internal_CreateInstance(Type objType,
       params object[] args)
    {
      // The argument runtime types only select the constructor. Null args select the parameterless
      // one, a null element throws on GetType, and when no constructor matches, GetConstructor
      // returns null.
      Type[] objTypes = args.
         Assigned() ? args.Select(a => a.GetType()).ToArray() : Type.EmptyTypes;
      return CreateMethod(objType.GetConstructor(objTypes))();
    }

    ///<summary>
    ///Cache'de bulunmuyorsa ekler,bulunuyor ise Cache'deki tipi return eder
    ///</summary>
    public static Type GetFromCache(string assemblyQualifiedTypeName)
    {
      // An empty inner-type array makes this a non-generic lookup.
      return Internal_GetFromCache(assemblyQualifiedTypeName,
        new string[] { }, true);
    }

    public static Type GetFromCache(string assemblyQualifiedTypeName,
      string[] innerTypes)
    {
      return Internal_GetFromCache(assemblyQualifiedTypeName, innerTypes, true);
    }

    public static object CreateInstance(string assemblyQualifiedTypeName)
    {
      // Activator.CreateInstance(Type) needs a public parameterless constructor on the resolved
      // type.
      return Activator.CreateInstance(
        Internal_GetFromCache(assemblyQualifiedTypeName,
        new string[] { }, true));
    }

    public static object CreateInstance(string assemblyQualifiedTypeName,
      string[] innerTypes)
    {
      return Activator.CreateInstance(
        Internal_GetFromCache(assemblyQualifiedTypeName, innerTypes, true));
    }
  }

  internal sealed class NTypeCacheInfo : IEquatable<NTypeCacheInfo>
  {
    public NTypeCacheInfo(string outerType, string[] innerTypes)
    {
      // All four properties are set once here. ResultingType comes last because BuildType reads
      // BaseType and InnerTypes.
      BaseType = outerType;
      InnerTypes = innerTypes;
      MergedInnerTypes = MergeInnerTypes(innerTypes);
      ResultingType = BuildType();
    }

    public static string MergeInnerTypes(string[] innerTypes)
    {
      if (!innerTypes.Assigned())
      {
        return "";
      }
      return String.Join(",", innerTypes);
    }

    /// <summary>
    /// Hash and equality both use GetFullType, so two entries that differ only in spaces are equal
    /// and hash alike.
    /// </summary>
    public override int GetHashCode()
    {
      return GetFullType().GetHashCode();
    }

    public override bool Equals(object obj)
    {
      return GetFullType().Equals(((NTypeCacheInfo)obj).GetFullType());
    }

    private bool IsGeneric()
    {
      return !InnerTypes.IsNullOrEmpty();
    }

    private Type BuildType()
    {
      // Type.GetType(string) returns null rather than throwing when the name is not found. Names
      // without an assembly part resolve only in the calling assembly or mscorlib.
      Type nonGenericType = Type.GetType(BaseType);
      if (nonGenericType.NotAssigned())
      {
        throw new Exception(Translator.
          Translate(ResourceEnum.CannotFindTypeError, true,
          BaseType).Value);
      }

      if (IsGeneric())
      {
        List<Type> destinedTypes = new List<Type>();
        foreach (var type in InnerTypes)
        {
          var targetType = Type.GetType(type);
          if (targetType.NotAssigned())
          {
            throw new Exception(Translator.
              Translate(ResourceEnum.CannotFindTypeError, true,
              type).Value);
          }
          destinedTypes.Add(targetType);
        }
        // BaseType must name a generic definition with matching arity, e.g.
        // "System.Collections.Generic.Dictionary`2" with two inner names. A count mismatch makes
        // MakeGenericType throw.
        return nonGenericType.MakeGenericType(destinedTypes.ToArray());
      }
      else
      {
        return nonGenericType;
      }
    }

    private string GetFullType()
    {
      // Example: BaseType "System.Collections.Generic.List`1" with InnerTypes ["System.Int32"]
      // gives "System.Collections.Generic.List`1,System.Int32". A non-generic name ends in a
      // trailing comma.
      return BaseType.Replace(" ", "") + "," + MergedInnerTypes.Replace(" ", "");
    }

    public string[] InnerTypes { get; private set; }

    public string BaseType { get; private set; }

    public string MergedInnerTypes { get; private set; }

    public Type ResultingType { get; private set; }

    bool IEquatable<NTypeCacheInfo>.Equals(NTypeCacheInfo other)
    {
      return GetFullType().Equals(other.GetFullType());
    }
  }
}
