namespace TorvoNo.Pairing;

/// <summary>
/// What a successful pairing returns: the token the client authenticates with and its id.
/// </summary>
internal sealed record PairingResult(string ClientToken, string ClientId);
