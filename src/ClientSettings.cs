using System;

/// <summary>
/// The server's CLIENT_SETTINGS message, kept by DataScript. No member of it is read yet.
/// </summary>
[Serializable]
public class ClientSettings
{
}
