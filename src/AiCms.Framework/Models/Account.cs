/*
 * Request and reply of a login: user name and password in, then success with a token, or a
 * message.
 */
namespace AiCms.Framework.Models;

public class LoginRequest
{
    public string UserName { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}

public class LoginResult
{
    public bool Success { get; set; }
    public string? Token { get; set; }
    public string? Message { get; set; }
}
