/// <summary>
/// Data holder that carries only a user id and has no behaviour.
/// </summary>
public class SignUpClass {

    public int userId;
}
