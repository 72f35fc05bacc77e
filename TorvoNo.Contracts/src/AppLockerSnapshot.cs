/*
 * Immutable record of whether an AppLocker policy is enforced, plus its mode as text.
 */
namespace TorvoNo.Contracts;

public sealed record AppLockerSnapshot
{
    public bool PolicyEnforced { get; init; }
    public string PolicyMode { get; init; } = string.Empty;
}
