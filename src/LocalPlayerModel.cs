public class LocalPlayerModel {
    public UserModel user;
    public int localCamera; // Camera number
}
