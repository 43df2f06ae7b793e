/*
 * Contract for settings updated from another instance, with a validation code.
 */
namespace ZENMETRA.Common.Types.Settings
{
    internal interface INSettingsUpdatable
    {
        void UpdateSettings(INSettingsUpdatable newSettings);
        string GetValidationCode();
    }
}
