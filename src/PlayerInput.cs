/// <summary>
/// Action names used to read and remap input through Rewired.
/// </summary>
public class PlayerInput {
    public static string Reset = "Reset";
    public static string MoveHorizontal = "MoveHorizontal";
    public static string MoveVertical = "MoveVertical";
    public static string Click = "Click";
    public static string Menu = "Menu";
}
