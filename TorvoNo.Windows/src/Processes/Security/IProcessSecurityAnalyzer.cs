/*
 * Declares a check that decides whether a process snapshot counts as trusted.
 */
using TorvoNo.Contracts;

namespace TorvoNo.Windows.Processes.Security
{
    public interface IProcessSecurityAnalyzer
    {
        bool IsTrusted(ProcessSnapshot process);
    }
}
