/// <summary>
/// Plain data pair of a wheel action id and an integer value.
/// </summary>
public class WheelAction
{

    public string id;
    public int value;

    public WheelAction()
    {

    }
}
