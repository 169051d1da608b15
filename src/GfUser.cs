using System;

public class GfUser {
    public string privateToken;
    public string userId;
    public string username;

    private DateTime expires = DateTime.MaxValue;

    /// <summary>
    /// Offline user, always valid.
    /// </summary>
    public GfUser(string userId) {
        this.userId = userId;
    }

    /// <summary>
    /// Logged in user, valid for expiresInMinutes from now.
    /// </summary>
    public GfUser(string privateToken, string idToken, string userId, string username, long expiresInMinutes) {
        this.privateToken = privateToken;
        this.userId = userId;
        this.username = username;
        expires = DateTime.UtcNow.AddMinutes(expiresInMinutes);
    }

    public bool IsValid() {
        return DateTime.UtcNow < expires;
    }
}
