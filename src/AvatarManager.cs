/// <summary>
/// Made once at start (_.avatarManager); the pictures themselves come through Avatar and the
/// FacebookWrapper.
/// </summary>
public class AvatarManager
{
}
