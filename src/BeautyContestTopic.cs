using UnityEngine;

/// <summary>
/// One contest in the join list: topic, time left, participation reward and the send button
/// (its handler is set by the list).
/// </summary>
public class BeautyContestTopic : MonoBehaviour
{
    public PetTextContent topic;
    public PetTextContent timeLeft;
    public PetTextContent reward;
    public PetButton sendButton;

    public void Init(BeautyContestModel.Contest contest, int secondsLeft)
    {
        topic.text = _.lockit.Get(contest.topic, _.language);
        timeLeft.text = Utilities.SecondsToCuteDate(secondsLeft);
        reward.text = "[icon:coin] " + _.lockit.Get("number", _.language, contest.participation_reward);
    }
}
