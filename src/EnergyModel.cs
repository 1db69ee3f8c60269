/// <summary>
/// Plain data pair of an energy amount and a minutes value.
/// </summary>
public class EnergyModel
{

    public float amount;
    public float minutes;

    public EnergyModel()
    {

    }
}
