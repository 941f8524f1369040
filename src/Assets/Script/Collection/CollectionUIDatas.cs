/*
 * Keeps one CollectionUIDatas reachable through Instance, which stays null until a Start has run.
 * The first copy to run Start wins, and later copies remove only their component.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionUIDatas : MonoBehaviour
{
    public Sprite _PictureBookFlame;

    public static CollectionUIDatas Instance
    {
        get
        {
            return instance;
        }
    }

    private static CollectionUIDatas instance = null;
    // Start is called before the first frame update
    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }

    }
}
