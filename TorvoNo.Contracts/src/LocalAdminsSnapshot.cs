/*
 * Immutable records listing local administrator accounts, each split into an account name and a
 * domain.
 */
namespace TorvoNo.Contracts;

public sealed record LocalAdminsSnapshot
{
    public IReadOnlyList<LocalAdminInfo> Admins { get; init; } = [];
}

public sealed record LocalAdminInfo
{
    public string Name { get; init; } = string.Empty;
    public string Domain { get; init; } = string.Empty;
}
