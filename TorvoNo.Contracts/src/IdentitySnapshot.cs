namespace TorvoNo.Contracts;

/// <summary>
/// Local machine identity: user accounts, groups, local administrators, privileges, domain and Entra ID/AAD join.
/// </summary>
public sealed record IdentitySnapshot
{
    /// <summary>User accounts on the machine.</summary>
    public required UsersSnapshot Users { get; init; }

    /// <summary>Local groups (Administrators, Users, etc.).</summary>
    public required GroupsSnapshot Groups { get; init; }

    /// <summary>Local administrators and whether any are disabled.</summary>
    public required LocalAdminsSnapshot LocalAdmins { get; init; }

    /// <summary>Entra ID (Azure AD) join state and details.</summary>
    public required EntraIdSnapshot EntraId { get; init; }

    /// <summary>Domain join state and details.</summary>
    public required DomainSnapshot Domain { get; init; }

    /// <summary>Local machine SID and domain-account SIDs.</summary>
    public required SidSnapshot Sid { get; init; }

    /// <summary>Administrators privilege usage breakdown.</summary>
    public required PrivilegesSnapshot Privileges { get; init; }
}
