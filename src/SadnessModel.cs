/// <summary>
/// Plain data pair of a sadness percent and a minutes value.
/// </summary>
public class SadnessModel
{

    public float percent;
    public float minutes;

    public SadnessModel()
    {

    }
}
