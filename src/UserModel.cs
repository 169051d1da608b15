public class UserModel {
    public string userId;
    public string nickname;
    public int team = 0;

    public UserModel(string userId, string nickname) {
        this.userId = userId;
        this.nickname = nickname;
    }

    /// <summary>
    /// Whether this user is one of the local players.
    /// </summary>
    public bool IsLocal() {
        foreach (LocalPlayerModel localPlayer in GlobalModel.getInstance().menuModel.localPlayers) {
            if (localPlayer.user.userId == userId) {
                return true;
            }
        }
        return false;
    }
}
