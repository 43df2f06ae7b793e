/*
 * Exposes each serialization format as a static INSerialization property. Callers choose binary, a
 * JSON variant, BSON or DataContract by property name and receive that class's Instance().
 */
using ZENMETRA.Common.Utils.Serialization.BSON;
using ZENMETRA.Common.Utils.Serialization.Binary;
using ZENMETRA.Common.Utils.Serialization.DataContract;
using ZENMETRA.Common.Utils.Serialization.JSON;
using ZENMETRA.Common.Types.Patterns;

namespace ZENMETRA.Common.Utils.Serialization
{
  /// <summary>
  /// Statik tipler için kullanılabilir Seralizer desteği
  /// </summary>
  internal class NSerializer
  {
    public static INSerialization Binary
    {
      get { return NBinSerialization.Instance(); }
    }

    public static INSerialization JSON
    {
      get { return NJSONSerialization.Instance(); }
    }

    public static INSerialization JSONLight
    {
      get { return NJSONSerializationLight.Instance(); }
    }

    /// <summary>
    /// JSONSimple writes no type names, so its output carries no $type metadata.
    /// </summary>
    public static INSerialization JSONSimple
    {
      get { return NJSONSerializationSimple.Instance(); }
    }

    public static INSerialization BSON
    {
      get { return NBSONSerialization.Instance(); }
    }

    public static INSerialization DC
    {
      get { return NDataContractSerialization.Instance(); }
    }
  }
}
