// Stands in for the Xchange ad SDK's callback object; only its name is used (handed to JPush).
public class AdGameObject
{
    public static AdGameObject Instance { get; } = new AdGameObject();

    public string name = "AdGameObject";
}
