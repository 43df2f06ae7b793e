/*
 * Contract for storing, reading and clearing a current process id string.
 */
namespace ZENMETRA.Common.Types.Utils.Process
{
    internal interface INProcessProvider
    {
        void SetProcessId(string processId);
        string GetProcessId();
        void ClearProcessId();
    }
}
