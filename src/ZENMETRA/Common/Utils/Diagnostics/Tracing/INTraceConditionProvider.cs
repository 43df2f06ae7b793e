/*
 * Contract that tracing asks for an NTraceConditionResult, as TraceTests does to enable verbose.
 */
namespace ZENMETRA.Common.Utils.Diagnostics.Tracing
{
    internal interface INTraceConditionProvider
    {
        NTraceConditionResult ConditionEvaluation();
    }
}
