/// <summary>
/// The rounded-font label of the item cards (rarity text); styled through colorPrefab like any
/// PetTextContent.
/// </summary>
public class RoundPetTextContent : PetTextContent
{
}
