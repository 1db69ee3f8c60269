/// <summary>
/// Describes a friend entry by name, star count, pet id and clothes. The level constructor fills
/// defaults with stars set to level times five, so level 2 gives 10. getFakeFriend turns it into a
/// PartyFriend.
/// </summary>
public class fakefriend
{
    public string name;
    public int stars;
    public string pet;
    public ClothesModel clothes;

    public fakefriend()
    {
    }

    public fakefriend(string name, int stars, string pet, ClothesModel clothes)
    {
        this.name = name;
        this.stars = stars;
        this.pet = pet;
        this.clothes = clothes.Clone();
    }

    public fakefriend(int lvl = 0)
    {
        name = "Robin Sample";
        stars = lvl * 5;
        pet = "cat";
        clothes = new ClothesModel(lvl);
    }

    public PartyFriend getFakeFriend()
    {
        return new PartyFriend(name, -42, stars);
    }
}
