using UnityEngine;

/// <summary>
/// Finds a sprite by name in the loaded sprite collections, and again once its collection is
/// unloaded, so it is polled every frame.
/// </summary>
public class SpriteFinder
{
    private readonly string spriteName;

    public tk2dSpriteCollectionData Collection { get; private set; }
    public int ID { get; private set; }

    public SpriteFinder(string spriteName)
    {
        this.spriteName = spriteName;
    }

    /// <summary>
    /// The sprite's definition, or null while no loaded collection has it.
    /// </summary>
    public tk2dSpriteDefinition Update()
    {
        if (Collection == null)
        {
            foreach (var collection in Resources.FindObjectsOfTypeAll<tk2dSpriteCollectionData>())
            {
                int id = collection.GetSpriteIdByName(spriteName, -1);
                if (id != -1)
                {
                    Collection = collection;
                    ID = id;
                    break;
                }
            }
            if (Collection == null)
                return null;
        }
        return Collection.spriteDefinitions[ID];
    }
}
