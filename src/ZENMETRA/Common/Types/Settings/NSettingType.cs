/*
 * Kinds of setting value: default, password, mail or connection string.
 */
namespace ZENMETRA.Common.Types.Settings
{
    internal enum NSettingType
    {
        Default,
        Password,
        Mail,
        ConnectionString
    }
}
