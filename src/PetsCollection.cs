/*
 * Static helpers for pet names from the game content and for avatar textures from Resources.
 */
using System.Collections.Generic;
using UnityEngine;

public class PetsCollection
{
    public static List<string> GetPetsNames() {
        return @_.gameModel.content.getAnimalNameSequence();
    }
    
    public static Texture GetPetAvatar(string name) {
		Texture avatar = Resources.Load<Texture> (string.Format ("UI/Common/Materials/pet_avatars/{0}_ico", name));
		// A missing avatar falls back to a fixed Resources texture, so callers never get null
		// unless that texture is missing too.
		return avatar == null ? Resources.Load<Texture> ("UI/Common/gui_materials/windows/materials/settings/bg_suwak") : avatar;
    }
}
